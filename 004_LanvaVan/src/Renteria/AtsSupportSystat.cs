/*
 * Systat counterpart of the BA support class. The EEPROM's specific data is parsed into a cached
 * EEPromSystat, and Initialize programs trimdacs 1 to 8 from it into an AD8842 trim DAC before
 * calling the base initialization. Unlike the BA version, the DAC's selection data is built
 * directly for the main instrument.
 */
using System;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Ats;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    public class AtsSupportSystat : LanvaVan.Renteria.Ats.AtsSupport
    {
        private LanvaVan.Renteria.Ats.EEPromSystat _eePromSystat;

        public AtsSupportSystat(int moduleType, int moduleIndex, int localEEPromSelect, FunctionCallLayer fcl)
            : base(moduleType, moduleIndex, localEEPromSelect, fcl)
        {
        }

        /// <summary>
        /// Builds a new header from the EEPROM header bytes on every call; nothing is cached.
        /// </summary>
        public LanvaVan.Renteria.Ats.EEPromHeader GetEEPromHeader()
        {
            return new EEPromHeader(this.EEProm.HeaderDataArray);
        }

        /// <summary>
        /// Filled on first access and reused after that, while ReadSpecificData parses anew each
        /// time it is called.
        /// </summary>
        public LanvaVan.Renteria.Ats.EEPromSystat EEPromSystat
        {
            get
            {
                if (this._eePromSystat == null)
                {
                    this._eePromSystat = this.ReadSpecificData();
                }
                return this._eePromSystat;
            }
            private set
            {
                this._eePromSystat = value;
            }
        }

        public LanvaVan.Renteria.Ats.EEPromSystat ReadSpecificData()
        {
            return new EEPromSystat(this.EEProm.SpecificDataArray);
        }

        public override void Initialize()
        {
            this.InitTrimdacs(this.EEPromSystat.Trimdacs1_8.Values);
            base.Initialize();
        }

        /// <summary>
        /// The selection targets device index 0 of the main instrument through this object's
        /// function call layer; the DAC is released right after writing.
        /// </summary>
        public void InitTrimdacs(System.Collections.Generic.IEnumerable<byte> trimdacValues)
        {
            var atsSelectionData = new AtsSelectionData(ATSModuleType.MainInstrument, 0, ATSLocalDeviceSelect.TrimdacSelect_uAutIIIAdc750r5, this._fcl);
            var trimDacAD8842 = new TrimDacAD8842 { Index = 0, AtsSelectionData = atsSelectionData };
            trimDacAD8842.WriteValues(trimdacValues);
            trimDacAD8842.Release();
        }
    }
}
