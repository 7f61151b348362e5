/*
 * Converts relay state between RELAY_STATE codes and a bool meaning closed. Only RELAY_CLOSE gives
 * true, so any other code, undefined ones included, reads as open.
 */
namespace LanvaVan.Renteria
{
    public class RelayStateClosedConvert
    {
        public enum RELAY_STATE : int
        {
            RELAY_OPEN = 0x00,
            RELAY_CLOSE = 0x01
        }

        public static bool ToNet(RELAY_STATE state)
        {
            return state == RELAY_STATE.RELAY_CLOSE;
        }

        public static RELAY_STATE ToAdk(bool closed)
        {
            return closed ? RELAY_STATE.RELAY_CLOSE : RELAY_STATE.RELAY_OPEN;
        }
    }
}
