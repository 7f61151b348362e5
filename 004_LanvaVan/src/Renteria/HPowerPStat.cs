/*
 * Models a PowerPStat booster that drives its hardware through a shared HDio module. The embedded
 * object is created only after a DIO module is found in the owning instrument and referenced, and
 * initialization then sets the relay settle times, the DIO port directions, the ATS calibration
 * and the property defaults. A nested descriptor exposes the booster's embedded values by name,
 * and three small GetSetValue classes, with matching enum converters, move mode, lamp and current
 * range as single bytes. MultipleBoosters is a process-wide singleton that sorts connected
 * instruments into a 204-type group and a group of all others, flags a conflict when both groups
 * are present and picks which group to handle from a dialogue result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LanvaVan.Renteria.Ats;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Utils;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.ComponentModel.Design.Serialization;
using LanvaVan.Renteria.Apk;
using LanvaVan.Properties;

namespace LanvaVan.Renteria
{
    [Serializable]
    public class HPowerPStat : HBooster, IGetSetValueDescriptor, IAtsSupport, IRedirection
    {
        public HPowerPStat(int index) : base(index) { }

        public HPowerPStat() : this(0) { }

        /// <summary>
        /// When no DIO is set, looks up the module with role Dio_0 in the instrument that owns this
        /// call layer. It then adds a reference to that module's embedded object before creating
        /// EPowerPStat. A DIO that cannot be found aborts with ApkException.
        /// </summary>
        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            if (HDio == null)
            {
                EcoTrace.TraceError("Looking up dio for powerpstat!");
                TheRenteria taOwner = TheRenteria.FindInstance(fcl);
                if (taOwner != null && taOwner.ContainsObjectWithRoleUri(ModuleRole.Dio + "_0"))
                {
                    HDio = taOwner.FindObjectWithRoleUri(ModuleRole.Dio+"_0") as HDio;
                }
            }
            if (HDio == null)
            {
                throw new ApkException("HStackBooster.CreateEmbeddedObject, hDio == null");
            }
            // ReleaseSubComponents later calls HDio.ReleaseConnection for this reference.
            HDio.CreateOrAddRefEmbObject(fcl);

            return new EPowerPStat(fcl);
        }

        protected override void ReleaseSubComponents()
        {
            // The DIO connection is released before the base releases the rest, so HDio must still
            // be set at this point.
            HDio.ReleaseConnection();
            base.ReleaseSubComponents();
        }

        protected override ModuleRole GetModuleRole()
        {
            return ModuleRole.Booster;
        }

        protected override void OnInitialize()
        {
            // When module properties are found, relay timings 0, 1 and 2 set the settle times of
            // cell relay 1, cell relay 2 and the FB relay. Convert.ToUInt16 throws
            // OverflowException for values outside 0 to 65535.
            SignalModuleProperties signalModuleProperties = RenteriaFactory.FindRenteriaModuleProperties(this) as SignalModuleProperties;
            if (signalModuleProperties != null)
            {
                EPowerPStat.UsSettleTimeCellRelay1 = Convert.ToUInt16(signalModuleProperties.RelayTimings[0].TimeToClose.Value);
                EPowerPStat.UsSettleTimeCellRelay2 = Convert.ToUInt16(signalModuleProperties.RelayTimings[1].TimeToClose.Value);
                EPowerPStat.UsSettleTimeFBRelay = Convert.ToUInt16(signalModuleProperties.RelayTimings[2].TimeToClose.Value);
            }
            
            // The DIO is initialized first because the port directions set next go through it.
            if (HDio != null && !HDio.IsInitialized)
            {
                HDio.Initialize();
            }

            SetDirectionDioRegisters(DioGroup);

            // The calibration, default and error-reset steps run only while the embedded object
            // reports the booster online.
            if (EPowerPStat.PowerPStatOnLine)
            {
                AtsSupportPowerPStat atsSupport = GetAtsSupport() as AtsSupportPowerPStat;
                try
                {
                    atsSupport.Initialize();
                }
                finally
                {
                    atsSupport.Release();
                }

                // Sets every writable EPowerPStat property that carries a DefaultValueAttribute to
                // that default, converted to the property's type. Each assignment goes through the
                // property setter, so every default is sent to the embedded object.
                foreach (var item in typeof(EPowerPStat).GetProperties())
                {
                    if (item.CanWrite)
                    {
                        var defaultValue = (DefaultValueAttribute)TypeDescriptor.GetProperties(EPowerPStat).Find(item.Name, false).Attributes[typeof(DefaultValueAttribute)];
                        if (defaultValue != null)
                        {
                            item.SetValue(EPowerPStat, Convert.ChangeType(defaultValue.Value, item.PropertyType), null);
                        }
                    }
                }
                // Writes Res_Sys_Err as false, true and then false, so the flag sees one rising
                // and one falling edge and ends cleared.
                EPowerPStat.Res_Sys_Err = false;
                EPowerPStat.Res_Sys_Err = true;
                EPowerPStat.Res_Sys_Err = false;
            }
        }

        public override RenteriaModule RenteriaModule
        {
            get { return RenteriaModule.PowerPStat; }
        }

        protected override void CreateSubComponents(FunctionCallLayer fcl)
        {
            // Hands the DIO handle to the embedded object before the base creates the sub
            // components. HDio was set in CreateEmbeddedObject, which throws if no DIO is found.
            EPowerPStat.SetValue((int)EPowerPStat.ValueId.EPowerPStat_GetSetDioHandle, HDio.Handle);

            base.CreateSubComponents(fcl);
        }

        /// <summary>
        /// Both current range limits start as CurrentRange.Invalid until they are assigned.
        /// </summary>
        [Category("XExpert"), Description("Highest possible currentrange supported by this")]
        internal CurrentRange HighestCurrentRange
        {
            get
            {
                return _highestCurrentRange;
            }
            set
            {
                _highestCurrentRange = value;
            }
        }
        private CurrentRange _highestCurrentRange = CurrentRange.Invalid;

        [Category("XExpert"), Description("Lowest possible currentrange supported by this")]
        internal CurrentRange LowestCurrentRange
        {
            get
            {
                return _lowestCurrentRange;
            }
            set
            {
                _lowestCurrentRange = value;
            }
        }
        private CurrentRange _lowestCurrentRange = CurrentRange.Invalid;

        public DioGroup DioGroup 
        {
            get 
            {
                return EPowerPStat.DioGroup;
            }
            set
            {
                // Without an embedded object the assignment is ignored. Otherwise the group is
                // written as a byte and the DIO port directions are reapplied for the new group.
                if (EPowerPStat != null)
                {
                    EPowerPStat.SetValue((int)EPowerPStat.ValueId.EPowerPStat_GetSetDioGroup, (byte)value);
                    SetDirectionDioRegisters(value);
                }
            }
        }
        /// <summary>
        /// Null while no embedded object exists or when it is not an EPowerPStat.
        /// </summary>
        public EPowerPStat EPowerPStat { get { return (EObjectBase as EPowerPStat); } }

        public HDio HDio
        {
            get { return _hDio; }
            set { _hDio = value; }
        }
        private HDio _hDio;

        public override IEnumerable<CurrentRange> CurrentRanges
        {
            get
            {
                // Returns a new array on each call, holding the three ranges for 50 A, 5 A and 500
                // mA.
                return new[] {
                    CurrentRange.CR03_50A,
                    CurrentRange.CR06A_5A,
                    CurrentRange.CR07A_500mA
                };
            }
        }

        /// <summary>
        /// Initializes the connector first, then makes port A and all of port C, including both
        /// halves, outputs and port B an input. The connector is looked up again for each step.
        /// </summary>
        private void SetDirectionDioRegisters(DioGroup group)
        {
            HDio.Dio.GetDioConnector(group).Initialize();
            HDio.Dio.GetDioConnector(group).DioPortA.PortDirection = DioPortDirection.Output;
            HDio.Dio.GetDioConnector(group).DioPortB.PortDirection = DioPortDirection.Input;
            HDio.Dio.GetDioConnector(group).DioPortC.PortDirection = DioPortDirection.Output;
            HDio.Dio.GetDioConnector(group).DioPortC_Lower.PortDirection = DioPortDirection.Output;
            HDio.Dio.GetDioConnector(group).DioPortC_Upper.PortDirection = DioPortDirection.Output;
        }


        #region IGetSetValueDescriptor Members

        public GetSetValueDescriptor GetGetSetValueDescriptor()
        {
            // Returns a new descriptor bound to this module on each call.
            return new EPowerPStatGetSetValueDescriptor(this);
        }

        public class EPowerPStatGetSetValueDescriptor : GetSetValueDescriptor
        {
            /// <summary>
            /// These strings are the keys that GetValueID matches exactly and case-sensitively, and
            /// they equal the names given to the values in GetSetValues.
            /// </summary>
            public class ValueNames
            { 
                public const string Mode="Mode";            
                public const string Lamp="Lamp";            
                public const string CR="CR";              
                public const string InputDac="InputDac";       
                public const string InputDsg1="InputDsg1";      
                public const string InputDsg10="InputDsg10";     
                public const string InputExt1="InputExt1";      
                public const string InputExt10="InputExt10";     
                public const string PsuInLoop="PsuInLoop";      
                public const string IrCompensation="IrCompensation"; 
                public const string IrCompensationValue="IrCompensationValue";
                /// <summary>
                /// Lists all eleven names, whereas the descriptor's GetSupportValueNames leaves out
                /// Mode, Lamp and CR.
                /// </summary>
                internal static List<String> GetSupportValueNames()
                {
                    return new List<string>()
                     {
                        ValueNames.Mode, Lamp, CR, InputDac, InputDsg1, InputDsg10, 
                        InputExt1, InputExt10, PsuInLoop, IrCompensation, IrCompensationValue
                     };
                }
            }

            public EPowerPStatGetSetValueDescriptor(HPowerPStat module) : base(module) { }

            private HPowerPStat HPowerPStat { get { return Target as HPowerPStat; } }

            /// <summary>
            /// Appends eleven values to the base list: mode, lamp and current range through their
            /// byte-backed enum wrappers, seven on/off switches defaulting to Off, and the IR
            /// compensation value as a double defaulting to 0.0.
            /// </summary>
            public override GetSetValues GetSetValues()
            {
                var result = base.GetSetValues();

                result.Add(new GetSetValuePowerPStatMode(HPowerPStat, (int)EPowerPStat.ValueId.EPowerPStat_GetSet_MODE, "Mode"));
                result.Add(new GetSetValuePowerPStatLamp(HPowerPStat, (int)EPowerPStat.ValueId.EPowerPStat_GetSet_ILLUMINATION, "Lamp"));
                result.Add(new GetSetValuePowerPStatCR(HPowerPStat, (int)EPowerPStat.ValueId.EPowerPStat_GetSet_CURRENTRANGE, "CR"));


                result.Add(new GetSetValueOnOff(HPowerPStat, (int)EPowerPStat.ValueId.EPowerPStat_GetSet_TO_DAC2, "InputDac", OnOff.Off));
                result.Add(new GetSetValueOnOff(HPowerPStat, (int)EPowerPStat.ValueId.EPowerPStat_GetSet_TO_DSG1, "InputDsg1", OnOff.Off));
                result.Add(new GetSetValueOnOff(HPowerPStat, (int)EPowerPStat.ValueId.EPowerPStat_GetSet_TO_DSG10, "InputDsg10", OnOff.Off));
                // The external inputs are added 10 before 1, so the order of this list differs
                // from the ValueNames order.
                result.Add(new GetSetValueOnOff(HPowerPStat, (int)EPowerPStat.ValueId.EPowerPStat_GetSet_EXTIN10, "InputExt10", OnOff.Off));
                result.Add(new GetSetValueOnOff(HPowerPStat, (int)EPowerPStat.ValueId.EPowerPStat_GetSet_EXTIN1, "InputExt1", OnOff.Off));

                result.Add(new GetSetValueOnOff(HPowerPStat, (int)EPowerPStat.ValueId.EPowerPStat_GetSet_ADD_PSU, "PsuInLoop", OnOff.Off));
                result.Add(new GetSetValueOnOff(HPowerPStat, (int)EPowerPStat.ValueId.EPowerPStat_GetSet_EN_IRCOMP, "IrCompensation", OnOff.Off));
                result.Add(new GetSetValueDouble(HPowerPStat, (int)EPowerPStat.ValueId.EPowerPStat_GetSet_IRCOMP_VALUE, "IrCompensationValue", 0.0D));

                return result;
            }

            #region IGetSetValueDescriptor Member

            public override int GetValueID(string name)
            {
                // Maps a name to its embedded value id; for example, CR gives the current-range
                // id. Any unknown name, including null, returns -1.
                switch (name)
                {
                    case ValueNames.Mode: return (int)EPowerPStat.ValueId.EPowerPStat_GetSet_MODE;
                    case ValueNames.Lamp: return (int)EPowerPStat.ValueId.EPowerPStat_GetSet_ILLUMINATION;
                    case ValueNames.CR: return (int)EPowerPStat.ValueId.EPowerPStat_GetSet_CURRENTRANGE;
                    case ValueNames.InputDac: return (int)EPowerPStat.ValueId.EPowerPStat_GetSet_TO_DAC2;
                    case ValueNames.InputDsg1: return (int)EPowerPStat.ValueId.EPowerPStat_GetSet_TO_DSG1;    
                    case ValueNames.InputDsg10: return (int)EPowerPStat.ValueId.EPowerPStat_GetSet_TO_DSG10;  
                    case ValueNames.InputExt1: return (int)EPowerPStat.ValueId.EPowerPStat_GetSet_EXTIN1;    
                    case ValueNames.InputExt10: return (int)EPowerPStat.ValueId.EPowerPStat_GetSet_EXTIN10;  
                    case ValueNames.PsuInLoop: return (int)EPowerPStat.ValueId.EPowerPStat_GetSet_ADD_PSU;  
                    case ValueNames.IrCompensation: return (int)EPowerPStat.ValueId.EPowerPStat_GetSet_EN_IRCOMP;  
                    case ValueNames.IrCompensationValue: return (int)EPowerPStat.ValueId.EPowerPStat_GetSet_IRCOMP_VALUE;
                    default: return -1;
                };
            }

            /// <summary>
            /// Returns only the eight switch and IR compensation names. Mode, Lamp and CR are left
            /// out here, although GetValueID still maps them.
            /// </summary>
            public override List<string> GetSupportValueNames()
            {
                return new List<string>()
                {
                    ValueNames.InputDac, ValueNames.InputDsg1, ValueNames.InputDsg10, ValueNames.InputExt1,
                    ValueNames.InputExt10, ValueNames.PsuInLoop, ValueNames.IrCompensation, ValueNames.IrCompensationValue
                };
            }

            #endregion
        }
        #endregion

        #region IAtsSupport Members

        public AtsSupport GetAtsSupport()
        {
            // Throws ApkExceptionNotConnected when disconnected. Otherwise it returns a new
            // support object for module type 64, index 0, EEPROM select 2, which the caller must
            // release, as OnInitialize does in its finally block.
            if (!IsConnected) throw new ApkExceptionNotConnected();

            return new AtsSupportPowerPStat(64, 0, 2, EPowerPStat.FunctionCallLayer);
        }

        #endregion

        /// <summary>
        /// Current is redirected to the PowerPStat current signal, and potential has no redirection
        /// (None).
        /// </summary>
        public SystemSignal RedirectionRoleCurrent
        {
            get { return SystemSignal.CurrentPowerPStat; }
        }

        public SystemSignal RedirectionRolePotential
        {
            get { return SystemSignal.None; }
        }
    }

    /// <summary>
    /// Stores the mode as one byte. ConvertFrom casts the enum to byte, and ConvertTo turns the
    /// byte back with Enum.ToObject, which also accepts values not defined in the enum.
    /// </summary>
    [Serializable]
    public class GetSetValuePowerPStatMode : GetSetValue<EPowerPStat.PowerPStatMode>
    {
        public GetSetValuePowerPStatMode(HPowerPStat hPowerPStat, int valueId, string name)
            : base(hPowerPStat, valueId, name)
        {
        }

        protected override EPowerPStat.PowerPStatMode ConvertTo(EmbValue e)
        {
            return (EPowerPStat.PowerPStatMode)Enum.ToObject(typeof(EPowerPStat.PowerPStatMode), e.byteVal);
        }

        protected override EmbValue ConvertFrom(EPowerPStat.PowerPStatMode value)
        {
            return new EmbValue((byte)value);
        }
    }

    /// <summary>
    /// Uses the same one-byte mapping as the mode wrapper, here for the lamp setting.
    /// </summary>
    [Serializable]
    public class GetSetValuePowerPStatLamp : GetSetValue<EPowerPStat.PowerPStatLamp>
    {
        public GetSetValuePowerPStatLamp(HPowerPStat hPowerPStat, int valueId, string name)
            : base(hPowerPStat, valueId, name)
        {
        }

        protected override EPowerPStat.PowerPStatLamp ConvertTo(EmbValue e)
        {
            return (EPowerPStat.PowerPStatLamp)Enum.ToObject(typeof(EPowerPStat.PowerPStatLamp), e.byteVal);
        }

        protected override EmbValue ConvertFrom(EPowerPStat.PowerPStatLamp value)
        {
            return new EmbValue((byte)value);
        }
    }

    /// <summary>
    /// Uses the same one-byte mapping, here for the current range.
    /// </summary>
    [Serializable]
    public class GetSetValuePowerPStatCR : GetSetValue<EPowerPStat.PowerPStatCR>
    {
        public GetSetValuePowerPStatCR(HPowerPStat hPowerPStat, int valueId, string name)
            : base(hPowerPStat, valueId, name)
        {
        }

        protected override EPowerPStat.PowerPStatCR ConvertTo(EmbValue e)
        {
            return (EPowerPStat.PowerPStatCR)Enum.ToObject(typeof(EPowerPStat.PowerPStatCR), e.byteVal);
        }

        protected override EmbValue ConvertFrom(EPowerPStat.PowerPStatCR value)
        {
            return new EmbValue((byte)value);
        }
    }

    /// <summary>
    /// Adds the display strings for the five modes to the base dictionary. Dictionary.Add throws
    /// ArgumentException on a duplicate key, so each resource text must differ from the others and
    /// from the base entries.
    /// </summary>
    public class PowerPStatModeTypeConverter : EnumTypeConverter<EPowerPStat.PowerPStatMode>
    {
        protected override Dictionary<String, EPowerPStat.PowerPStatMode> GetDictionary()
        {
            var dictionary = base.GetDictionary();

            dictionary.Add(Resource.PowerPStatModeCV, EPowerPStat.PowerPStatMode.EPowerPStat_MODE_CV);
            dictionary.Add(Resource.PowerPStatModeCP, EPowerPStat.PowerPStatMode.EPowerPStat_MODE_CP);
            dictionary.Add(Resource.PowerPStatModeCR, EPowerPStat.PowerPStatMode.EPowerPStat_MODE_CR);
            dictionary.Add(Resource.PowerPStatModeCC, EPowerPStat.PowerPStatMode.EPowerPStat_MODE_CC);
            dictionary.Add(Resource.PowerPStatModeNO, EPowerPStat.PowerPStatMode.EPowerPStat_MODE_NO);

            return dictionary;
        }
    }
    /// <summary>
    /// Covers four lamp states: off, on and two blink modes.
    /// </summary>
    public class PowerPStatLampTypeConverter : EnumTypeConverter<EPowerPStat.PowerPStatLamp>
    {
        protected override Dictionary<String, EPowerPStat.PowerPStatLamp> GetDictionary()
        {
            var dictionary = base.GetDictionary();

            dictionary.Add(Resource.PowerPStatLampOff, EPowerPStat.PowerPStatLamp.EPowerPStat_ILLU_SW_ILL_OFF);
            dictionary.Add(Resource.PowerPStatLampOn, EPowerPStat.PowerPStatLamp.EPowerPStat_ILLU_SW_ILL_ON);
            dictionary.Add(Resource.PowerPStatLampBlink1, EPowerPStat.PowerPStatLamp.EPowerPStat_ILLU_SW_ILL_BLINK1);
            dictionary.Add(Resource.PowerPStatLampBlink2, EPowerPStat.PowerPStatLamp.EPowerPStat_ILLU_SW_ILL_BLINK2);

            return dictionary;
        }
    }
    /// <summary>
    /// Covers the three current ranges plus the NO entry.
    /// </summary>
    public class PowerPStatCRTypeConverter : EnumTypeConverter<EPowerPStat.PowerPStatCR>
    {
        protected override Dictionary<String, EPowerPStat.PowerPStatCR> GetDictionary()
        {
            var dictionary = base.GetDictionary();

            dictionary.Add(Resource.PowerPStatCR500mA, EPowerPStat.PowerPStatCR.EPowerPStat_CR_500mA);
            dictionary.Add(Resource.PowerPStatCR5A, EPowerPStat.PowerPStatCR.EPowerPStat_CR_5A);
            dictionary.Add(Resource.PowerPStatCR50A, EPowerPStat.PowerPStatCR.EPowerPStat_CR_50A);

            dictionary.Add(Resource.PowerPStatCRNO, EPowerPStat.PowerPStatCR.EPowerPStat_CR_NO);

            return dictionary;
        }
    }

    /// <summary>
    /// A single shared registry of connected instruments, split into two lists by main module type.
    /// </summary>
    public class MultipleBoosters
    {
        /// <summary>
        /// PGSTAT204, M204 and RENTERIA_IMP instruments go into the first list, and all others into
        /// the second.
        /// </summary>
        private readonly List<TheRenteria> _m204Type = new List<TheRenteria>();
        private readonly List<TheRenteria> _nonM204Type = new List<TheRenteria>();

        private MultipleBoosters()
        {
        }
        private static readonly MultipleBoosters Inst = new MultipleBoosters();
        public static MultipleBoosters Instance()
        {
            return Inst;
        }

        public void Add(TheRenteria renteria)
        {           
            // Only the first available main module decides the group, and an instrument with no
            // main module lands in the second list.
            var renteriaModuleProperties = renteria.GetInstrument().RenteriaModules.AvailableMainModules.FirstOrDefault();

            if (renteriaModuleProperties != null && 
                (
                    renteriaModuleProperties.RenteriaModule == RenteriaModule.PGSTAT204 || 
                    renteriaModuleProperties.RenteriaModule == RenteriaModule.M204 ||
                    renteriaModuleProperties.RenteriaModule == RenteriaModule.RENTERIA_IMP))
            {
                _m204Type.Add(renteria);
            }
            else
            {
                _nonM204Type.Add(renteria);
            }
            // The first instrument added while both groups are populated is recorded as the
            // conflicting one and kept until Remove sees the conflict end. Example: add an M204
            // and then another type, and the second Add records that instrument's connection.
            if (ErrorState && ConflictingRenteria == null)
            {
                ConflictingRenteria = renteria.Connection.RenteriaConnectionInfo;
            }
        }

        public void Reset()
        {
            // Only resets the dialogue choice; the instrument lists are left as they are.
            DialogueResult = Ats.Instrument.Error;
        }
        public void Remove(TheRenteria renteria)
        {
            // Removes the instrument from whichever list holds it, and an unknown instrument is
            // ignored.
            if (_m204Type.Contains(renteria))
            {
                _m204Type.Remove(renteria);
            }
            else if (_nonM204Type.Contains(renteria))
            {
                _nonM204Type.Remove(renteria);
            }
            // Clears the recorded conflict once either group is empty.
            if (!ErrorState)
            {
                ConflictingRenteria = null;
            }
        }

        public bool ErrorState
        {
            get
            {
                // True only while both lists hold at least one instrument.
                return _m204Type.Count > 0 && _nonM204Type.Count > 0;
            }
        }
        public List<Apk.RenteriaConnectionInfo> ConflictingRenterias
        {
            get
            {
                // Takes the first instrument of each group. Index 0 on an empty list throws
                // ArgumentOutOfRangeException, so read this only while ErrorState is true.
                return new List<Apk.RenteriaConnectionInfo>
                    {
                        _m204Type[0].Connection.RenteriaConnectionInfo,
                        _nonM204Type[0].Connection.RenteriaConnectionInfo
                    };
            }
        }

        public Apk.RenteriaConnectionInfo ConflictingRenteria { get; private set; }

        /// <summary>
        /// Starts as Error, the same value that Reset restores.
        /// </summary>
        public Ats.Instrument DialogueResult { get; set; } = Ats.Instrument.Error;

        public double GetCurrentMultiplierFor10A
        {
            // Returns 9 when any 204-type instrument is registered, otherwise 10.
            get { return _m204Type.Count > 0 ? 9 : 10; }
        }

        public System.Collections.IEnumerable RenteriasToHandle
        {
            get
            {
                // Systat selects the 204-type group and Renteria selects the other group; Error or
                // any other value returns an empty list. Each result is a copy, so later Add or
                // Remove calls do not change it.
                switch (DialogueResult)
                {
                    case Ats.Instrument.Systat:
                        return new List<TheRenteria>(_m204Type);                        
                    case Ats.Instrument.Renteria:
                        return new List<TheRenteria>(_nonM204Type);                        

                }
                return new List<TheRenteria>();
            }
        }
    }
}
