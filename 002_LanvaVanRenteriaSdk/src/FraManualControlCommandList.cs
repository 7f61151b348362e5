/*
 * Declares an FRA command exposing three read-only double arrays, and a name-indexed command list
 * with an Event flag.
 */
using LanvaVan.Shared;

namespace LanvaVan.Renteria.Sdk
{
    public interface IFraCommand
    {
        double[] EResolution { get; }
        double[] IResolution { get; }
        double[] TimeData { get; }
    }

    public interface IFraCommandList
    {
        bool Event { get; }
        Command this[string name] { get; }
    }
}
