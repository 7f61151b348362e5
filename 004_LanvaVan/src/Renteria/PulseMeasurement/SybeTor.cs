/*
 * Host-side AC pulse measurement that mirrors itself onto an embedded object. It also holds that
 * embedded object's accessors and a set of per-point calculators. HACPulse owns two DSGS objects,
 * two FFT objects and two 2000-element double buffers. CreateSubComponents builds their embedded
 * counterparts, SyncHostToEmbedded writes their handles and ADC/DAC channels into the EACPulse,
 * and SyncEmbeddedToHost reads only the two buffers back. EVAPulse and EACPulse expose numbered
 * values through GetValue/SetValue calls keyed by the ids in EPulseBase.ValueId. The nested
 * calculators turn a real/imaginary pair or a single number into one derived quantity through a
 * single usable Value overload.
 */
namespace LanvaVan.Renteria.PulseMeasurement {
    /// <summary>
    /// Host half of the AC pulse: it owns the sub-objects whose handles the embedded EACPulse
    /// needs, and it passes the current, potential and setpoint channels to the two DSGS objects.
    /// The three calc properties and GetSetCurrentRange are not created here, so they must be
    /// assigned before CreateSubComponents and SyncHostToEmbedded run.
    /// </summary>
    [System.Serializable()]
    public class HACPulse : LanvaVan.Renteria.PulseMeasurement.HPulseBase {
        
        /// <summary>
        /// Builds the six owned sub-objects at once; only the host wrappers exist at this point,
        /// and their embedded objects come later from CreateSubComponents.
        /// </summary>
        internal HACPulse(LanvaVan.Utils.Sequencer.IExecCommand command, string formatRename) : 
                base(command, formatRename) {
            // The _I and _E objects work in pairs per signal: SyncHostToEmbedded feeds DSGS_I from
            // the current channel and DSGS_E from the potential channel.
            this.DSGS_I = new LanvaVan.Renteria.DSGS.HDSGS();
            this.DSGS_E = new LanvaVan.Renteria.DSGS.HDSGS();
            this.FFT_I = new LanvaVan.Renteria.FFT.HFFT();
            this.FFT_E = new LanvaVan.Renteria.FFT.HFFT();
            // Both buffers hold 2000 values, and they are the only sub-objects copied back to the
            // host by SyncEmbeddedToHost.
            this.ReBuffer = new HDoubleBufferParameter(2000, true);
            this.ImBuffer = new HDoubleBufferParameter(2000, true);
        }
        
        /// <summary>
        /// Typed view of the object made by CreateEmbeddedObject; the as cast yields null if
        /// EObjectBase is unset or holds anything other than an EACPulse, and every later use of
        /// EAcPulse would then throw.
        /// </summary>
        internal LanvaVan.Renteria.PulseMeasurement.EACPulse EAcPulse {
            get {
                return this.EObjectBase as LanvaVan.Renteria.PulseMeasurement.EACPulse;
            }
        }
        
        /// <summary>
        /// The four DSGS and FFT objects are get-only and set once in the constructor, so the same
        /// instances are created, linked and released over the whole lifetime of the pulse.
        /// </summary>
        public LanvaVan.Renteria.DSGS.HDSGS DSGS_E {
            get;
        }
        
        public LanvaVan.Renteria.DSGS.HDSGS DSGS_I {
            get;
        }
        
        public LanvaVan.Renteria.FFT.HFFT FFT_E {
            get;
        }
        
        public LanvaVan.Renteria.FFT.HFFT FFT_I {
            get;
        }
        
        /// <summary>
        /// Unlike the four above, the buffers can be replaced inside the assembly. Whichever
        /// instance is present when CreateSubComponents, SyncHostToEmbedded and
        /// ReleaseSubComponents run is the one those steps act on.
        /// </summary>
        public HDoubleBufferParameter ReBuffer { get; internal set; }

        public HDoubleBufferParameter ImBuffer { get; internal set; }

