/*
 * Fits the parameter values of an equivalent circuit (a Connection) to measured real and imaginary
 * data over frequency, or simulates that circuit with its current values, and publishes the
 * computed response as output parameters. Inputs, results and settings live as named entries in
 * CommandParameters13, and most properties are thin views over those entries. OnStart drives a run
 * in order: clear results, reset fit parameters, copy Input-prefixed dynamic parameters into start
 * values, run a LevenbergMarquardt fitter if in fit mode, round the fitted values and copy them to
 * Output-prefixed parameters, then let CalculateResults derive the response curves and percent
 * errors. Per-element dynamic parameters are rebuilt whenever InConnection is assigned and renamed
 * after deserialization, and fitter progress is re-raised through NextIteration.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using LanvaVan.Shared.Analysis.FitAndSimulation;
using LanvaVan.Maths;
using LanvaVan.Maths.Fit;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;
using LanvaVan.Utils.Sequencer.Simulation;


namespace LanvaVan.Shared
{
    [MainParameter("InConnection", "InConnection", false)]
    [Serializable()]
    public class FitAndSimulationCommand : ExecCommandBase, IRerunableExecCommand, IEditable
    {
        #region Parameternamen

        /// <summary>
        /// Keys of the fixed command parameters. The constructor registers entries under these
        /// strings and the properties look them up by the same strings, so changing a value changes
        /// the stored key.
        /// </summary>
        public class ParameterNames
        {
            public const String InputReal = "InputReal";
            public const String InputImaginary = "InputImaginary";
            public const String InputFrequency = "InputFrequency";

            public const String InConnection = "InConnection";
            public const String AfterFitConnection = "AfterFitConnection";

            public const String H_Real = "H_Real";
            public const String H_RealError = "H_RealError";
            public const String H_Imaginary = "H_Imaginary";
            public const String H_ImaginaryError = "H_ImaginaryError";
            /// <summary>
            /// The key is "Results", not the constant's name; lookups must use the constant.
            /// </summary>
            public const String ComplexResults = "Results";
            public const String H_Modulus = "H_Modulus";
            public const String H_Phase = "H_Phase";
            public const String Frequency = "Frequency";

            public const String NrOfSignificants = "NrOfSignificants";

            public const String NumberOfIterations = "NumberOfIterations";
            public const String Convergence = "Convergence";
            /// <summary>
            /// Built from symbol strings rather than a literal, so it is a static field and not a
            /// const; the display text "ChiSquare" is passed separately at registration.
            /// </summary>
            public static String ChiSquare = String.Concat(Symbols.Chi, Symbols.Power2);
            public static String CircuitValues = "CircuitValues";
        }
        #endregion

        #region Konstruktor

        /// <summary>
        /// Registers every fixed parameter with an empty list or a default value. Per-element
        /// dynamic parameters are not created here; UpdateDynamicCPs adds them when InConnection is
        /// assigned.
        /// </summary>
        public FitAndSimulationCommand()
            : base()
        {
            Name = "FitAndSimulationCommand";
            Text = "Fit and Simulation";
            ViewDataID = Name;

            // Frequency, real and imaginary inputs are parallel lists: CalculateResults pairs them
            // by index, so entry i of each must describe the same data point.
            CommandParameters13.Add(new CommandParameter(ParameterNames.InputFrequency, ParameterNames.InputFrequency,
                new ParameterObject(new List<double>()),
                IParameterDirection.In, ParameterType.Input));

            CommandParameters13.Add(new CommandParameter(ParameterNames.InputReal, ParameterNames.InputReal,
                new ParameterObject(new List<double>()),
                IParameterDirection.In, ParameterType.Input));

            CommandParameters13.Add(new CommandParameter(ParameterNames.InputImaginary, ParameterNames.InputImaginary, 
                new ParameterObject(new List<double>()),
                IParameterDirection.In, ParameterType.Input));

            CommandParameters13.Add(new CommandParameter(ParameterNames.InConnection,ParameterNames.InConnection, 
                new ParameterObject(new Connection()),
                IParameterDirection.In));

            CommandParameters13.Add(new CommandParameter(ParameterNames.AfterFitConnection,ParameterNames.AfterFitConnection,
                new ParameterObject(new Connection()),
                IParameterDirection.Out));

            // Result arrays start empty; ClearResults empties them and CalculateResults appends to
            // them on every run.
            CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.H_Real, 
                new ParameterObject(new List<double>()),
                IParameterDirection.Out, ParameterType.Input));

            CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.H_Imaginary,
                new ParameterObject(new List<double>()),
                IParameterDirection.Out, ParameterType.Input));

            CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.H_RealError,
                new ParameterObject(new List<double>()),
                IParameterDirection.Out, ParameterType.Input));

            CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.H_ImaginaryError,
                new ParameterObject(new List<double>()),
                IParameterDirection.Out, ParameterType.Input));

            CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.H_Modulus,
                new ParameterObject(new List<double>()),
                IParameterDirection.Out, ParameterType.Input));

            CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.H_Phase,
                new ParameterObject(new List<double>()),
                IParameterDirection.Out, ParameterType.Input));

            CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.Frequency,
                new ParameterObject(new List<double>()),
                IParameterDirection.Out, ParameterType.Input));

            // Holds the raw complex model values from which all the other result arrays are
            // derived.
            CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.ComplexResults,
                new ParameterObject(new List<Complex>()),
                IParameterDirection.Out, ParameterType.None));

            // Units can only be set after the entries exist, because the indexer looks them up by
            // name.
            CommandParameters13[ParameterNames.InputFrequency].Unit = "Hz";
            CommandParameters13[ParameterNames.InputReal].Unit = Symbols.Ohm;
            CommandParameters13[ParameterNames.InputImaginary].Unit = Symbols.Ohm;

            CommandParameters13[ParameterNames.H_Real].Unit = Symbols.Ohm;
            CommandParameters13[ParameterNames.H_Imaginary].Unit = Symbols.Ohm;
            // Percent, because CalculateResults multiplies the relative error by 100.
            CommandParameters13[ParameterNames.H_RealError].Unit = "%";
            CommandParameters13[ParameterNames.H_ImaginaryError].Unit = "%";
            CommandParameters13[ParameterNames.H_Modulus].Unit = Symbols.Ohm;
            CommandParameters13[ParameterNames.H_Phase].Unit = Symbols.Degrees;
            CommandParameters13[ParameterNames.Frequency].Unit = "Hz";    

            // Default of 5 significant figures, used when rounding the fitted parameter values and
            // the final chi-square.
            CommandParameters13.Add(new CommandParameter(ParameterNames.NrOfSignificants, ParameterNames.NrOfSignificants,
                new ParameterObject(5), IParameterDirection.In, ParameterType.None));           

            CommandParameters13.Add(new CommandParameter(ParameterNames.Convergence, ParameterNames.Convergence,
                new ParameterObject(false),IParameterDirection.Out,ParameterType.Result));

            CommandParameters13.Add(new CommandParameter(ParameterNames.NumberOfIterations, ParameterNames.NumberOfIterations,
                new ParameterObject(0), IParameterDirection.Out, ParameterType.Result));

            // NaN marks "no chi-square yet"; ClearResults restores it at the start of each run,
            // and a simulation never overwrites it.
            CommandParameters13.Add(new CommandParameter(ParameterNames.ChiSquare, "ChiSquare",
                new ParameterObject(double.NaN), IParameterDirection.Out, ParameterType.Result));

            CommandParameters13.Add(new CommandParameter(ParameterNames.CircuitValues, ParameterNames.CircuitValues,
                new ParameterObject(string.Empty), IParameterDirection.Out, ParameterType.None));

            // Add owner CommandParameters 
            CommandParameters13.SetParent(this);
        }

        #endregion Konstruktor
        #region Properties
        public override EnumCommandType Type
        {
            get { return EnumCommandType.BioLogic; }
        }

        /// <summary>
        /// Backed by a field with no initializer, so a new command defaults to Fit, the first enum
        /// member.
        /// </summary>
        [Category("Configuration")]
        public EnumFitOrSimulation FitOrSimulation
        {
            get { return _enumFitOrSimulation; }
            set { _enumFitOrSimulation = value; }
        }

        /// <summary>
        /// Tells the fitter and CalculateResults whether the measured data is an impedance or an
        /// admittance; defaults to Impedance.
        /// </summary>
        [Category("Configuration")]
        public EnumAdmittanceOrImpedance AdmittanceOrImpedanceData
        {
            get { return _enumAdmittanceOrImpedanceData; }
            set { _enumAdmittanceOrImpedanceData = value; }
        }

        /// <summary>
        /// Unlike the data setting, this field has no initializer and therefore defaults to
        /// Admittance, the first enum member.
        /// </summary>
        [Category("Configuration")]
        public EnumAdmittanceOrImpedance AdmittanceOrImpedanceFit
        {
            get { return _enumAdmittanceOrImpedanceFit; }
            set { _enumAdmittanceOrImpedanceFit = value; }
        }

        [Category("Configuration")]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool UseWeightFactor
        {
            get { return _useWeightFactor; }
            set { _useWeightFactor = value; }
        }

        /// <summary>
        /// This and the next two settings are passed unchanged to the LevenbergMarquardt
        /// constructor; defaults are 300 iterations, 0.001 chi-square change and 50 iterations
        /// without improvement.
        /// </summary>
        [Category("Configuration")]
        public int MaxNumberOfIterations
        {
            get { return _maxNumberOfIterations; }
            set { _maxNumberOfIterations = value; }
        }

        [Category("Configuration")]
        public double MaxChangeChiSquare
        {
            get { return _maxChangeChiSquare; }
            set { _maxChangeChiSquare = value; }
        }

        [Category("Configuration")]
        public int MaxNumberOfIterationNoImprovement
        {
            get { return _maxNumberOfIterationNoImprovement; }
            set { _maxNumberOfIterationNoImprovement = value; }
        }

        /// <summary>
        /// Assigning a circuit also rebuilds the dynamic Input/Output parameters from its elements,
        /// so the flags UseAsInputParameter and UseAsOutputParameter must be set on its fit
        /// parameters before assignment for them to take effect.
        /// </summary>
        [Category("Configuration")]
        [Description("Circuit description")]
        [Editor(typeof(CircuitEditorHelper), typeof(System.Drawing.Design.UITypeEditor))]
        public Connection InConnection
        {
            get { return CommandParameters13[ParameterNames.InConnection].Value as Connection; }
            set 
            { 
                CommandParameters13[ParameterNames.InConnection].Value = value;
                UpdateDynamicCPs();
            }
        }

        [Category("Result")]
        [Editor(typeof(CircuitEditorHelper), typeof(System.Drawing.Design.UITypeEditor))]
        public Connection AfterFitConnection
        {
            get { return CommandParameters13[ParameterNames.AfterFitConnection].Value as Connection; }
            set { CommandParameters13[ParameterNames.AfterFitConnection].Value = value; }
        }

        [Category("Data")]
        [Description("Circuit description")]
        public IList InputFrequency
        {
            // Exposed as a plain IList; OnStart unboxes each entry with Cast<Double>, so every
            // entry must be a boxed double.
            get { return CommandParameters13[ParameterNames.InputFrequency].Value as IList; }
            set { CommandParameters13[ParameterNames.InputFrequency].Value = value; }
        }

        [Category("Data")]
        [Description("Circuit description")]
        public IList InputReal
        {
            get { return CommandParameters13[ParameterNames.InputReal].Value as IList; }
            set { CommandParameters13[ParameterNames.InputReal].Value = value; }
        }

        [Category("Data")]
        [Description("Circuit description")]
        public IList InputImaginary
        {
            get { return CommandParameters13[ParameterNames.InputImaginary].Value as IList; }
            set { CommandParameters13[ParameterNames.InputImaginary].Value = value; }
        }


        [Category("Configuration")]
        public int NrOfSignificants
        {
            get { return CommandParameters13[ParameterNames.NrOfSignificants].ValueAsInt; }
            set { CommandParameters13[ParameterNames.NrOfSignificants].Value = value; }
        }

        [Category("Result")]
        public List<double> RealPartResponse
        {
            get { return CommandParameters13[ParameterNames.H_Real].Value as List<double>; }
            set { CommandParameters13[ParameterNames.H_Real].Value = value; }
        }

        [Category("Result")]
        public List<double> RealPartResponseError
        {
            get { return CommandParameters13[ParameterNames.H_RealError].Value as List<double>; }
            set { CommandParameters13[ParameterNames.H_RealError].Value = value; }
        }

        [Category("Result")]
        public List<double> ImaginaryPartResponseError
        {
            get { return CommandParameters13[ParameterNames.H_ImaginaryError].Value as List<double>; }
            set { CommandParameters13[ParameterNames.H_ImaginaryError].Value = value; }
        }
   
        /// <summary>
        /// Stored under the H_Imaginary key but filled with the negated imaginary part of each
        /// model value.
        /// </summary>
        [Category("Result")]
        public List<double> NegativeImaginaryPartResponse
        {
            get { return CommandParameters13[ParameterNames.H_Imaginary].Value as List<double>; }
            set { CommandParameters13[ParameterNames.H_Imaginary].Value = value; }
        }

        [Category("Result")]
        public List<Complex> ComplexResults
        {
            get { return CommandParameters13[ParameterNames.ComplexResults].Value as List<Complex>; }
            set { CommandParameters13[ParameterNames.ComplexResults].Value = value; }
        }

        [Category("Result")]
        public List<double> Modulus
        {
            get { return CommandParameters13[ParameterNames.H_Modulus].Value as List<double>; }
            set { CommandParameters13[ParameterNames.H_Modulus].Value = value; }
        }

        /// <summary>
        /// Filled with the negated phase of each model value.
        /// </summary>
        [Category("Result")]
        public List<double> Phase
        {
            get { return CommandParameters13[ParameterNames.H_Phase].Value as List<double>; }
            set { CommandParameters13[ParameterNames.H_Phase].Value = value; }
        }

        [Category("Result")]
        public List<double> Frequency
        {
            get { return CommandParameters13[ParameterNames.Frequency].Value as List<double>; }
            set { CommandParameters13[ParameterNames.Frequency].Value = value; }
        }

        /// <summary>
        /// Private setter: only OnStart writes it, from the circuit's string representation after
        /// the run.
        /// </summary>
        [Category("Result")]
        public String CircuitValues
        {
            get { return CommandParameters13[ParameterNames.CircuitValues].ValueAsString; }
            private set { CommandParameters13[ParameterNames.CircuitValues].Value = value; }
        }
               
        [Category("Result")]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool Convergence
        {
            // Private setters on the result properties keep them written only by OnStart and
            // ClearResults.
            get { return CommandParameters13[ParameterNames.Convergence].ValueAsBoolean; }
            private set { CommandParameters13[ParameterNames.Convergence].Value = value ;}
        }

        [Category("Result")]
        public double ChiSquare
        {
            get { return CommandParameters13[ParameterNames.ChiSquare].ValueAsDouble;}
            private set { CommandParameters13[ParameterNames.ChiSquare].Value = value;} 
        }

        [Category("Result")]
        public int NumberOfIterations
        {
            get { return CommandParameters13[ParameterNames.NumberOfIterations].ValueAsInt; }
            private set { CommandParameters13[ParameterNames.NumberOfIterations].Value = value; }
        }

        private EnumFitOrSimulation _enumFitOrSimulation;

        /// <summary>
        /// Data defaults to impedance; the fit representation uses the enum default.
        /// </summary>
        private EnumAdmittanceOrImpedance _enumAdmittanceOrImpedanceData=EnumAdmittanceOrImpedance.Impedance;
        private EnumAdmittanceOrImpedance _enumAdmittanceOrImpedanceFit;

        /// <summary>
        /// Non-null only while Iterate is running in OnStart, which lets OnAbort reach the running
        /// fitter; not serialized.
        /// </summary>
        [NonSerialized]
        private LevenbergMarquardt _fit;

        /// <summary>
        /// Backing delegate for NextIteration; marked NonSerialized, so subscribers are not carried
        /// through serialization.
        /// </summary>
        [NonSerialized]
        private ValueEventHandler<Int32> _nextIteration;

        private bool _useWeightFactor = true;
        private Int32 _maxNumberOfIterations=300;
        private Double _maxChangeChiSquare=0.001;
        private Int32 _maxNumberOfIterationNoImprovement=50;

        #endregion Properties

        /// <summary>
        /// Runs one fit or simulation. Results are cleared first, so the early returns for a
        /// missing circuit or a circuit without out elements leave empty arrays, zero iterations,
        /// no convergence and a NaN chi-square.
        /// </summary>
        protected override void OnStart(Object[] args)
        {
            base.OnStart(args);
            
            ClearResults();
            if (InConnection == null)
                return;

            if (InConnection.OutElements.Count == 0)
                return;

            //all parameter set to their original value
            foreach (xElement element in InConnection.GetElements())
                foreach (FitParameter fp in element.FitParameters)
                    fp.Reset();

            // Copies the inputs into typed lists for the fitter; Cast<Double> throws
            // InvalidCastException if any entry is not a boxed double, e.g. an int.
            List<double> inReal = InputReal.Cast<Double>().ToList();
            List<double> inImag = InputImaginary.Cast<Double>().ToList();
            List<double> inFreq = InputFrequency.Cast<Double>().ToList();

            if (FitOrSimulation == EnumFitOrSimulation.Fit)
            {
                // Must run before the fitter is built so the fit starts from the values held in
                // the Input-prefixed dynamic parameters.
                FillFitParameters();
                // The two booleans are true when the fit, respectively the data, is in admittance
                // form.
                _fit = new LevenbergMarquardt(InConnection,
                                              inReal, inImag, inFreq, 
                                              AdmittanceOrImpedanceFit ==EnumAdmittanceOrImpedance.Admittance ,
                                              AdmittanceOrImpedanceData == EnumAdmittanceOrImpedance.Admittance,                                             
                                              UseWeightFactor,
                                              MaxNumberOfIterations,
                                              MaxChangeChiSquare,
                                              MaxNumberOfIterationNoImprovement);

                // Subscribed before Iterate so every iteration is forwarded to NextIteration
                // listeners.
                _fit.NextIteration += new ValueEventHandler<int>(LevenbergMarquardt_NextIteration);
                // Iterate's return value is stored as the reported iteration count.
                NumberOfIterations = _fit.Iterate();
                // Convergence is the inverse of the fitter's NoConvergence flag.
                Convergence = _fit.NoConvergence ? false : true;
                ChiSquare = _fit.ChiSquareFinal;
                // Cleared so a later OnAbort has no fitter to abort once fitting is over.
                _fit = null;

                //round the results
                InConnection.GetElements().ForEach(element => 
                    element.FitParameters.ForEach(fitParameter =>
                        {
                            // Fixed parameters keep their exact value; only the fitted ones are
                            // rounded to NrOfSignificants.
                            if(!fitParameter.Fixed)
                                fitParameter.Value = Round.RoundSignificant(fitParameter.Value, NrOfSignificants);
                        }));               
                // Runs after rounding, so the Output-prefixed parameters receive the rounded
                // values.
                FillDynamicCPs();
            }
            else
            {
                //simulation
                FillFitParameters();

            }

            // Shared by both modes: the response is evaluated from whatever values the circuit's
            // parameters now hold.
            CalculateResults();
            // In simulation mode this rounds the NaN set by ClearResults.
            ChiSquare = Round.RoundSignificant(ChiSquare, NrOfSignificants);
            CircuitValues = InConnection.BuildStringRepresentation();
        }

        /// <summary>
        /// Empties the result lists in place instead of replacing them, so the list instances held
        /// by the parameters stay the same; this is required because CalculateResults only appends.
        /// </summary>
        private void ClearResults()
        {
            ComplexResults.Clear();
            RealPartResponse.Clear();
            RealPartResponseError.Clear();
            NegativeImaginaryPartResponse.Clear();
            ImaginaryPartResponseError.Clear();
            Modulus.Clear();
            Phase.Clear();
            Frequency.Clear();
            NumberOfIterations = 0;
            Convergence = false;
            ChiSquare = double.NaN;
        }

        /// <summary>
        /// Evaluates the circuit at each input frequency in the data's representation, then derives
        /// real part, negated imaginary part, modulus, negated phase and percent errors. For
        /// example, a model value 3 - 4i becomes RealPartResponse 3 and
        /// NegativeImaginaryPartResponse 4.
        /// </summary>
        internal void CalculateResults()
        {
            // Impedance data is compared with GetZImpedance, admittance data with GetZAdmittance.
            foreach(double freq in InputFrequency)
                if (AdmittanceOrImpedanceData == EnumAdmittanceOrImpedance.Impedance)
                    ComplexResults.Add(InConnection.GetZImpedance(freq));
                else
                    ComplexResults.Add(InConnection.GetZAdmittance(freq));

            foreach (Complex comp in ComplexResults)
            {
                RealPartResponse.Add(comp.Real);
                NegativeImaginaryPartResponse.Add(-comp.Imaginary);
                Modulus.Add(comp.Modulus);
                Phase.Add(-comp.Phase);
            }

            // Copies the input frequencies so the result arrays carry their own frequency axis of
            // the same length.
            foreach (double value in InputFrequency)
                Frequency.Add(value);

            // Only indices present in both lists get an error, so a shorter input list yields a
            // shorter error list. Example: model real 105 against input 100 gives (105 - 100) /
            // 100 * 100 = 5 %. An input of 0 gives infinity or NaN under double arithmetic.
            for (Int32 i = 0; i < Math.Min(RealPartResponse.Count, InputReal.Count); i++)
            {
                Double inputReal = (Double)InputReal[i];
                RealPartResponseError.Add((RealPartResponse[i] - inputReal) / inputReal * 100.0);
            }

            // The input imaginary data is compared against the negated model imaginary part, so it
            // must use that same sign convention.
            for (Int32 i = 0; i < Math.Min(NegativeImaginaryPartResponse.Count, InputImaginary.Count); i++)
            {
                Double inputImag = (Double)InputImaginary[i];
                ImaginaryPartResponseError.Add((NegativeImaginaryPartResponse[i] - inputImag) / inputImag * 100.0);
            }
        }

        /// <summary>
        /// Stops a fit in progress before the base abort handling runs; outside fitting _fit is
        /// null and only the base runs.
        /// </summary>
        protected override void OnAbort()
        {
            if (_fit != null)
                _fit.Abort();
            
            base.OnAbort();
        }

        public IAnalysisEditor GetAnalysisEditor()
        {
            return new FitAndSimulationEditorControl(this);
        }

        /// <summary>
        /// Enumerates the per-element parameters in the same order and under the same names that
        /// UpdateDynamicCPs creates them; the indexer lookup assumes they exist, so it must not run
        /// against a circuit that was changed without reassigning InConnection.
        /// </summary>
        public IEnumerable<ICommandParameter> DynamicCommandParameters
        {
            get 
            {
                
                // Elements with an empty name get no dynamic parameters.
                foreach (xElement element in InConnection.GetElements())
                    if (!String.IsNullOrEmpty(element.Name))
                        foreach (FitParameter fitter in element.FitParameters)
                        {
                            if (fitter.UseAsOutputParameter)
                            {
                                String nameOutput = String.Format("Output {0}.{1}", element.Name, fitter.Name);
                                yield return CommandParameters13[nameOutput];
                            }

                            if (fitter.UseAsInputParameter)
                            {
                                String nameInput = String.Format("Input {0}.{1}", element.Name, fitter.Name);
                                yield return CommandParameters13[nameInput];
                            }
                        }
      
            }
        }

        /// <summary>
        /// Rebuilds the per-element parameters. RemoveDynamic strips all dynamic entries and
        /// returns them, so an entry whose name survives is re-added as the same object with its
        /// value refreshed from the fit parameter, while new names get new entries. Example:
        /// element "R1" with parameter "R" yields "Output R1.R" and "Input R1.R".
        /// </summary>
        private void UpdateDynamicCPs()
        {
            //Remove overtaken parameters
            CommandParameters13 previousParameters = CommandParameters13.RemoveDynamic(this);

            foreach (xElement element in InConnection.GetElements())
                if (!String.IsNullOrEmpty(element.Name))
                foreach (FitParameter fitter in element.FitParameters)
                {
                    if (fitter.UseAsOutputParameter)
                    {
                        String nameOutput = String.Format("Output {0}.{1}", element.Name, fitter.Name);
                        if (previousParameters.Contains(nameOutput))
                        {
                            // A reused parameter has its value replaced by the fit parameter's
                            // current value, discarding any value it held.
                            previousParameters[nameOutput].Value = fitter.Value;
                            CommandParameters13.Add(previousParameters[nameOutput]);
                        }
                        else
                            CommandParameters13.Add(new CommandParameter<Double>(this, nameOutput, String.Empty, fitter.Value,
                                   IParameterDirection.Out, fitter.Unit, ParameterType.Result));

                    }

                    if (fitter.UseAsInputParameter)
                    {
                        String nameInput = String.Format("Input {0}.{1}", element.Name, fitter.Name);
                        if (previousParameters.Contains(nameInput))
                        {
                            previousParameters[nameInput].Value = fitter.Value;
                            CommandParameters13.Add(previousParameters[nameInput]);
                        }
                        else
                            CommandParameters13.Add(new CommandParameter<Double>(this, nameInput, String.Empty, fitter.Value,
                                   IParameterDirection.In, fitter.Unit, ParameterType.Dynamic));

                    }
                }
        }

        /// <summary>
        /// Copies fitted values into the Output-prefixed entries; it only updates entries that
        /// already exist and never creates new ones.
        /// </summary>
        private void FillDynamicCPs()
        {
            //Aktulisieren von Werten bei fit durch werten der CPs bei simluation
        foreach (xElement element in InConnection.GetElements())
                if (!String.IsNullOrEmpty(element.Name))
                foreach (FitParameter fitter in element.FitParameters)
                    {
                        String nameOutput = String.Format("Output {0}.{1}", element.Name, fitter.Name);
                        if(CommandParameters13.Contains(nameOutput))
                            CommandParameters13[nameOutput].Value = fitter.Value;
                    }
        }

        /// <summary>
        /// Copies each Input-prefixed entry into its fit parameter's StartValue; fit parameters
        /// without a matching entry keep their StartValue unchanged.
        /// </summary>
        private void FillFitParameters()
        {
            //Fülle FitParameter
            foreach (xElement element in InConnection.GetElements())
                if (!String.IsNullOrEmpty(element.Name))
                foreach (FitParameter fitter in element.FitParameters)
                {
                    String nameInput = String.Format("Input {0}.{1}", element.Name, fitter.Name);
                    if (CommandParameters13.Contains(nameInput))
                        fitter.StartValue = CommandParameters13[nameInput].ValueAsDouble;
                }
        }

        /// <summary>
        /// Runs after deserialization: an output parameter stored under the bare "Element.Param"
        /// name is renamed, both Name and Text, to "Output Element.Param" so the lookups in the
        /// other methods find it. Input parameters are not touched.
        /// </summary>
        [OnDeserialized]
        private void FixDynamicCPs(StreamingContext context)
        {
            foreach (xElement element in InConnection.GetElements())
                if (!String.IsNullOrEmpty(element.Name))
                    foreach (FitParameter fitter in element.FitParameters)
                    {
                        if (fitter.UseAsOutputParameter)
                        {
                            String oldName = String.Format("{0}.{1}", element.Name, fitter.Name);
                            String newName = String.Format("Output {0}.{1}", element.Name, fitter.Name);
                            if (CommandParameters13.Contains(oldName))
                            {
                                ICommandParameter parameter = CommandParameters13[oldName];
                                parameter.Name = parameter.Text = newName;
                            }
                        }
                    }
        }

        #region Events

        /// <summary>
        /// Explicit accessors store handlers in the NonSerialized field instead of a
        /// compiler-generated one.
        /// </summary>
        public event ValueEventHandler<Int32> NextIteration
        {
            add
            {
                _nextIteration = (ValueEventHandler<Int32>)Delegate.Combine(_nextIteration, value);
            }
            remove
            {
                _nextIteration = (ValueEventHandler<Int32>)Delegate.Remove(_nextIteration, value);
            }
        }
        
        /// <summary>
        /// Re-raises the fitter's progress with this command as sender, passing the fitter's event
        /// arguments unchanged.
        /// </summary>
        private void LevenbergMarquardt_NextIteration(object sender, ValueEventArgs<Int32> e)
        {
            if (_nextIteration != null)
                _nextIteration(this, e);
        }

        #endregion Events

        public enum EnumFitOrSimulation
        {
            Fit,
            Simulation
        }

        public enum EnumAdmittanceOrImpedance
        {
            Admittance,
            Impedance
        }

        /// <summary>
        /// Alle Inhalte, die bei der Converierung noch von 1.3 auf 1.4 angepasst werden müssen.
        /// </summary>
        [Obsolete("Conversion 1.3->1.4")]
        public enum EnumWeightFactor
        {
            No = 0,
            Yes = 1
        }

        /// <summary>
        /// Returns a FitAndSimulationSimulator built on this command.
        /// </summary>
        public override SimulatorBase GetSimulator()
        {
            return new FitAndSimulationSimulator(this);
        }
    }
}
