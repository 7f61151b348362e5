/*
 * Declares MUX access: a settable int channel and a read-only maximum channel.
 */
using LanvaVan.Shared;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Sdk
{
    public interface IMUX
    {
        int MuxMaxChannel { get; }
        int MuxChannel { get; set; }
    }

}