        /// <summary>
        /// None of HACPulse's lifecycle methods create, sync or release the Calculated* buffers;
        /// they are only stored here for whoever assigns and reads them.
        /// </summary>
        public CalculatedHostBuffer CalculatedReBuffer { get; set; }

        public CalculatedHostBuffer CalculatedImBuffer { get; set; }

        public CalculatedHostBuffer CalculatedImpedanceBuffer { get; set; }

        public CalculatedHostBuffer CalculatedImpedanceInPhaseBuffer { get; set; }

        public CalculatedHostBuffer CalculatedImpedanceOutOfPhaseBuffer { get; set; }

        public CalculatedHostBuffer CalculatedAdmittanceBuffer { get; set; }

        public CalculatedHostBuffer CalculatedAdmittanceInPhaseBuffer { get; set; }

        public CalculatedHostBuffer CalculatedAdmittanceOutOfPhaseBuffer { get; set; }

        public CalculatedHostBuffer CalculatedACCurrent { get; set; }

        public CalculatedHostBuffer CalculatedACCurrentInPhase { get; set; }

        public CalculatedHostBuffer CalculatedACCurrentOutOfPhase { get; set; }

        public CalculatedHostBuffer CalculatedPhaseBuffer { get; set; }

        public CalculatedHostBuffer CalculatedCapacityBuffer { get; set; }

        /// <summary>
        /// Not created by the constructor, yet CreateSubComponents, ReleaseSubComponents and
        /// SyncHostToEmbedded all dereference it, so leaving it null makes each of them throw a
        /// NullReferenceException.
        /// </summary>
        internal LanvaVan.Renteria.GetSetValue GetSetCurrentRange {
            get;set;
        }
        
        /// <summary>
        /// Factory hook for the base class; the EAcPulse accessor depends on the object made here
        /// being an EACPulse.
        /// </summary>
        protected override  LanvaVan.Renteria.EObjectBase CreateEmbeddedObject(LanvaVan.Renteria.Apk.FunctionCallLayer fcl) {
            return new LanvaVan.Renteria.PulseMeasurement.EACPulse(fcl);
        }
        
        /// <summary>
        /// Sets up all seven sub-components with CreateOrAddRefEmbObject before the base class
        /// continues. Any null member throws before base.CreateSubComponents is reached.
        /// </summary>
        protected override  void CreateSubComponents(LanvaVan.Renteria.Apk.FunctionCallLayer fcl) {
            this.DSGS_I.CreateOrAddRefEmbObject(fcl);
            this.DSGS_E.CreateOrAddRefEmbObject(fcl);
            this.FFT_I.CreateOrAddRefEmbObject(fcl);
            this.FFT_E.CreateOrAddRefEmbObject(fcl);
            this.ReBuffer.CreateOrAddRefEmbObject(fcl);
            this.ImBuffer.CreateOrAddRefEmbObject(fcl);
            this.GetSetCurrentRange.CreateOrAddRefEmbObject(fcl);
            base.CreateSubComponents(fcl);
        }
        
        /// <summary>
        /// Releases the same seven sub-components that CreateSubComponents set up, in a different
        /// order, and then lets the base class release its own. If any of them is null, the call
        /// throws before base.ReleaseSubComponents runs.
        /// </summary>
        protected override  void ReleaseSubComponents() {
            this.DSGS_I.ReleaseConnection();
            this.DSGS_E.ReleaseConnection();
            this.FFT_I.ReleaseConnection();
            this.FFT_E.ReleaseConnection();
            this.GetSetCurrentRange.ReleaseConnection();
            this.ReBuffer.ReleaseConnection();
            this.ImBuffer.ReleaseConnection();
            base.ReleaseSubComponents();
        }

        /// <summary>
        /// Supplies both the handle sent as CalcCurrentPropertyHandle and the ADC channel of
        /// DSGS_I; FindCurrentProperty also returns it.
        /// </summary>
        internal LanvaVan.Renteria.HCalcCurrentProperty CalcCurrentProperty { get; set; }

