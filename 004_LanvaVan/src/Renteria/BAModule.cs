using LanvaVan.Renteria.Ats;
using LanvaVan.Renteria.Apk;
using System.ComponentModel;
using System;

namespace LanvaVan.Renteria {

    /// <summary>
    /// Implements support for module supporting AMP91001
    /// </summary>
    public class BAModule: BipotArray, IAtsSupport {

        /// <summary>
        /// Class that implements access to BA module
        /// </summary>
        /// <param name="moduleIndex">Modules number</param>
        /// <param name="fcl">Function call layer implementation that implements low level access to embedded server</param>
        public BAModule(int moduleIndex, FunctionCallLayer fcl): base(moduleIndex,fcl) {
            
        }

        /// <summary>
        /// Class that implements access to BA module
        /// </summary>
        /// <param name="fcl">Function call layer implementation that implements low level access to embedded server</param>
        public BAModule(FunctionCallLayer fcl)
            : this(0, fcl) {
        }

        /// <summary>
        /// Method that initializes the module
        /// </summary>
        public override void Initialize() {
            // The parameterless overload always loads the trimdacs.
            Initialize(true);
        }

        /// <summary>
        /// Method that initializes the module
        /// </summary>
        public void Initialize( bool initTrimdacs) {
            // Trimdacs are loaded before any state is written; the minimal path skips this step.
            if (initTrimdacs) {
                InitTrimdacs();
            }
            // Control is set to NOVA, the DAC is set to zero and the DSG is turned off before the
            // base class initializes.
            NovaControlOn = OnOff.On;
            DacVoltage = 0.0;
            DSGOn = OnOff.Off;
            base.Initialize();
        }

        /// <summary>
        /// Is required when no random access is demonstrated. <see cref="InterfaceBoard.InitializeAfterSwitchOn()">InitializeAfterSwitchOn</see>
        /// </summary>
        public void InitializeMinimal() {
            // base.Initialize runs on every call, even when the module reports absent; when
            // present, it runs once inside Initialize(false) and again here.
            if (IsPresent) {
                Initialize( false);
            }
            base.Initialize();
        }

        /// <summary>
        /// Values that can be used to retrieve the values of the module
        /// </summary>
        public enum ValueIdBaModule {
            /// <summary>
            /// Specifies/retrieves if the module is set to bipot mode or array mode
            /// </summary>
            SetMode = 5,
            /// <summary>
            /// Specifies/retrieves if the dual step generator is on or off
            /// </summary>
            DSGOnOff = 6,
            /// <summary>
            /// Specifies/retrieves if the module is in overload/Hardware equipment protection (HEP) mode
            /// </summary>
            VweOvl = 7,
            /// <summary>
            /// Specifies/retrieves if the module is in overload/Hardware equipment protection (HEP) mode
            /// </summary>
            IweOvl = 8,
            /// <summary>
            /// Specifies/retrieves if the module is to be controlled by the NOVA software.
            /// </summary>
            NovaControl = 9,
            /// <summary>
            /// The DAC value to be used when not in Bipot mode
            /// </summary>
            DacVoltage = 10,
            /// <summary>
            /// The DAC value to be used when not in Bipot mode as SHort
            /// </summary>
            DacAsShort = 11,
            /// <summary>
            /// Returns that unit is not connected.
            /// </summary>
            IsPresent = 12,
            BAFraOn = 14,
        }

        /// <summary>
        /// Sets the BAMode
        /// </summary>
        [Description("Sets the BAMode [Bipot/Array]")]
        public BAMode Mode {
            get {
                // Any non-zero raw value reads as Array, not only 1.
                return (GetValue((int)ValueIdBaModule.SetMode).intVal != 0) ? BAMode.Array : BAMode.Bipot;
            }
            set {
                // Bipot writes 0 and every other mode writes 1.
                SetValue((int)ValueIdBaModule.SetMode, (value == BAMode.Bipot) ? 0 : 1);
            }
        }

        /// <summary>
        /// Sets the Dual Step Generator [on/off]
        /// </summary>
        [Description("Sets DSG [On/Off]")]
        public OnOff DSGOn {
            get {
                // Any non-zero raw value reads as On.
                return (GetValue((int)ValueIdBaModule.DSGOnOff).intVal == 0) ? OnOff.Off : OnOff.On;
            }
            set {
                SetValue((int)ValueIdBaModule.DSGOnOff, (value == OnOff.On) ? 1 : 0);
            }
        }

        /// <summary>
        /// Detects Voltage Overload (VweOvl) 
        /// </summary>
        [Description("Voltage Overload (VweOvl) Detection")]
        public bool VweOvl {
            get {
                return GetValue((int)ValueIdBaModule.VweOvl).boolVal;
            }
        }

