/*
 * Derives ATS support for this module, passing 9 as the base's first argument, and exposes the
 * EEPROM information header; the obsolete flag set to true turns any use into a compile error.
 */
using System;

namespace LanvaVan.Renteria
{
    [Obsolete("gaat weg", true)]
    public class AtsSupportIA : Ats.AtsSupport
    {
        public AtsSupportIA(int moduleIndex, int localEEPromSelect, Apk.FunctionCallLayer fcl)
            : base(9, moduleIndex, localEEPromSelect, fcl)
        {
        }


        public Ats.EEPromHeader GetEEPromHeader()
        {
            return this.EEProm.InformationHeader;
        }
    }
}
