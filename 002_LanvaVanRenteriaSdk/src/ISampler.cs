/*
 * Declares a sampler that is triggered by Sample and whose signals are listed, checked and fetched
 * by display name.
 */
using LanvaVan.Shared;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Sdk
{

    /// <summary>
    /// Interface for the sampler.
    /// </summary>
    public interface ISampler
    {
        bool Contains(string displayName);
        Signal GetSignal(string displayName);
        string[] GetSignals { get; }
        void Sample();
    }

  
}
