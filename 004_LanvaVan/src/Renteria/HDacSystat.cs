/*
 * Programs the gain and offset digipots of four DAC channels from calibration data kept in an
 * EEPROM. Two support classes share the same InitializeDacs loop. AtsSupportDacECI10M reads the
 * EEPROM block itself through AtsSupportSystat and caches it. AtsSupportDacSystat expects the
 * block to be assigned before Initialize, and HDacSystat does that assignment from the main
 * instrument EEPROM during its own initialization before handing over to HDac164.
 */
using System;
using LanvaVan.Renteria.Ats;

namespace LanvaVan.Renteria
{
    public class AtsSupportDacECI10M : AtsSupport
    {
        /// <summary>
        /// Filled on the first access to EEPromDacSystat; null means the EEPROM has not been read
        /// yet.
        /// </summary>
        EEPromDacSystat _eepromDacEci10M = null;
        public AtsSupportDacECI10M(int moduleType, int moduleIndex, int localEEPromSelect, Apk.FunctionCallLayer fcl)
            : base(moduleType, moduleIndex, localEEPromSelect, fcl)
        {
        }

        public override void Initialize()
        {
            InitializeDacs(EEPromDacSystat);
            base.Initialize();
        }

        public EEPromDacSystat EEPromDacSystat
        {
            get
            {
                if(_eepromDacEci10M == null)
                {
                    // Builds a temporary AtsSupportSystat from this object's module type, index
                    // and EEPROM local select, and releases it in finally. If reading throws, the
                    // cache stays null, so the next access tries again.
                    var atsSupport = new AtsSupportSystat(ModuleType, ModuleIndex, LocalDeviceSelections[LocalDeviceSelect.EEProm], _fcl);
                    try
                    {
                        _eepromDacEci10M = atsSupport.EEPromSystat.EEPromDacSystat;
                    }
                    finally
                    {
                        atsSupport.Release();
                    }
                }
                return _eepromDacEci10M;
            }
        }

        public void InitializeDacs(EEPromDacSystat eepromDacSystat)
        {
            AtsSelectionData selectionData = CreateAtsSelectionData((int)ATSLocalDeviceSelect.Digipot_DacSystat);
            IRWAts ats = selectionData.CreateAts();

            // Runs for channels 0 to 3. In each channel the digipot built with 0x04 receives the
            // gain and the one built with 0x05 receives the offset from the EEPROM block. All
            // eight digipots share one ATS object, which is released only after the loop.
            for (int ch = 0; ch < 4; ch++)
            {
                DigipotDacSystat2 gainDigipot = new DigipotDacSystat2(ats, selectionData, ch, 0x04);
                DigipotDacSystat2 offsetDigipot = new DigipotDacSystat2(ats, selectionData, ch, 0x05);

                gainDigipot.Value = eepromDacSystat.GetDacGain(ch);
                offsetDigipot.Value = eepromDacSystat.GetDacOffset(ch);

                // Each digipot is disposed right after its value is written.
                gainDigipot.Dispose();
                offsetDigipot.Dispose();
            }
            ats.Release();
        }
    }

    public class AtsSupportDacSystat : AtsSupport
    {
        public AtsSupportDacSystat(int moduleType, int moduleIndex, int localEEPromSelect, Apk.FunctionCallLayer fcl)
            : base(moduleType, moduleIndex, localEEPromSelect, fcl)
        {
        }

        public override void Initialize()
        {
            // EEPromDacSystat must be assigned beforehand, because a null value throws
            // NullReferenceException on the first GetDacGain call.
            InitializeDacs(EEPromDacSystat);
            base.Initialize();
        }

        public EEPromDacSystat EEPromDacSystat{ get; set; }

        public void InitializeDacs(EEPromDacSystat eepromDacSystat)
        {
            AtsSelectionData selectionData = CreateAtsSelectionData((int)ATSLocalDeviceSelect.Digipot_DacSystat);
            IRWAts ats = selectionData.CreateAts();

            for (int ch = 0; ch < 4; ch++)
            {
                DigipotDacSystat2 gainDigipot = new DigipotDacSystat2(ats, selectionData, ch, 0x04);
                DigipotDacSystat2 offsetDigipot = new DigipotDacSystat2(ats, selectionData, ch, 0x05);

                gainDigipot.Value = eepromDacSystat.GetDacGain(ch);
                offsetDigipot.Value = eepromDacSystat.GetDacOffset(ch);

                gainDigipot.Dispose();
                offsetDigipot.Dispose();
            }
            ats.Release();
        }
    }

    [Serializable]
    public class HDacSystat : HDac164, IAtsSupport
    {
        #region constructors

        public HDacSystat(int index) : base(index) { }
        public HDacSystat() : this(0) { }
        
        #endregion

        protected override void OnInitialize()
        {
            // Reads the EEPROM of the main instrument at index 0, parses its specific section and
            // passes the DAC calibration part to a fresh support object. That object is released
            // before HDac164's initialization runs.
            var atsSupport = ((IAtsSupport)this).GetAtsSupport() as AtsSupportDacSystat;
            var eepromSystat = new Ats.EEProm(Ats.ATSModuleType.MainInstrument, 0, Dac164.FunctionCallLayer);
            eepromSystat.ReadFromEEProm(true);
            var eeprom = new Ats.EEPromSystat(eepromSystat.SpecificDataArray);
            atsSupport.EEPromDacSystat = eeprom.EEPromDacSystat;
            atsSupport.Initialize();
            atsSupport.Release();
            base.OnInitialize();
        }

        internal override void InitializeMinimal()
        {
            // Runs HDac164's OnInitialize and skips the EEPROM read and digipot programming done
            // in this class's override.
            base.OnInitialize();//do not call HPIA onInitializeMinimal
            //do not call HDac164 or HDacSystat OnInitializeMinimal either
        } 

        public override RenteriaModule RenteriaModule
        {
            get { return RenteriaModule.DacSystat; }
        }


        #region IAtsSupport Members

        public Ats.AtsSupport GetAtsSupport()
        {
            // Throws ApkExceptionNotConnected when not connected. Otherwise it returns a new
            // support object (module type 0, index 0, EEPROM select 2) that the caller must
            // release.
            if (!IsConnected) throw new ApkExceptionNotConnected();

            return new AtsSupportDacSystat(0, 0, 0x2, Dac164.FunctionCallLayer);
        }

        #endregion
    }
        
}
