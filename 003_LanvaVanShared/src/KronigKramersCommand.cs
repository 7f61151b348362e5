namespace LanvaVan.Shared
{
	using System.Collections;
	using System.Collections.Generic;
    using System.ComponentModel;
	using LanvaVan.Maths;
	using LanvaVan.Utils;
	using LanvaVan.Utils.Sequencer;
	using LanvaVan.Utils.Sequencer.Editing;
    using LanvaVan.Shared.Analysis.KronigKramersTest;

    /// <summary>
    /// Class implementing all the methods and properties needed for the KronigKramersAnalysis.
    /// </summary>
	[System.Serializable()]
	public class KronigKramersCommand : ExecCommandBase  , IRerunableExecCommand, IEditable, IResultInfoSupport
	{

		/// <summary>
		/// Defines the Parameter for this command.
		/// </summary>
		public class ParameterNames
		{
			/// <summary>
			/// This is the Input Frequency of the Kronig Kramers command
			/// </summary>
			public const string InputFrequency = "InputFrequency";
			
			/// <summary>
			/// The Input Real of the Kronig Kramers command
			/// </summary>
			public const string InputReal = "InputReal";

			/// <summary>
			/// The Input Imaginary of the Kronig Kramers command
			/// </summary>
			public const string InputImaginary = "InputImaginary";

			/// <summary>
			/// The H Real of the Kronig Kramers command
			/// </summary>
			public const string H_Real = "H_Real";

			/// <summary>
			/// The H RealError of the Kronig Kramers command
			/// </summary>
			public const string H_RealError = "H_RealError";

			/// <summary>
			/// The H Imaginary of the Kronig Kramers command
			/// </summary>
			public const string H_Imaginary = "H_Imaginary";
			/// <summary>
			/// The H ImaginaryError of the Kronig Kramers command
			/// </summary>
			public const string H_ImaginaryError = "H_ImaginaryError";
			/// <summary>
			/// The Complex Results of the Kronig Kramers command
			/// </summary>
			public const string ComplexResults = "Results";
			/// <summary>
			/// The H Modulus of the Kronig Kramers command
			/// </summary>
			public const string H_Modulus = "H_Modulus";
			/// <summary>
			/// The H Phase of the Kronig Kramers command
			/// </summary>
			public const string H_Phase = "H_Phase";
			/// <summary>
			/// The Frequency of the Kronig Kramers command
			/// </summary>
			public const string Frequency = "Frequency";
			/// <summary>
			/// The angular frequency of the Kronig Kramers command
			/// </summary>
			public static string AngularFrequency = Utils.Symbols.OmegaSmall;
			/// <summary>
			/// The constant that represents the ChiSquareComplex
			/// </summary>
			public static string ChiSquareComplex = Utils.Symbols.Chi + Utils.Symbols.Power2 + " (Z)";
			/// <summary>
			/// The constant that represents the ChiSquareReal
			/// </summary>
			public static string ChiSquareReal = Utils.Symbols.Chi + Utils.Symbols.Power2 + " (Z')";
			/// <summary>
			/// The constant that represents the ChiSquareImaginary
			/// </summary>
			public static string ChiSquareImaginary = Utils.Symbols.Chi + Utils.Symbols.Power2 + " (-Z'')";

			/// <summary>
			/// The constant that represents the NrOfSignificants
			/// </summary>
			public const string NrOfSignificants = "NrOfSignificants";			
		}
        
		/// <summary>
		/// Defaults to true, so NumberOfCircuits is ignored until this is turned off.
		/// </summary>
		private bool _useDefaultNumberOfCircuits = true;
		private int _numberOfCircuits;
		private int _fext;
		private EnumTestType _testType;
		private EnumTestOn _testOn;

		#region Properties
		/// <summary>
		/// This is the Input Frequency of the Kronig Kramers command
		/// </summary>
		public IList InputFrequency
		{
			get { return this.CommandParameters13[ParameterNames.InputFrequency].Value as IList; }
			set { this.CommandParameters13[ParameterNames.InputFrequency].Value = value; }
		}

		/// <summary>
		/// The Input Real of the Kronig Kramers command
		/// </summary>
		public IList InputReal
		{
			get { return this.CommandParameters13[ParameterNames.InputReal].Value as IList; }
			set { this.CommandParameters13[ParameterNames.InputReal].Value = value; }
		}

		/// <summary>
		/// The Input Imaginary of the Kronig Kramers command
		/// </summary>
		public IList InputImaginary
		{
			get { return this.CommandParameters13[ParameterNames.InputImaginary].Value as IList; }
			set { this.CommandParameters13[ParameterNames.InputImaginary].Value = value; }
		}


		/// <summary>
		/// The real part fit of the analysis
		/// </summary>
		public List<double> RealPartResponse
		{
			get { return this.CommandParameters13[ParameterNames.H_Real].Value as List<double>; }
			set { this.CommandParameters13[ParameterNames.H_Real].Value = value; }
		}

		/// <summary>
		/// The relative error of the real part fit, in percent
		/// </summary>
		public List<double> RealPartResponseError
		{
			get { return this.CommandParameters13[ParameterNames.H_RealError].Value as List<double>; }
			set { this.CommandParameters13[ParameterNames.H_RealError].Value = value; }
		}

		/// <summary>
		/// The negative imaginary part fit of the analysis
		/// </summary>
		public List<double> NegativeImaginaryPartResponse
		{
			get { return this.CommandParameters13[ParameterNames.H_Imaginary].Value as List<double>; }
			set { this.CommandParameters13[ParameterNames.H_Imaginary].Value = value; }
		}

		/// <summary>
		/// The relative error of the negative imaginary part fit, in percent
		/// </summary>
		public List<double> ImaginaryPartResponseError
		{
			get { return this.CommandParameters13[ParameterNames.H_ImaginaryError].Value as List<double>; }
			set { this.CommandParameters13[ParameterNames.H_ImaginaryError].Value = value; }
		}

		/// <summary>
		/// Gets or sets the Modulus.
		/// </summary>
		/// <value>The Modulus.</value>
		public List<double> Modulus
		{
			get { return this.CommandParameters13[ParameterNames.H_Modulus].Value as List<double>; }
			set { this.CommandParameters13[ParameterNames.H_Modulus].Value = value;}
		}

		/// <summary>
		/// Gets or sets the Phase.
		/// </summary>
		/// <value>The Phase.</value>
		public List<double> Phase
		{
			get { return this.CommandParameters13[ParameterNames.H_Phase].Value as List<double>; }
			set { this.CommandParameters13[ParameterNames.H_Phase].Value = value;}
		}

		/// <summary>
		/// Gets or sets the Frequency.
		/// </summary>
		/// <value>The Frequency.</value>
		public List<double> Frequency
		{
			get { return this.CommandParameters13[ParameterNames.Frequency].Value as List<double>; }
			set { this.CommandParameters13[ParameterNames.Frequency].Value = value;}
		}
		/// <summary>
		/// Gets or sets the angular frequency.
		/// </summary>
		/// <value>The angular frequency.</value>
		public List<double> AngularFrequency
		{
			get { return this.CommandParameters13[ParameterNames.AngularFrequency].Value as List<double>; }
			set { this.CommandParameters13[ParameterNames.AngularFrequency].Value = value;}
		}

		/// <summary>
		/// The NrOfSignificant of the Kronig Kramers command
		/// </summary>

		[Category("Configuration")]
		public int NrOfSignificants
		{
			get { return this.CommandParameters13[ParameterNames.NrOfSignificants].ValueAsInt; }
			set { this.CommandParameters13[ParameterNames.NrOfSignificants].Value = value; }
		}

		[TypeConverter(typeof(BooleanTypeConverter))]
		public bool UseDefaultNumberOfCircuits
		{
			get { return _useDefaultNumberOfCircuits; }
			set { _useDefaultNumberOfCircuits = value; }
		}

		public int NumberOfCircuits
		{
			get { return _numberOfCircuits; }
			set { _numberOfCircuits = value; }
		}

		public int Fext
		{
			get { return _fext; }
			set { _fext = value; }
		}

		public EnumTestType TestType
		{
			get { return _testType; }
			set { _testType = value; }
		}

		public EnumTestOn TestOn
		{
			get { return _testOn; }
			set { _testOn = value; }
		}

		public double ChiSquareComplex
		{
			get { return (double) this.CommandParameters13[ParameterNames.ChiSquareComplex].Value; }
			set { this.CommandParameters13[ParameterNames.ChiSquareComplex].Value = value; }

		}

		public double ChiSquareReal
		{
			get { return (double) this.CommandParameters13[ParameterNames.ChiSquareReal].Value; }
			set { this.CommandParameters13[ParameterNames.ChiSquareReal].Value = value; }
		}

		public double ChiSquareImaginary
		{
			get { return (double) this.CommandParameters13[ParameterNames.ChiSquareImaginary].Value; }
			set { this.CommandParameters13[ParameterNames.ChiSquareImaginary].Value = value; }

		}

		/// <summary>
		/// Gets or sets the Result
		/// </summary>
		/// <value>The Result of the KK command</value>
		public List<LanvaVan.Maths.Complex> ComplexResults
		{
			get { return this.CommandParameters13[ParameterNames.ComplexResults].Value as List<LanvaVan.Maths.Complex>; }
			set { this.CommandParameters13[ParameterNames.ComplexResults].Value = value; }
		}

		#endregion

		/// <summary>
		/// Initializes a new instance of the KronigKramersCommand class.
		/// </summary>
		public KronigKramersCommand()
		{
			this.Name = "KronigKramersCommand";
			this.Text = "Kronig-Kramers";
			
			this.Fext = 1;
			this.ViewDataID = this.Name;

			// Command parameters
			this.CommandParameters13.Add(new CommandParameter(ParameterNames.InputFrequency, "InputFrequency", new ParameterObject(new List<double>()), IParameterDirection.In, ParameterType.Optional));
			this.CommandParameters13.Add(new CommandParameter(ParameterNames.InputReal,"InputReal", new ParameterObject(new List<double>()), IParameterDirection.In, ParameterType.Optional));
			this.CommandParameters13.Add(new CommandParameter(ParameterNames.InputImaginary, "InputImaginary", new ParameterObject(new List<double>()), IParameterDirection.In, ParameterType.Optional));
			this.CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.H_Real, new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.Optional));
			this.CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.H_RealError, new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.Optional));
			this.CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.H_Imaginary, new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.Optional));
			this.CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.H_ImaginaryError, new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.Optional));
			this.CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.H_Modulus, new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.Optional));
			this.CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.H_Phase, new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.Optional));
			this.CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.Frequency, new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.Optional));
			this.CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.AngularFrequency, new ParameterObject(new List<double>()), IParameterDirection.Out, ParameterType.Optional));
			this.CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.ComplexResults, new ParameterObject(new List<Complex>()), IParameterDirection.Out, ParameterType.Mandatory));
			// Five significant digits unless configured otherwise. This value rounds the three
			// chi-square results.
			this.CommandParameters13.Add(new CommandParameter(ParameterNames.NrOfSignificants, "NrOfSignificants", new ParameterObject(5), IParameterDirection.In, ParameterType.Mandatory));
			// NaN marks chi-square values that have not been computed yet.
			this.CommandParameters13.Add(new CommandParameter(ParameterNames.ChiSquareComplex, "ChiSquareComplex", new ParameterObject(double.NaN), IParameterDirection.Out, ParameterType.Result));
			this.CommandParameters13.Add(new CommandParameter(ParameterNames.ChiSquareReal, "ChiSquareReal", new ParameterObject(double.NaN), IParameterDirection.Out, ParameterType.Result));
			this.CommandParameters13.Add(new CommandParameter(ParameterNames.ChiSquareImaginary, "ChiSquareImaginary", new ParameterObject(double.NaN), IParameterDirection.Out, ParameterType.Result));

			this.CommandParameters13[ParameterNames.InputFrequency].Unit = "Hz";
			this.CommandParameters13[ParameterNames.InputReal].Unit = Symbols.Ohm;
			this.CommandParameters13[ParameterNames.InputImaginary].Unit = Symbols.Ohm;
			this.CommandParameters13[ParameterNames.H_Real].Unit = Symbols.Ohm;
			this.CommandParameters13[ParameterNames.H_Imaginary].Unit = Symbols.Ohm;
			this.CommandParameters13[ParameterNames.H_Modulus].Unit = Symbols.Ohm;
			this.CommandParameters13[ParameterNames.H_Phase].Unit = Symbols.Degrees;
			this.CommandParameters13[ParameterNames.Frequency].Unit = "Hz";
			this.CommandParameters13[ParameterNames.AngularFrequency].Unit = "rad/s";

			CommandParameters13.SetParent(this);
		}

		/// <summary>
		/// Extended the base functions to calculate the HKK-Fit.
		/// </summary>
		/// <param name="args">Arguments.</param>
		protected override void OnStart(object[] args)
		{
			base.OnStart(args);
			// Only this run's errors are reported, not those of a run before.
			ResultInfo.Clear();

			List<double> inputDataReal = new List<double>();
			List<double> inputDataImaginary = new List<double>();
			List<double> inputDataFrequency = new List<double>();

			// Outputs are cleared and refilled, not replaced, so the same list instances stay in
			// the parameters across reruns.
			ComplexResults.Clear();
			RealPartResponse.Clear();
			RealPartResponseError.Clear();
			NegativeImaginaryPartResponse.Clear();
			ImaginaryPartResponseError.Clear();
			Modulus.Clear();
			Phase.Clear();
			Frequency.Clear();
			AngularFrequency.Clear();

			// Inputs are copied so that the in-place reversals act on local lists, not on the
			// linked data. A null input list throws, and every element must unbox as a double.
			foreach (double t in InputReal)
			{
				inputDataReal.Add(t);
			}

			foreach (double t in InputImaginary)
			{
				inputDataImaginary.Add(t);
			}

			foreach (double t in InputFrequency)
			{
				inputDataFrequency.Add(t);
			}

			// The chi-square parameters start as NaN and are summed with +=, so they must be reset
			// to zero first.
			ChiSquareReal = 0;
			ChiSquareImaginary = 0;
			ChiSquareComplex = 0;

			// The calculation gets the points in reverse input order. The fits, modulus, phase and
			// weights are reversed back below so that index i again matches input point i.
			inputDataFrequency.Reverse();
			inputDataReal.Reverse();
			inputDataImaginary.Reverse();

			// Number of circuits are the number of Input (default)
			int numberOfCircuits = UseDefaultNumberOfCircuits ? inputDataFrequency.Count : this.NumberOfCircuits;

			// Fext is 1 unless changed after construction.
			KronigKramersCalculation calcKk = new KronigKramersCalculationImpedance(inputDataReal, inputDataImaginary, inputDataFrequency, numberOfCircuits, Fext);

			try
			{
				// A TestType outside these cases runs no calculation. The field's default is
				// Complex, the enum's first member.
				switch (this.TestType)
				{
					case EnumTestType.Complex:
						calcKk.CalculateComplex();
						break;
					case EnumTestType.Real:
						calcKk.CalculateReal();
						break;
					case EnumTestType.Imaginary:
                        calcKk.CalculateImaginary();
                        break;
				}
            }
            catch(System.ArgumentException exception)
			{
                //
                // Adding the exception as a result info.
                //
                ResultInfo info = new ResultInfo(LanvaVan.Utils.Sequencer.ResultInfo.ResultLevel.Error, 
                                                 exception.Message, 
                                                 this);

                this.ResultInfo.Add(info);
            }

			foreach (double t in calcKk.RealPartFit)
			{
				RealPartResponse.Add(t);
			}

			foreach (double t in calcKk.ImaginaryPartFit)
			{
				// Stored negated, as -Z''.
				NegativeImaginaryPartResponse.Add(-t);
			}


			// The shorter fit list bounds the loop. The complex value keeps the fit's unnegated
			// imaginary part.
			for (int i = 0; i < System.Math.Min(calcKk.RealPartFit.Count, calcKk.ImaginaryPartFit.Count); i++)
			{
				Complex complex = new Complex(calcKk.RealPartFit[i], calcKk.ImaginaryPartFit[i]);
				ComplexResults.Add(complex);
				Modulus.Add(complex.Modulus);
				// Negated so that a point whose imaginary part is negative gets a positive phase.
				Phase.Add(-complex.Phase);
			}

			// Filled from the unreversed InputFrequency, which is why Frequency and
			// AngularFrequency are left out of the reversals below.
			foreach (double t in InputFrequency)
			{
				Frequency.Add(t);
				AngularFrequency.Add(Trigonometry.ToAngularFrequency(t));
			}

			inputDataFrequency.Reverse();
			inputDataReal.Reverse();
			inputDataImaginary.Reverse();
			RealPartResponse.Reverse();
			NegativeImaginaryPartResponse.Reverse();
			// Reversed in place on the calculation's own list so that Weight[i] pairs with input
			// point i in the chi-square loops.
			calcKk.Weight.Reverse();
			ComplexResults.Reverse();
			Modulus.Reverse();
			Phase.Reverse();

			// The shorter list bounds the loop, so unequal lengths never index past either list.
			for (int i = 0; i < System.Math.Min(RealPartResponse.Count, InputReal.Count); i++)
			{
				// Relative error in percent: a fit of 102 against an input of 100 gives 2. An
				// input of zero yields infinity or NaN, not an exception.
				RealPartResponseError.Add((RealPartResponse[i] - inputDataReal[i]) / inputDataReal[i] * 100);
				// Weighted squared residual: a weight of 0.5 and a residual of 2 add 2.
				ChiSquareReal += calcKk.Weight[i] * System.Math.Pow(RealPartResponse[i] - inputDataReal[i], 2);
			}

			for (int i = 0; i < System.Math.Min(NegativeImaginaryPartResponse.Count, InputImaginary.Count); i++)
			{
				// The negated fit is compared directly with the InputImaginary values, with no
				// further sign change.
				ImaginaryPartResponseError.Add((NegativeImaginaryPartResponse[i] - inputDataImaginary[i]) / inputDataImaginary[i] * 100);
				ChiSquareImaginary += calcKk.Weight[i] * System.Math.Pow(NegativeImaginaryPartResponse[i] - inputDataImaginary[i], 2);
			}

			// Divides by the number of fitted points, not by the number of terms summed. With no
			// fitted points this is 0/0 and the result is NaN.
			ChiSquareReal /= RealPartResponse.Count;
			ChiSquareImaginary /= NegativeImaginaryPartResponse.Count;
			// Summed before rounding so rounding is applied once, not carried in from the rounded
			// parts.
			ChiSquareComplex = ChiSquareReal + ChiSquareImaginary;

			ChiSquareReal = Round.RoundSignificant(ChiSquareReal, this.NrOfSignificants);
			ChiSquareImaginary = Round.RoundSignificant(ChiSquareImaginary, this.NrOfSignificants);
			ChiSquareComplex = Round.RoundSignificant(ChiSquareComplex, this.NrOfSignificants);
		}


		public enum EnumTestOn
		{
			Impedance
		};

		public enum EnumTestType
		{
			Complex,
			Real,
			Imaginary
		}

		#region == IExecCommand ==
		/// <summary>
		/// Gets the type of the command.
		/// </summary>
		/// <value>The type of the command.</value>
		public override EnumCommandType Type
		{
			get { return EnumCommandType.Math; }
		}
		#endregion

        private List<ResultInfo> _resultInfo;

        /// <summary>
        /// Created on first access. Holds the errors caught in the last OnStart.
        /// </summary>
        public List<ResultInfo> ResultInfo
        {
            get
            {
                if (_resultInfo == null)
                {
                    _resultInfo = new List<ResultInfo>();
                }

                return _resultInfo;
            }

            private set
            {
                _resultInfo = value;
            }
        }

        /// <summary>
        /// Each call returns a new editor bound to this command.
        /// </summary>
        public LanvaVan.Utils.Sequencer.Editing.IAnalysisEditor GetAnalysisEditor()
        {
            return new KronigKramersEditorControl(this);
        }
    }
}