        /// <summary>
        /// The channel of its HRawProperty becomes the ADC channel of DSGS_E.
        /// </summary>
        internal LanvaVan.Renteria.HCalcProperty PotentialCalcProperty { get; set; }

        /// <summary>
        /// The channel of its HRawProperty is used as the DAC channel of both DSGS objects.
        /// </summary>
        internal LanvaVan.Renteria.HCalcProperty SetpointCalcProperty { get; set; }
        
        /// <summary>
        /// Pushes host state down in stages: it writes every sub-component handle into the embedded
        /// pulse, lets each sub-component sync itself, writes channel numbers straight into the two
        /// embedded DSGS objects, and finally syncs the base class. All referenced properties must
        /// be non-null, and the EACPulse must exist.
        /// </summary>
        public override void SyncHostToEmbedded() {
            // Each assignment is a SetValue on the embedded pulse with its ValueId; for example,
            // DSGS_IHandle goes down as id 10 and DSGS_EHandle as id 14.
            this.EAcPulse.DSGS_IHandle = LanvaVan.Renteria.HObjectBase.GetHandle(this.DSGS_I);
            this.EAcPulse.DSGS_EHandle = LanvaVan.Renteria.HObjectBase.GetHandle(this.DSGS_E);
            this.EAcPulse.ReBuffer = LanvaVan.Renteria.HObjectBase.GetHandle(this.ReBuffer);
            this.EAcPulse.ImBuffer = LanvaVan.Renteria.HObjectBase.GetHandle(this.ImBuffer);
            this.EAcPulse.FFT_IHandle = LanvaVan.Renteria.HObjectBase.GetHandle(this.FFT_I);
            this.EAcPulse.FFT_EHandle = LanvaVan.Renteria.HObjectBase.GetHandle(this.FFT_E);
            this.EAcPulse.GetSetCurrentRangeHandle = LanvaVan.Renteria.HObjectBase.GetHandle(this.GetSetCurrentRange);
            // CalcCurrentPropertyHandle has no getter on EACPulse, so this link can be written but
            // not read back.
            this.EAcPulse.CalcCurrentPropertyHandle = LanvaVan.Renteria.HObjectBase.GetHandle(this.CalcCurrentProperty);
            this.FFT_E.SyncHostToEmbedded();
            this.FFT_I.SyncHostToEmbedded();
            this.DSGS_E.SyncHostToEmbedded();
            this.DSGS_I.SyncHostToEmbedded();
            this.ReBuffer.SyncHostToEmbedded();
            this.ImBuffer.SyncHostToEmbedded();
            this.GetSetCurrentRange.SyncHostToEmbedded();
            // The channels come from the HRawProperty of each calc property: current feeds the ADC
            // of DSGS_I and potential feeds the ADC of DSGS_E.
            this.DSGS_I.EDSGS.AdcChannel = this.CalcCurrentProperty.HRawProperty.Channel;
            this.DSGS_E.EDSGS.AdcChannel = this.PotentialCalcProperty.HRawProperty.Channel;
            // Both DSGS objects take the same setpoint channel, so changing SetpointCalcProperty
            // moves both DAC channels together.
            this.DSGS_I.EDSGS.DacChannel = this.SetpointCalcProperty.HRawProperty.Channel;
            this.DSGS_E.EDSGS.DacChannel = this.SetpointCalcProperty.HRawProperty.Channel;
            base.SyncHostToEmbedded();
        }
        
        /// <summary>
        /// Only the two result buffers are pulled back before the base class syncs; the DSGS, FFT
        /// and current-range objects are not refreshed on the host here.
        /// </summary>
        public override void SyncEmbeddedToHost() {
            this.ReBuffer.SyncEmbeddedToHost();
            this.ImBuffer.SyncEmbeddedToHost();
            base.SyncEmbeddedToHost();
        }

