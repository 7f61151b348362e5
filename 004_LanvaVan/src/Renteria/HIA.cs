/*
 * Represents the IA impedance-analyser module on a hardware channel. It creates the embedded
 * object that talks to the device, and the IA property exposes that object. It also supplies the
 * FRA settings object and adjusts the wave type by frequency. Through a nested descriptor it
 * publishes four named signal-generator and input values that map to device value IDs. For ATS
 * access it builds a support object from the connected function-call layer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Class to use a IA Module on a Hardware Channel
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Serializable]
    public class HIA : HImpedanceAnalyzer, Ats.IAtsSupport
    {
        /// <summary>
        /// Create a 'HIA' Hardware-ImpedanceAnalyzer with given index
        /// </summary>
        public HIA(int index)
            : base(index)
        {
        }
        /// <summary>
        /// The parameterless constructor uses channel index 0.
        /// </summary>
        public HIA()
            : this(0)
        {
        }


        internal override void InitializeMinimal()
        {

        }


        public override FIASettings GetFIASettings()
        {
            // Each call returns a new settings object, so callers do not share state through it.
            return new FIA.IA.FIASettingsIA();
        }

        /// <summary>
        /// For this module the only module-specific setting is the frequency itself, returned
        /// boxed.
        /// </summary>
        public override object GetModuleSpecificFIASettings(double frequency)
        {
            return frequency;
        }

        public override Fra2.WaveType GetWaveType(double frequency, Fra2.WaveType wavetype)
        {
            // At 320 and above only a sine is used. From 32 up to below 320, MultiSine15 drops to
            // MultiSine5. For example, a request of 100 with MultiSine15 gives MultiSine5, while
            // 10 leaves any wave type unchanged.
            if (frequency >= 320)
                return Fra2.WaveType.Sine;
            if ((frequency >= 32) && (wavetype == Fra2.WaveType.MultiSine15))
                return Fra2.WaveType.MultiSine5;
            return wavetype;
        }


        public override IList<double> GetFrequenciesOfInterest(double frequency, Fra2.WaveType wavetype)
        {
            return LanvaVan.Renteria.Fra2.FrequenciesOfInterestStatic(frequency, wavetype);
        }

        protected override EObjectBase CreateEmbeddedObject(Apk.FunctionCallLayer fcl)
        {
            return new FIA.IA.ImpedanceAnalyzerIA(this.Index, fcl);
        }

        protected override void ReleaseSubComponents()
        {
            // nothing to release
            base.ReleaseSubComponents();
        }

        [Category("Embedded")]
        [Description("IA EObject")]
        [DefaultValue(true)]
        public IA IA
        {
            // The `as` cast yields null when no embedded object exists or it is not an IA, so
            // callers must be connected first.
            get { return EObjectBase as IA; }
        }

        public override string ToString()
        {
            return "HIA";
        }

        protected override ModuleRole GetModuleRole()
        {
            return ModuleRole.Fra;
        }

        protected override void OnInitialize()
        {
            // Initialization is delegated to the embedded IA, which depends on
            // CreateEmbeddedObject having produced it.
            IA.Initialize();
        }

        public override RenteriaModule RenteriaModule
        {
            get { return RenteriaModule.IA; }
        }

        protected override FIAGetSetValueDescriptor GetFIAGetSetValueDescriptor()
        {
            return new IAGetSetValueDescriptor(this);
        }

        public class IAGetSetValueDescriptor : FIAGetSetValueDescriptor
        {
            private HIA HIA { get { return Target as HIA; } }

            internal IAGetSetValueDescriptor(HIA ia)
                : base(ia)
            {
            }

            /// <summary>
            /// The four entries are appended to the base list with their defaults (off, 0.0,
            /// 1000.0, off), and each name must match a case in GetValueID.
            /// </summary>
            override public GetSetValues GetSetValues()
            {
                GetSetValues getSetValues = base.GetSetValues();

                getSetValues.Add(new GetSetValueOnOff(HIA, (int)IA.ValueId.Dsg, "Dsg", OnOff.Off));
                getSetValues.Add(new GetSetValueDouble(HIA, (int)IA.ValueId.DsgAmplitude, "Amplitude", 0.0));
                getSetValues.Add(new GetSetValueDouble(HIA, (int)IA.ValueId.DsgFrequency, "Frequency", 1000.0));
                getSetValues.Add(new GetSetValueOnOff(HIA, (int)IA.ValueId.IA_GetSet_InputImpedance50Ohm, "Input50Ohm", OnOff.Off));
                return getSetValues;
            }
            /// <summary>
            /// Unknown names return -1 rather than throwing.
            /// </summary>
            override public int GetValueID(string name)
            {
                switch (name)
                {
                    case "Dsg":
                        return (int)IA.ValueId.Dsg;
                    case "Amplitude":
                        return (int)IA.ValueId.DsgAmplitude;
                    case "Frequency":
                        return (int)IA.ValueId.DsgFrequency;
                    case "Input50Ohm":
                        return (int)IA.ValueId.IA_GetSet_InputImpedance50Ohm;
                    default:
                        return -1;
                }
            }
        }

       
        #region IAtsSupport Members

        public LanvaVan.Renteria.Ats.AtsSupport GetAtsSupport()
        {
            // Without a connection there is no function-call layer to pass on, so the call fails
            // before building anything.
            if (!IsConnected)
                throw new ApkExceptionNotConnected();
            EmbObjectBase eob = EObjectBase as EmbObjectBase;
            // A new support object is created on each call, with 2 passed as the local EEPROM
            // select and 9 as the first argument, the same value AtsSupportIA passes to this base.
            return new LanvaVan.Renteria.Ats.AtsSupport(9, this.Index, 2, eob.FunctionCallLayer);
        }

        #endregion
    }
}
