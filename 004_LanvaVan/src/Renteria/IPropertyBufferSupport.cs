/*
 * Exposes property buffer containers and a global buffer size, with a flag to override that size.
 */
using System.Collections.Generic;

namespace LanvaVan.Renteria
{
    public interface IPropertyBufferSupport
    {
        IList<HPropertyBufferContainer> PropertyBufferContainers { get; }

        int GlobalBufferSize { get; set; }
        bool GlobalBufferSizeOverride { get; set; }
    }
}