        /// <summary>
        /// Treats x[0] as the real part and x[1] as the imaginary part and returns the modulus; for
        /// example, (3, 4) gives 5. Only Value(params double[]) returns a result, and the other
        /// members throw.
        /// </summary>
        [System.Serializable()]
        public class ModulusCalculator : LanvaVan.Maths.Functions.IFunction<double, double> {
            
            public double Value(params double[] x) {
                // Needs at least two elements: a shorter array throws IndexOutOfRangeException,
                // and any elements after the second are ignored.
                LanvaVan.Maths.Complex theComplex = new LanvaVan.Maths.Complex(x[0], x[1]);
                return theComplex.Modulus;
            }

            public double Value(System.Collections.Generic.IList<double> x) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public double Value(double x) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Values(System.Collections.Generic.IList<double> xList) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Values(params double[] xParams) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Coefficients {
                get {
                    throw new System.Exception("The method or operation is not implemented.");
                }
                set {
                    throw new System.Exception("The method or operation is not implemented.");
                }
            }

            public string ToString(string format) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public double Reverse(double x)
            {
                throw new System.NotImplementedException();
            }
        }
        
        /// <summary>
        /// Scales a single value by Multiplier, which defaults to 1. Value(2.5) returns 2.5 until a
        /// multiplier is set, and 5 with a multiplier of 2.
        /// </summary>
        [System.Serializable()]
        public class Multiply : LanvaVan.Maths.Functions.IFunction<double, double> {
            
            public Multiply() : 
                    this(1) {
            }
            
            public Multiply(double multiplier) {
                this.Multiplier = multiplier;
            }
            
            public double Multiplier { get; set; }
            
            /// <summary>
            /// Forwards only the first element, so Value(4, 9) with Multiplier 3 returns 12 and
            /// ignores the 9; an empty array throws IndexOutOfRangeException.
            /// </summary>
            public double Value(params double[] x) {
                return this.Value(x[0]);
            }
            
            public double Value(double x) {
                return x * this.Multiplier;
            }

            public double Value(System.Collections.Generic.IList<double> x) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Values(System.Collections.Generic.IList<double> xList) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Values(params double[] xParams) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Coefficients {
                get {
                    throw new System.Exception("The method or operation is not implemented.");
                }
                set {
                    throw new System.Exception("The method or operation is not implemented.");
                }
            }

            public string ToString(string format) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public double Reverse(double x)
            {
                throw new System.NotImplementedException();
            }
        }
        
        /// <summary>
        /// Returns the real part of the reciprocal of x[0] + i·x[1]. With ordinary complex
        /// division, (3, 4) gives 1/(3+4i) = (3−4i)/25, so the result is 0.12.
        /// </summary>
        [System.Serializable()]
        public class AdmittanceInPhaseCalculator : LanvaVan.Maths.Functions.IFunction<double, double> {
            
            public double Value(params double[] x) {
                LanvaVan.Maths.Complex theComplex = new LanvaVan.Maths.Complex(x[0], x[1]);
                return (1 / theComplex).Real;
            }

            public double Value(double x) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Values(System.Collections.Generic.IList<double> xList) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public double Value(System.Collections.Generic.IList<double> x) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Values(params double[] xParams) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Coefficients {
                get {
                    throw new System.Exception("The method or operation is not implemented.");
                }
                set {
                    throw new System.Exception("The method or operation is not implemented.");
                }
            }

            public string ToString(string format) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public double Reverse(double x)
            {
                throw new System.NotImplementedException();
            }
        }
        
        /// <summary>
        /// Takes the same reciprocal as AdmittanceInPhaseCalculator but returns the imaginary part,
        /// so (3, 4) gives −0.16.
        /// </summary>
        [System.Serializable()]
        public class AdmittanceOutOfPhaseCalculator : LanvaVan.Maths.Functions.IFunction<double, double> {
            