        /// <summary>
        /// Detects Current Overload (IweOvl) 
        /// </summary>
        [Description("Current Overload (IweOvl) Detection")]
        public bool IweOvl {
            get {
                return GetValue((int)ValueIdBaModule.IweOvl).boolVal;
            }
        }

        /// <summary>
        /// Sets the Module control mode [NOVA/GPES]
        /// </summary>
        [Description("Sets the module control mode [On = NOVA / Off = GPES]")]
        public OnOff NovaControlOn {
            get {
                // Any non-zero raw value reads as On (NOVA); zero reads as Off (GPES).
                return (GetValue((int)ValueIdBaModule.NovaControl).intVal == 0) ? OnOff.Off : OnOff.On;
            }
            set {
                SetValue((int)ValueIdBaModule.NovaControl, (value == OnOff.On) ? 1 : 0);
            }
        }

        /// <summary>
        /// Sets BAFraOn
        /// </summary>
        [Description("Enables PGstat E and Iout via BAmodule to FRA inputs")]
        public bool BAFraOn {
            get {
                // Any non-zero raw value reads as enabled.
                return (GetValue((int)ValueIdBaModule.BAFraOn).intVal == 0) ? false : true;
            }
            set {
                SetValue((int)ValueIdBaModule.BAFraOn, (value == true) ? 1 : 0);
            }
        }

        /// <summary>
        /// Sets the value that is used for the Bi-pot DAC's when the BI-pot-Module is not in bipot mode.
        /// </summary>
        public double DacVoltage {
            get { return GetValue((int)ValueIdBaModule.DacVoltage).dblVal; }
            set { SetValue((int)ValueIdBaModule.DacVoltage, new EmbValue(value)); }
        }

        /// <summary>
        /// Sets the value that is used for the Bi-pot DAC's when the BI-pot-Module is not in bipot mode.
        /// This is the same voltage value as <see cref="DacVoltage">DacVoltage</see> but as short value.
        /// </summary>
        public short DacVoltageAsShort {
            // The cast wraps raw words above 32767 to negatives, so 0xFFFF reads back as -1.
            get { return (short)GetValue((int)ValueIdBaModule.DacAsShort).wordVal; }
            // The short is widened to int before wrapping, so negative values keep their sign in
            // the EmbValue.
            set { SetValue((int)ValueIdBaModule.DacAsShort, new EmbValue((int)value)); }
        }

        /// <summary>
        /// Method that returns the default dac channel based on the index of this module. 
        /// This method is meant for use in setup code
        /// </summary>
        /// <returns>Returns the default Bipot Dac channel</returns>
        public int GetDefaultDacChannel() {
            return GetDefaultDacChannel(ModuleIndex);
        }

        /// <summary>
        /// Method that returns the default dac channel based on the index passed. 
        /// This method is meant for use in setup code
        /// </summary>
        /// <param name="index">Index of module (use constructor value)</param>
        /// <returns>Returns the default Bipot Dac channel</returns>
        public static int GetDefaultDacChannel(int index) {
            // Only slots 1 to 5 have a default channel. Slots 1-4 map to channels 5-8 and slot 5
            // maps to channel 3. Index 0, which the single-argument constructor passes, throws
            // ArgumentException.
            switch(index) {
            case 1: return 5; 
            case 2: return 6;
            case 3: return 7;
            case 4: return 8;
            case 5: return 3;
            default: throw new System.ArgumentException(string.Format("BAModule.GetDefaultDacChannel. Invalid module index {0}", index));
            }
        }

        private void InitTrimdacs() {
            // The explicit interface member can only be reached through the IAtsSupport cast.
            // GetAtsSupport here always builds an AtsSupportBA, so the as-cast does not yield
            // null.
            AtsSupportBA atsSupport = (((IAtsSupport)this).GetAtsSupport()) as AtsSupportBA;
            atsSupport.Initialize();
            // The support object is released straight after use, because GetAtsSupport creates a
            // new instance on each call.
            atsSupport.Release();
        }

        /// <summary>
        /// Checks the unit provides that it is present
        /// </summary>
        public bool IsPresent {
            get {
                return GetValue((int)ValueIdBaModule.IsPresent).boolVal;
            }
        }

        AtsSupport IAtsSupport.GetAtsSupport() {
            // Each call returns a new AtsSupportBA bound to this module's index and function call
            // layer.
            return new AtsSupportBA((int)ATSModuleType.BA, ModuleIndex, 2, _fcl);
        }
    }
}
