/*
 * Converts between the ON_OFF codes and OnOff. Both directions test only for off, so any other
 * value becomes on; for example, an undefined code 2 gives OnOff.On.
 */
using LanvaVan.Renteria;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    public class OnOffConvert
    {
        public enum ON_OFF : int
        {
            s_OFF = 0,
            s_ON = 1
        }

        public static OnOff ToOnOff(ON_OFF adkOnOff)
        {
            return adkOnOff == ON_OFF.s_OFF ? OnOff.Off : OnOff.On;
        }

        public static ON_OFF ToADKOnOff(OnOff netOnOff)
        {
            return netOnOff == OnOff.Off ? ON_OFF.s_OFF : ON_OFF.s_ON;
        }
    }
}