            public double Value(params double[] x) {
                LanvaVan.Maths.Complex theComplex = new LanvaVan.Maths.Complex(x[0], x[1]);
                return (1 / theComplex).Imaginary;
            }

            public double Value(double x) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Values(System.Collections.Generic.IList<double> xList) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public double Value(System.Collections.Generic.IList<double> x) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Values(params double[] xParams) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Coefficients {
                get {
                    throw new System.Exception("The method or operation is not implemented.");
                }
                set {
                    throw new System.Exception("The method or operation is not implemented.");
                }
            }

            public string ToString(string format) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public double Reverse(double x)
            {
                throw new System.NotImplementedException();
            }
        }

        
        /// <summary>
        /// Returns the Phase of x[0] + i·x[1] as computed by LanvaVan.Maths.Complex; like the other
        /// pair calculators, only the params overload is usable.
        /// </summary>
        [System.Serializable()]
        public class PhaseCalculator : LanvaVan.Maths.Functions.IFunction<double, double> {
            
            public double Value(params double[] x) {
                LanvaVan.Maths.Complex theComplex = new LanvaVan.Maths.Complex(x[0], x[1]);
                return theComplex.Phase;
            }

            public double Value(double x) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public double Value(System.Collections.Generic.IList<double> x) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Values(System.Collections.Generic.IList<double> xList) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Values(params double[] xParams) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Coefficients {
                get {
                    throw new System.Exception("The method or operation is not implemented.");
                }
                set {
                    throw new System.Exception("The method or operation is not implemented.");
                }
            }

            public string ToString(string format) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public double Reverse(double x)
            {
                throw new System.NotImplementedException();
            }
        }
        
        /// <summary>
        /// Evaluates 1 / (2π · Frequency · x) for a single value; for example, x = 1000 with
        /// Frequency = 50 gives 1 / 314159.27, about 3.18e-6.
        /// </summary>
        [System.Serializable()]
        public class CapacityCalculator : LanvaVan.Maths.Functions.IFunction<double, double> {
            
            public CapacityCalculator() : 
                    this(0) {
            }
            
            public CapacityCalculator(double frequency) {
                this.Frequency = frequency;
            }
            
            public double Frequency { get; set; }
            
            /// <summary>
            /// Uses double arithmetic, so a zero divisor raises no exception: with the default
            /// Frequency of 0, or with x = 0, the result is an infinity.
            /// </summary>
            public double Value(double x) {
                return 1 / (x * this.Frequency * 2 * System.Math.PI);
            }

            public double Value(params double[] x) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Values(System.Collections.Generic.IList<double> xList) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public double Value(System.Collections.Generic.IList<double> x) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Values(params double[] xParams) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Coefficients {
                get {
                    throw new System.Exception("The method or operation is not implemented.");
                }
                set {
                    throw new System.Exception("The method or operation is not implemented.");
                }
            }

            public string ToString(string format) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public double Reverse(double x)
            {
                throw new System.NotImplementedException();
            }
        }
        
        /// <summary>
        /// Divides Amplitude by x[0] + i·x[1] and returns the real part. With Amplitude 10 and (3,
        /// 4), the quotient is 10·(0.12 − 0.16i) = 1.2 − 1.6i, so the result is 1.2. The default
        /// Amplitude of 0 gives 0 for any nonzero pair.
        /// </summary>
        [System.Serializable()]
        public class CurrentInPhaseCalculator : LanvaVan.Maths.Functions.IFunction<double, double> {
            
            public CurrentInPhaseCalculator() : 
                    this(0) {
            }
            
            public CurrentInPhaseCalculator(double amplitude) {
                this.Amplitude = amplitude;
            }
            
            public double Amplitude { get; set; }
            
            public double Value(params double[] x) {
                LanvaVan.Maths.Complex theComplex = new LanvaVan.Maths.Complex(x[0], x[1]);
                return (this.Amplitude / theComplex).Real;
            }

