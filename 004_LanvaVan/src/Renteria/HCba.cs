/*
 * Models the CBA module. Its on-init routine loads four AD5262 digipot settings from the module
 * EEPROM into hardware, and its boolean properties read and write single bits of two parallel
 * registers on the ECI10M module. Each register access builds a fresh AtsSelectionData, creates an
 * ATS object, does one read or write and releases it, so no register state is cached.
 * AtsSupportCba maps the local device slots for the trim DAC and the two digipot chips.
 * HCba.GetAtsSupport returns a new instance on each call, and the caller must release it.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using LanvaVan.Renteria.Ats;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Properties;
using LanvaVan.Utils;
using AtsSupport = LanvaVan.Renteria.Ats.AtsSupport;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.ComponentModel.Design.Serialization;
using LanvaVan.Utils.ComponentModel;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Shown as an expandable node in a property grid. The indexed constructor passes the CBA
    /// module id and the default one passes PGSTAT10, while RenteriaModule always reports CBA.
    /// </summary>
    [Serializable, TypeConverter(typeof(ExpandableObjectConverter))]
    public class HCba : HBaseStat, IAtsSupport
    {
        public HCba(int index) : base(RenteriaModule.CBA, index) { }
        public HCba() : base(RenteriaModule.PGSTAT10) { }
        
        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Release runs in finally, so the ATS resources are freed even if loading the digipots
            // throws.
            var atsSupport = GetAtsSupport() as AtsSupportCba;
            try
            {
                atsSupport.Initialize();
            }
            finally
            {
                atsSupport.Release();
            }

            // After the digipots are loaded, the three writable control bits of the external
            // register (bits 0, 2 and 1) are cleared; each assignment is a separate
            // read-modify-write over ATS.
            TempTestActivation = false;
            AC_SP_SEL = false;
            ULB = false;
        }

        /// <summary>
        /// Left empty, so a minimal initialization skips both the base logic and the digipot
        /// loading.
        /// </summary>
        internal override void InitializeMinimal()
        {
            //do nothing!    
        }

        public override bool Supports(HRenteriaModuleBase module)
        {
            // Returns true only for HEI and HIA modules.
            return module is HEI || module is HIA;
        }

        public override RenteriaModule RenteriaModule
        {
            get { return RenteriaModule.CBA; }
        }

        [Editor(typeof(QuickWatchEditor), typeof(UITypeEditor))]
        public EObjectBase ECba 
        { 
            get 
            { 
                return EObjectBase; 
            }
        }

        public bool TempTestActivation
        {
            get
            {
                return (Ats_ECI10M_reg_ext & 1) != 0;
            }
            set
            {
                // Read-modify-write: the getter reads the whole register, the bit is OR-ed in or
                // masked with 0xFE (every bit but bit 0), and the setter writes the full byte
                // back. Example: register 0x06 set to true becomes 0x07, and set to false stays
                // 0x06.
                if (value) Ats_ECI10M_reg_ext |= 1;
                else       Ats_ECI10M_reg_ext &= 0xFE;
            }
        }

        public bool PowerOn
        {
            get
            {
                // Bits 0, 1 and 2 of the internal register are read-only status flags for PowerOn,
                // ModDetect1 and ModDetect2. Example: a read of 0x05 makes PowerOn and ModDetect2
                // true and ModDetect1 false.
                return (Ats_ECI10M_reg_int & 1) != 0;
            }
        }
        public bool ModDetect1
        {
            get
            {
                return (Ats_ECI10M_reg_int & 2) != 0;
            }
        }

        public bool ModDetect2
        {
            get
            {
                return (Ats_ECI10M_reg_int & 4) != 0;
            }
        }
        public bool ULB
        {
            get
            {
                return (Ats_ECI10M_reg_ext & 2) != 0;
            }
            set
            {
                // 0xFD clears only bit 1.
                if (value) Ats_ECI10M_reg_ext |= 2;
                else       Ats_ECI10M_reg_ext &= 0xFD;
            }
        }

        public bool AC_SP_SEL
        {
            get
            {
                return (Ats_ECI10M_reg_ext & 4) != 0;
            }
            set
            {
                // 0xFB clears only bit 2.
                if (value) Ats_ECI10M_reg_ext |= 4;
                else Ats_ECI10M_reg_ext &= 0xFB;
            }
        }

        //Access to CBA Ats Registers        
        private byte Ats_ECI10M_reg_int
        {
            get
            {
                // Selects the internal ECI10M register at module index 0, and the ATS object is
                // released right after one parallel read.
                var selectionData = new AtsSelectionData(
                                            ATSModuleType.ECI10M_I, 0,
                                            ATSLocalDeviceSelect.IDbyte_Systat, BasePgstatbase.FunctionCallLayer);
                var rWats = selectionData.CreateAts();
                var result = rWats.ReadParallel();
                rWats.Release();
                return result;
            }
        }

        /// <summary>
        /// Uses the same selection as the internal register but with the external module type. The
        /// getter and the setter each open and release their own ATS object, so a single bit change
        /// costs a read and a write.
        /// </summary>
        private byte Ats_ECI10M_reg_ext
        {
            get
            {
                var selectionData = new AtsSelectionData(
                                            ATSModuleType.ECI10M_E, 0,
                                            ATSLocalDeviceSelect.IDbyte_Systat, BasePgstatbase.FunctionCallLayer);
                var rWats = selectionData.CreateAts();
                var result = rWats.ReadParallel();
                rWats.Release();
                return result;
            }

            set
            {
                var selectionData = new AtsSelectionData(
                                            ATSModuleType.ECI10M_E, 0,
                                            ATSLocalDeviceSelect.IDbyte_Systat, BasePgstatbase.FunctionCallLayer);
                var rWats = selectionData.CreateAts();
                rWats.WriteParallel(value);
                rWats.Release();
            }
        }

        #region IAtsSupport Members

        public AtsSupport GetAtsSupport()
        {
            // Module type ECI10M_E, index 0, local EEPROM select 2; a new object on every call,
            // which the caller owns and must release.
            return new AtsSupportCba((int)ATSModuleType.ECI10M_E, 0, 2, BasePgstatbase.FunctionCallLayer);
        }

        #endregion
        
    }        

    /// <summary>
    /// Adds the CBA digipot slots to the base local device table. Initialize programs four digipots
    /// from the specific EEPROM data, two on each chip, and then runs the base initialization.
    /// </summary>
    public class AtsSupportCba : AtsSupport
    {
        public AtsSupportCba(int moduleType, int moduleIndex, int localEEPromSelect, Apk.FunctionCallLayer fcl)
            : base(moduleType, moduleIndex, localEEPromSelect, fcl)
        {
            // The trim DAC sits at local select 0x10, and the two digipot chips use the ECI10M_E
            // selections.
            LocalDeviceSelections.Add(LocalDeviceSelect.Trimdac, 0x10);
            LocalDeviceSelections.Add(LocalDeviceSelect.DigiPot1, (int)ATSLocalDeviceSelect.Digipot12_AD5262_ECI10M_E);
            LocalDeviceSelections.Add(LocalDeviceSelect.DigiPot2, (int)ATSLocalDeviceSelect.Digipot34_AD5262_ECI10M_E);
        }

        public EEPromHeader GetEEPromHeader()
        {
            // Wraps the header section of the EEPROM data in a new object on each call.
            return new EEPromHeader(EEProm.HeaderDataArray);
        }

        public EEPromCba EEPromCbaE
        {
            get
            {
                // Builds a new EEPromCba from the specific data on every access, so Initialize
                // parses it once per digipot value.
                return new EEPromCba(EEProm.SpecificDataArray);
            }
        }

        public override void Initialize()
        {
            var selectionData = CreateAtsSelectionData(LocalDeviceSelections[LocalDeviceSelect.DigiPot1]);
            var ats = selectionData.CreateAts();

            // Index picks the channel within the chip. Channels 0 and 1 share one ATS object, and
            // each digipot is released before that shared object.
            var digiPot = new DigipotAD5262 {Index = 0, Ats = ats, Value = EEPromCbaE.Digipot1};
            digiPot.Release();

            digiPot = new DigipotAD5262 { Index = 1, Ats = ats, Value = EEPromCbaE.Digipot2 };
            digiPot.Release();

            ats.Release();


            selectionData = CreateAtsSelectionData(LocalDeviceSelections[LocalDeviceSelect.DigiPot2]);
            ats = selectionData.CreateAts();

            digiPot = new DigipotAD5262 {Index = 0, Ats = ats, Value = EEPromCbaE.Digipot3};
            digiPot.Release();

            digiPot = new DigipotAD5262 { Index = 1, Ats = ats, Value = EEPromCbaE.Digipot4 };
            digiPot.Release();

            ats.Release();

            // Base initialization runs only after all four digipots are set.
            base.Initialize();
        }
    }
}
