/*
 * Declares digital I/O access: a settable DioPort and direction, the P1 and P2 port arrays, and a
 * byte value.
 */
using LanvaVan.Shared;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Sdk
{
    public interface IDIO
    {
        DioPort DioPort { get; set; }
        DioPortDirection DioPortDirection { get; set; }
        DioPort[] DioPortsP1 { get; }
        DioPort[] DioPortsP2 { get; }
        byte Value { get; set; }
    }
}
