/*
 * Gives the system signals used as redirection roles for current and potential.
 */
namespace LanvaVan.Renteria
{
    public interface IRedirection
    {
        SystemSignal RedirectionRoleCurrent { get; }
        SystemSignal RedirectionRolePotential { get; }
    }
}
