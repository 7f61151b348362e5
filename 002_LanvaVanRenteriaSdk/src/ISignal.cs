/*
 * Declares a signal as a single read-only double Value.
 */
using LanvaVan.Shared;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Sdk
{
    public interface ISignal
    {
        double Value { get; }
    }
}
