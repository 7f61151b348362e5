/*
 * Adds BA-module setup to AtsSupport. The module-specific EEPROM data is parsed once into an
 * EEPromBAModule and cached. Initialize writes its first eight trimdac values to an AD8842 trim
 * DAC before the base initialization runs.
 */
using System;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Ats;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    public class AtsSupportBA : LanvaVan.Renteria.Ats.AtsSupport
    {
        private LanvaVan.Renteria.Ats.EEPromBAModule _eePromBAModule;

        public AtsSupportBA(int moduleType, int moduleIndex, int localEEPromSelect, FunctionCallLayer fcl)
            : base(moduleType, moduleIndex, localEEPromSelect, fcl)
        {
        }

        public LanvaVan.Renteria.Ats.EEPromBAModule ReadSpecificData()
        {
            return new EEPromBAModule(this.EEProm.SpecificDataArray);
        }

        /// <summary>
        /// Parses lazily on first read and keeps the result; ReadSpecificData itself parses again
        /// on every call.
        /// </summary>
        public LanvaVan.Renteria.Ats.EEPromBAModule EEPromBAModule
        {
            get
            {
                if (this._eePromBAModule == null)
                {
                    this._eePromBAModule = this.ReadSpecificData();
                }
                return this._eePromBAModule;
            }
            private set
            {
                this._eePromBAModule = value;
            }
        }

        public override void Initialize()
        {
            this.InitTrimdacs(this.EEPromBAModule.Trimdacs1_8.Values);
            base.Initialize();
        }

        /// <summary>
        /// The DAC's selection data comes from the base class with argument 0x20, and the DAC
        /// object is released once its values are written.
        /// </summary>
        public void InitTrimdacs(System.Collections.Generic.IEnumerable<byte> trimdacValues)
        {
            var atsSelectionData = this.CreateAtsSelectionData(0x20);
            var trimDacAD8842 = new TrimDacAD8842 { Index = 0, AtsSelectionData = atsSelectionData };
            trimDacAD8842.WriteValues(trimdacValues);
            trimDacAD8842.Release();
        }
    }
}
