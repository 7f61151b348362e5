/*
 * Setpoint reference: the reference potential or the open circuit potential.
 */
namespace LanvaVan.Renteria
{
    public enum SetpointReference
    {
        ReferencePotential=0,
        OpenCircuitPotential=1
    }
}