            public double Value(double x) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Values(System.Collections.Generic.IList<double> xList) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public double Value(System.Collections.Generic.IList<double> x) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Values(params double[] xParams) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Coefficients {
                get {
                    throw new System.Exception("The method or operation is not implemented.");
                }
                set {
                    throw new System.Exception("The method or operation is not implemented.");
                }
            }

            public string ToString(string format) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public double Reverse(double x)
            {
                throw new System.NotImplementedException();
            }
        }
        
        /// <summary>
        /// Computes the same quotient as CurrentInPhaseCalculator but returns the imaginary part,
        /// so Amplitude 10 and (3, 4) give −1.6.
        /// </summary>
        [System.Serializable()]
        public class CurrentOutOfPhaseCalculator : LanvaVan.Maths.Functions.IFunction<double, double> {
            
            public CurrentOutOfPhaseCalculator() : 
                    this(0) {
            }
            
            public CurrentOutOfPhaseCalculator(double amplitude) {
                this.Amplitude = amplitude;
            }
            
            public double Amplitude { get; set; }
            
            public double Value(params double[] x) {
                LanvaVan.Maths.Complex theComplex = new LanvaVan.Maths.Complex(x[0], x[1]);
                return (this.Amplitude / theComplex).Imaginary;
            }

            public double Value(double x) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Values(System.Collections.Generic.IList<double> xList) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public double Value(System.Collections.Generic.IList<double> x) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Values(params double[] xParams) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public System.Collections.Generic.List<double> Coefficients {
                get {
                    throw new System.Exception("The method or operation is not implemented.");
                }
                set {
                    throw new System.Exception("The method or operation is not implemented.");
                }
            }

            public string ToString(string format) {
                throw new System.Exception("The method or operation is not implemented.");
            }

            public double Reverse(double x)
            {
                throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// Ignores the module argument and always returns CalcCurrentProperty, which is null if it
        /// was never assigned.
        /// </summary>
        internal override LanvaVan.Renteria.HCalcProperty FindCurrentProperty(LanvaVan.Renteria.HRenteriaModuleBase hRenteriaModuleBase) {
            return this.CalcCurrentProperty;
        }
    }
}

namespace LanvaVan.Renteria.PulseMeasurement {
    using System;
    
    
    /// <summary>
    /// Shared base for the embedded pulse objects; it holds the ValueId numbering that the
    /// subclasses pass to GetValue and SetValue as short literals.
    /// </summary>
    internal class EPulseBase : LanvaVan.Renteria.EmbObjectBase {
        
        internal EPulseBase(LanvaVan.Renteria.Apk.FunctionCallLayer fcl) : 
                base(fcl) {
        }
        
        /// <summary>
        /// Release is done as a read of id 1, Pulse_Get_Release, and the returned value is
        /// discarded.
        /// </summary>
        protected override void ReleaseEmbeddedObjects() {
            this.GetValue(((short)(1)));
        }
        
        /// <summary>
        /// The ids are not contiguous: 2 and 9 are absent, and Pulse_SetDumpData sits at 202. Every
        /// accessor below hard-codes its id as a literal, so renumbering here does not change what
        /// they send.
        /// </summary>
        protected enum ValueId {
            
            Pulse_Get_Release = 1,
            
            Pulse_GetSet_Step = 3,
            
            Pulse_GetSet_Sampler = 4,
            
            Pulse_GetSet_Buffer = 5,
            
            Pulse_GetSet_Time = 6,
            
            Pulse_GetSet_SetpointBuffer = 7,
            
            Pulse_GetSet_StartValueParameter = 8,
            
            Pulse_GetSet_DSGS_I = 10,
            
            Pulse_GetSet_FFT_I = 11,
            
            Pulse_GetSet_FFT_E = 12,
            
            Pulse_GetSet_indexOfInterest = 13,
            
