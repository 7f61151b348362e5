/*
 * Host-side class for the analyzer module. It creates an ImpedanceAnalyzerFra2 embedded object
 * from the module's properties, copies the DC offset limits into it before initializing, and
 * exposes the channel offset voltages, which only act while connected. It also picks a wave type
 * by frequency, finds a setpoint through a connector lookup, and supplies a descriptor that maps
 * the named values Dsg, Amplitude and Frequency to embedded value ids.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Maths;
using LanvaVan.Maths.Functions;
using LanvaVan.Renteria.FIA.Fra2;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// This is the electrochemical impedance analyzer module
    /// </summary>
	[Serializable]
	public class HFra2: HImpedanceAnalyzer
    {

        public HFra2(int index) : base(index)
        { }

        /// <summary>
        /// The parameterless constructor uses index 0.
        /// </summary>
        public HFra2() : this(0)
        { }

        public override FIASettings GetFIASettings()
        {
            return new FIASettingsFra2();
        }

        public override object GetModuleSpecificFIASettings(double frequency)
        {
            // For this module the frequency itself, boxed, is the module-specific setting.
            return frequency;
        }

        /// <summary>
        /// Above the first threshold every wave type becomes Sine. Above the second, only
        /// MultiSine15 becomes MultiSine5, and everything else is left alone. So 5000 becomes Sine,
        /// 1000 with MultiSine15 becomes MultiSine5, and 100 is unchanged. Both comparisons are
        /// strict.
        /// </summary>
        public override Fra2.WaveType GetWaveType(double frequency, Fra2.WaveType wavetype)
        {
            Fra2.WaveType resultingWaveType = wavetype;

            if (frequency > 3472.222222222222)
                resultingWaveType = Fra2.WaveType.Sine;
            else if (frequency > 315.65656565656565 && wavetype == Fra2.WaveType.MultiSine15)
                resultingWaveType = Fra2.WaveType.MultiSine5;

            return resultingWaveType;
        }

        public override IList<double> GetFrequenciesOfInterest(double frequency, Fra2.WaveType wavetype)
        {
            return Fra2.FrequenciesOfInterestStatic(frequency, wavetype);
        }


        /// <summary>
        /// This override and the next three delegate to the base class unchanged.
        /// </summary>
        protected override int AddRefConnection()
        {
            return base.AddRefConnection();
        }

        public override int ConnectWithEmbObject(EObjectBase eObject)
        {
            return base.ConnectWithEmbObject(eObject);
        }

        public override int CreateOrAddRefEmbObject(bool syncHostToEmbedded, LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
        {
            return base.CreateOrAddRefEmbObject(syncHostToEmbedded, fcl);
        }

        public override int ReleaseConnection()
        {
            return base.ReleaseConnection();
        }

        protected override EObjectBase CreateEmbeddedObject(LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
        {
            // Module properties are looked up and cast; a failed cast passes null.
            return new ImpedanceAnalyzerFra2(GetRenteriaModuleProperties() as FraModuleProperties, fcl);
        }

        protected override ModuleRole GetModuleRole()
        {
            return ModuleRole.Fra;
        }

        public Fra2 Fra2
        {
            // Null whenever the base embedded object is absent or is not a Fra2.
            get { return EObjectBase as Fra2; }
        }

        public override bool IsInitialized
        {
            // The && keeps Fra2 from being read when not connected.
            get { return IsConnected && Fra2.IsInitialized; }
        }

        protected override void OnInitialize()
        {
            FraModuleProperties fp = GetFraModuleProperties();
            // The offset limits are assigned before Initialize, so they are in place when it runs;
            // a failed properties cast throws here.
            Fra2.DCOffset_Maximum = fp.OffsetDacMaxValue.DblValue;
            Fra2.DCOffset_Minimum = fp.OffsetDacMinValue.DblValue;

            Fra2.Initialize();
        }

        internal override void InitializeMinimal()
        {
            Fra2.InitializeMinimal();
        }

        public override RenteriaModule RenteriaModule
        {
            get { return RenteriaModule.FRA2; }
        }

        [System.ComponentModel.Category("Analogue")]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("Offset DAC value for channel 1 [-5.000 .. +4.998 V]")]
        public double OffsetDacChannel1Voltage
        {
            // Reads NaN while disconnected; the setter does nothing while disconnected.
            get { return IsConnected ? Fra2.DCOffsetChannel1 : double.NaN; }
            set { if (IsConnected) Fra2.DCOffsetChannel1 = value; }
        }

        [System.ComponentModel.Category("Analogue")]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("Offset DAC value for channel 2 [-5.000 .. +4.998 V]")]
        public double OffsetDacChannel2Voltage
        {
            get { return IsConnected ? Fra2.DCOffsetChannel2 : double.NaN; }
            set { if (IsConnected) Fra2.DCOffsetChannel2 = value; }
        }

        public void SetOffsetDacVoltages(double channel1, double channel2)
        {
            // Unlike the two properties, this does not check IsConnected first.
            Fra2.SetOffsetDacs(channel1, channel2);
        }

        private FraModuleProperties GetFraModuleProperties()
        {
            return RenteriaFactory.FindRenteriaModuleProperties(this) as FraModuleProperties;
        }

        #region --> Special Shizzle for HardwareSavedSetting... set by hardware not by embedded system irugh

        /// <summary>
        /// from setting of hardware not aktuelle einselleung and from the setting the fra setpoint 
        /// </summary>
        /// <param name="hei"></param>
        /// <returns></returns>
        public static HEISetpoint GetFraSetpoint(HEI hei)
        {
            // test hardwre art of hei
            if (hei == null)
                return null;

            // hei has input
            var sm = hei.GetSignalModuleProperties();
            // Returns null as soon as a step fails: no HEI, no signal module properties, or no
            // input on the connector.
            if (sm == null)
                return null;

            // Looks up the input wired to the analyzer's DSG output connector on module 0.
            var input = sm.FindInputWithConnector("Fra_0." + SystemSignal.FraDsgOut);
            if (input == null)
                return null;

            // The setpoint is indexed by the role of that input.
            return hei.HEISetpointControl.HEISetpointCollection[input.ItemRole]; /// note this is the in put so what is going up the cabell to renteria   
        }



        protected override FIAGetSetValueDescriptor GetFIAGetSetValueDescriptor()
        {
            return new Fra2GetSetValueDescriptor(this);
        }


        /// <summary>
        /// Adds the Dsg, Amplitude and Frequency values to the base set; their names must match
        /// across GetSetValues, GetValueID and SyncValuesWithActualCurrentSettings.
        /// </summary>
        public class Fra2GetSetValueDescriptor : FIAGetSetValueDescriptor
        {
            private const int ValueId_Dsg = 29;
            private const int ValueId_Amplitude = 51;
            private const int ValueId_Frequency = 50;

            public Fra2GetSetValueDescriptor(HFra2 hFra2) : base(hFra2)
            {
            }

            private HFra2 HFra2
            {
                get
                {
                    return Target as HFra2;
                }
            }

            public override GetSetValues GetSetValues()
            {
                GetSetValues values = base.GetSetValues();
                values.Add(new GetSetValueOnOff(HFra2, ValueId_Dsg, "Dsg", OnOff.Off));
                values.Add(new GetSetValueDouble(HFra2, ValueId_Amplitude, "Amplitude", 0));
                // Initial values before any sync are Off, 0 and 1000.
                values.Add(new GetSetValueDouble(HFra2, ValueId_Frequency, "Frequency", 1000));
                return values;
            }

            public override int GetValueID(string name)
            {
                switch (name)
                {
                    case "Dsg":
                        return ValueId_Dsg;

                    case "Amplitude":
                        return ValueId_Amplitude;

                    case "Frequency":
                        return ValueId_Frequency;

                    default:
                        // Unknown names map to -1.
                        return -1;
                }
            }

            public override void SyncValuesWithActualCurrentSettings(GetSetValues gsValues)
            {
                // While disconnected only Dsg is forced Off, and Amplitude and Frequency keep
                // their values; while connected all three are read back from the hardware.
                if (!HFra2.IsConnected)
                {
                    gsValues.Find<OnOff>("Dsg").ValueT = OnOff.Off;
                }
                else
                {
                    gsValues["Dsg"].Execute_GetValue();
                    gsValues["Amplitude"].Execute_GetValue();
                    gsValues["Frequency"].Execute_GetValue();
                }
            }
        }
        #endregion
    }
}