            Pulse_GetSet_DSGS_E = 14,
            
            Pulse_Get_Execute = 15,
            
            Pulse_GetSet_ReBuffer = 16,
            
            Pulse_GetSet_ImBuffer = 17,
            
            Pulse_GetSet_InitialEState = 18,
            
            Pulse_GetSet_CurrentRangeObject = 19,
            
            Pulse_Set_CalcCurrentProperty = 20,
            
            Pulse_GetSet_OptionAutoCR = 21,
            
            Pulse_GetSet_AutoCRAddCurrents = 22,
            
            Pulse_SetDumpData = 202,
        }
    }
    
    /// <summary>
    /// Embedded counterpart for a pulse described by step, wait time, sampler, buffer, setpoint
    /// buffer and start-value parameter. Each property is a round trip to the embedded object, not
    /// a cached field.
    /// </summary>
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    internal class EVAPulse : LanvaVan.Renteria.PulseMeasurement.EPulseBase {
        
        internal EVAPulse(LanvaVan.Renteria.Apk.FunctionCallLayer fcl) : 
                base(fcl) {
            // Registers this type's group and its SetValue/GetValue function ids, then creates the
            // embedded object and keeps its handle in _handle.
            this.InitializeIndices(FGH.EVAPulse.GroupId, FGH.EVAPulse.FunctionId.SetValue, FGH.EVAPulse.FunctionId.GetValue);
            _handle = this.CreateEmbeddedObject(FGH.EVAPulse.GroupId, FGH.EVAPulse.FunctionId.Create);
        }
        
        /// <summary>
        /// Id 3 is Pulse_GetSet_Step; doubles go down wrapped in EmbValue and come back through
        /// dblVal, and id 6 below works the same way for the wait time.
        /// </summary>
        public double Step {
            get {
                return this.GetValue(((short)(3))).dblVal;
            }
            set {
                this.SetValue(((short)(3)), new EmbValue(value));
            }
        }
        
        public double WaitTimeEmbedded {
            get {
                return this.GetValue(((short)(6))).dblVal;
            }
            set {
                this.SetValue(((short)(6)), new EmbValue(value));
            }
        }
        
        /// <summary>
        /// The handle properties pass the int straight to SetValue and read intVal back, using ids
        /// 4, 5, 8 and 7 below.
        /// </summary>
        public int SamplerHandle {
            get {
                return this.GetValue(((short)(4))).intVal;
            }
            set {
                this.SetValue(((short)(4)), value);
            }
        }
        
        public int BufferHandle {
            get {
                return this.GetValue(((short)(5))).intVal;
            }
            set {
                this.SetValue(((short)(5)), value);
            }
        }
        
        public int StartValueParameterHandle {
            get {
                return this.GetValue(((short)(8))).intVal;
            }
            set {
                this.SetValue(((short)(8)), value);
            }
        }
        
        public int SetpointBufferHandle {
            get {
                return this.GetValue(((short)(7))).intVal;
            }
            set {
                this.SetValue(((short)(7)), value);
            }
        }
    }
    
    /// <summary>
    /// Embedded side of HACPulse: it stores handles to the DSGS, FFT, buffer, current-range and
    /// current-property objects, offers Execute, and keeps a start mode in InitialState.
    /// </summary>
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    internal class EACPulse : LanvaVan.Renteria.PulseMeasurement.EPulseBase {
        
        internal EACPulse(LanvaVan.Renteria.Apk.FunctionCallLayer fcl) : 
                base(fcl) {
            // Follows the same two steps as EVAPulse, but with the EACPulse group and function
            // ids.
            this.InitializeIndices(FGH.EACPulse.GroupId, FGH.EACPulse.FunctionId.SetValue, FGH.EACPulse.FunctionId.GetValue);
            _handle = this.CreateEmbeddedObject(FGH.EACPulse.GroupId, FGH.EACPulse.FunctionId.Create);
        }
        
        /// <summary>
        /// HACPulse.SyncHostToEmbedded writes this property and the other handle properties; their
        /// ids follow ValueId, such as 10 for DSGS_I and 14 for DSGS_E.
        /// </summary>
        public int DSGS_IHandle {
            get {
                return this.GetValue(((short)(10))).intVal;
            }
            set {
                this.SetValue(((short)(10)), value);
            }
        }
        
        public int DSGS_EHandle {
            get {
                return this.GetValue(((short)(14))).intVal;
            }
            set {
                this.SetValue(((short)(14)), value);
            }
        }
        
        /// <summary>
        /// Holds the handle of HACPulse.ReBuffer as an int under id 16, not the buffer data;
        /// ImBuffer below is id 17.
        /// </summary>
        public int ReBuffer {
            get {
                return this.GetValue(((short)(16))).intVal;
            }
            set {
                this.SetValue(((short)(16)), value);
            }
        }
        
        public int ImBuffer {
            get {
                return this.GetValue(((short)(17))).intVal;
            }
            set {
                this.SetValue(((short)(17)), value);
            }
        }
        
        public int FFT_IHandle {
            get {
                return this.GetValue(((short)(11))).intVal;
            }
            set {
                this.SetValue(((short)(11)), value);
            }
        }
        
        public int FFT_EHandle {
            get {
                return this.GetValue(((short)(12))).intVal;
            }
            set {
                this.SetValue(((short)(12)), value);
            }
        }
        
        /// <summary>
        /// Id 13, Pulse_GetSet_indexOfInterest, is read and written directly on the embedded
        /// object.
        /// </summary>
        public int IndexOfInterest {
            get {
                return this.GetValue(((short)(13))).intVal;
            }
            set {
                this.SetValue(((short)(13)), value);
            }
        }

        /// <summary>
        /// Setter only, under id 20, which ValueId names Pulse_Set_CalcCurrentProperty.
        /// </summary>
        internal int CalcCurrentPropertyHandle {
            set {
                this.SetValue(((short)(20)), value);
            }
        }

        public int GetSetCurrentRangeHandle {
            get {
                return this.GetValue(((short)(19))).intVal;
            }
            set {
                this.SetValue(((short)(19)), value);
            }
        }

        /// <summary>
        /// Id 21 carries an int handle, while id 22 below is a plain bool read back through
        /// boolVal.
        /// </summary>
        internal int OptionAutomaticCurrentRangingHandle {
            get {
                return this.GetValue(((short)(21))).intVal;
            }
            set {
                this.SetValue(((short)(21)), value);
            }
        }

        internal bool AutomaticCurrentRangingAddCurrents {
            get {
                return this.GetValue(((short)(22))).boolVal;
            }
            set {
                this.SetValue(((short)(22)), value);
            }
        }

        /// <summary>
        /// Each call is a new GetValue with id 15 and returns the 64-bit Int64Value of the reply as
        /// it is.
        /// </summary>
        public long Execute() {
            return this.GetValue(((short)(15))).Int64Value;
        }
        
        /// <summary>
        /// Stored on the embedded side as an int under id 18. The setter converts the enum with
        /// Convert.ToInt32, so CONTINUOUS goes down as 2. The getter casts the int back, so an int
        /// outside 0–2 returns an undefined EStates value, not an error.
        /// </summary>
        public EStates InitialState {
            get {
                return ((EStates)(this.GetValue(((short)(18))).intVal));
            }
            set {
                this.SetValue(((short)(18)), System.Convert.ToInt32(value));
            }
        }

        /// <summary>
        /// The values are implicit (OFF = 0, SINGLE_SHOT = 1, CONTINUOUS = 2), and InitialState
        /// depends on this order, so inserting a member shifts the numbers sent to the embedded
        /// object.
        /// </summary>
        public enum EStates {
            
            OFF,
            
            SINGLE_SHOT,
            
            CONTINUOUS,
        }
    }
}
