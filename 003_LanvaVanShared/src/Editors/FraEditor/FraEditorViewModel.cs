/*
 * Edits a frequency-response measurement procedure held in an IExecCommand. The constructor
 * requires exactly one FIAScan with one FIAMeasurement inside it, plus one SignalBuilderCommand,
 * and copies their settings and a copy of the scan's frequency table into bindable properties. The
 * eight scan settings each resolve in layers: first a pending edit in a nullable field, then a
 * value stored in the table's ExtendedProperties, then, depending on the setting, the table's
 * rows, a count derived from them or a fixed default. GenerateSummary stores the resolved values,
 * rebuilds the rows when edits are pending and clears those edits. Apply calls it, then writes the
 * table, channel labels, sampler flags, admittance calculators, current-ranging options and plot
 * commands back into the commands. Apart from giving the measurement an empty option list when it
 * has none, the model changes only in Apply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Options;
using LanvaVan.Maths.Functions;
using LanvaVan.Maths.Generators;
using LanvaVan.Shared.FilterAndSelect;
using LanvaVan.Shared.ProcedureEditor;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using WaveType = LanvaVan.Renteria.Fra2.WaveType;

namespace LanvaVan.Shared.Editors.FraEditor
{
	/// <summary>
	/// Bindable state for the FRA editor. Only properties whose setters call OnPropertyChanged
	/// notify the view. The plain auto-properties and the layered scan properties change silently,
	/// which is why Undo raises the notifications itself.
	/// </summary>
	class FraEditorViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// The whole procedure command. The Nyquist and Bode plot commands live directly in its
		/// Commands.
		/// </summary>
		readonly IExecCommand _model;
		/// <summary>
		/// _scan is the single FIAScan child of the model and _measurement is its single
		/// FIAMeasurement. Time-domain plots and admittance calculators are added to _measurement's
		/// Commands.
		/// </summary>
		readonly FIAScan _scan;
		readonly FIAMeasurement _measurement;
		/// <summary>
		/// Its filter selectors carry the display names of the H_ parameters and of the admittance
		/// outputs.
		/// </summary>
		readonly SignalBuilderCommand _signalBuilder;

		/// <summary>
		/// Reads every editable setting from the model. The highest current range is assigned
		/// before the lowest, and each setter rejects a value that would put highest below the
		/// other's current value, so this order matters. Table is assigned last because the scan
		/// getters used by CalculateEstimatedDuration read _summary, which is null until then.
		/// </summary>
		public FraEditorViewModel(IExecCommand model)
		{
			// IsValidModel runs the same lookups as the Single calls below, so passing it
			// guarantees that each of them finds exactly one match.
			if(!IsValidModel(model)) {
				throw new ArgumentException("Command is not a valid FRA measurement.");
			}

			_model = model;
			_scan = ((ICommand)model).Commands.OfType<FIAScan>().Single();
			_measurement = _scan.Commands.OfType<FIAMeasurement>().Single();
			_signalBuilder = ((ICommand)model).Commands.OfType<SignalBuilderCommand>().Single();

			AmplitudeUnit = InputSelectionProperties.DsgAmplitudeUnit;
			DsgUsesFactor = InputSelectionProperties.DsgAmplitudeCalculators.ContainsKey("Factor");
			// A missing Factor calculator maps to factor 1 with DsgUsesFactor false. An entry
			// under that key that is not a FunctionFactor makes the cast throw. X and Y below
			// follow the same rule.
			DsgFactor = DsgUsesFactor ? ((FunctionFactor)InputSelectionProperties.DsgAmplitudeCalculators["Factor"]).Factor : 1;

			XName = InputSelectionProperties.ChannelXText;
			XUnit = InputSelectionProperties.ChannelXUnit;
			XUsesFactor = InputSelectionProperties.ChannelXCalculators.ContainsKey("Factor");
			XFactor = XUsesFactor ? ((FunctionFactor)InputSelectionProperties.ChannelXCalculators["Factor"]).Factor : 1;

			YName = InputSelectionProperties.ChannelYText;
			YUnit = InputSelectionProperties.ChannelYUnit;
			YUsesFactor = InputSelectionProperties.ChannelYCalculators.ContainsKey("Factor");
			YFactor = YUsesFactor ? ((FunctionFactor)InputSelectionProperties.ChannelYCalculators["Factor"]).Factor : 1;

			// Direction and sign are not stored as flags. TransferXY is the presence of a Z
			// calculator, and TransferFunctionNegative below is the presence of an IMAGINARY
			// calculator. Apply adds or removes those entries to write them back.
			TransferXY = InputSelectionProperties.TransferCalculators.ContainsKey("Z");
			TransferName = InputSelectionProperties.TransferText;
			TransferUnit = InputSelectionProperties.TransferUnit;
			TransferPhaseName = InputSelectionProperties.PhaseText;
			TransferRealName = InputSelectionProperties.RealText;
			TransferImaginaryName = InputSelectionProperties.ImaginaryText;

			AmplitudeRms = _scan.AmplitudeRms;

			// The editor has one switch for both channels, so a flag shows as on only when X and Y
			// both have it. Apply then sets X and Y to the same value.
			SampleTimeDomain = _measurement.FIASampler.SampleTimeDomainX && _measurement.FIASampler.SampleTimeDomainY;
			SampleFrequencyDomain = _measurement.FIASampler.SampleFrequencyDomainX && _measurement.FIASampler.SampleFrequencyDomainY;
			SampleDC = _measurement.FIASampler.SampleDC;
			// On when any MathParser's name starts with Admittance, which matches the
			// AdmittanceReal and AdmittanceImaginary parsers that AddAdmittance creates.
			Admittance = _measurement.Commands.OfType<MathParser>().Any(mp => mp.Name.StartsWith("Admittance"));
			TransferFunctionNegative = InputSelectionProperties.TransferCalculators.ContainsKey("IMAGINARY");

			LowestBandwidth = _measurement.LowestBandwidth;
			ReadyStateCycles = _measurement.SteadyStateMinimumCycles;
			ReadyStateTime = _measurement.SteadyStateMaximumTime;
			ReadyStateFraction = _measurement.SteadyStateFraction;

			// Guarantees a non-null option list for the Find calls below and for Apply.
			if(_measurement.Options == null) {
				_measurement.Options = new HOptionList();
			}

			AutomaticCurrentRanging = _measurement.Options.Find<HOptionAutomaticCurrentRanging>().Count > 0;

			var interfaceFRA = TheRenteria.DefaultInstance.GetMainElectrochemicalInterface();
			AvailableCurrentRanges = interfaceFRA.CurrentRanges;

			// When no automatic-ranging option is present, a fresh HOptionAutomaticCurrentRanging
			// supplies its default range limits.
			HighestCurrentRange = (_measurement.Options.Find<HOptionAutomaticCurrentRanging>().FirstOrDefault() ??
								   new HOptionAutomaticCurrentRanging()).HighestCurrentRange;
			LowestCurrentRange = (_measurement.Options.Find<HOptionAutomaticCurrentRanging>().FirstOrDefault() ??
								  new HOptionAutomaticCurrentRanging()).LowestCurrentRange;

			// A copy, so table edits stay in the editor. The Table setter adds the Index column
			// and hooks the change events.
			Table = ((ExecCommandMultiParamForeach)_scan).Table.Copy();
			// Gives EstimatedDuration its first value. No member here calls it again, so a later
			// refresh has to come from outside.
			CalculateEstimatedDuration();
		}

		/// <summary>
		/// Returns false rather than throwing. Single throws when a FIAMeasurement or
		/// SignalBuilderCommand is missing or repeated, the cast throws when the model is not an
		/// ICommand, and the catch turns either into false.
		/// </summary>
		public static bool IsValidModel(IExecCommand model)
		{
			try {
				if(((ICommand)model).Commands.OfType<FIAScan>().Count() != 1) {
					return false;
				}
				((ICommand)model).Commands.OfType<FIAScan>().Single().Commands.OfType<FIAMeasurement>().Single();
				((ICommand)model).Commands.OfType<SignalBuilderCommand>().Single();
				return true;
			}
			catch {
				return false;
			}
		}


		#region Input selection

		/// <summary>
		/// Looked up on every access from the sampler's current InputSelection. Reads and the
		/// writes in Apply therefore go to the entry for whichever selection is active at that
		/// moment.
		/// </summary>
		FIASampler.FIAInputSelectionProperty InputSelectionProperties
		{
			get
			{
				return _measurement.FIASampler.FIAInputSelectionProperties[_measurement.FIASampler.InputSelection];
			}
		}

		/// <summary>
		/// True only when the measurement's extended input selection is External.
		/// </summary>
		public bool ExternalAvailable
		{
			get
			{
				return _measurement.InputSelectionEx == InputSelection.External;
			}
		}

		#endregion Input selection


		#region Input channels

		string _amplitudeUnit;
		/// <summary>
		/// Notifies the view. GetAmplitudeToolTip appends this unit to its text.
		/// </summary>
		public string AmplitudeUnit
		{
			get
			{
				return _amplitudeUnit;
			}
			set
			{
				_amplitudeUnit = value;
				OnPropertyChanged("AmplitudeUnit");
			}
		}

		public bool DsgUsesFactor { get; set; }
		public double DsgFactor { get; set; }
		public string XName { get; set; }
		public string XUnit { get; set; }
		public bool XUsesFactor { get; set; }
		public double XFactor { get; set; }
		public string YName { get; set; }
		public string YUnit { get; set; }
		public bool YUsesFactor { get; set; }
		public double YFactor { get; set; }

		public bool TransferXY { get; set; }
		/// <summary>
		/// Inverse view of TransferXY for a second radio button; writing false here sets TransferXY
		/// to true.
		/// </summary>
		public bool TransferYX
		{
			get
			{
				return !TransferXY;
			}
			set
			{
				TransferXY = !value;
			}
		}

		public string TransferName { get; set; }
		public string TransferUnit { get; set; }
		public string TransferPhaseName { get; set; }
		public string TransferRealName { get; set; }
		public string TransferImaginaryName { get; set; }

		#endregion Input channels


		#region Scan settings

		double? _firstFrequency = null;
		/// <summary>
		/// A pending edit wins, then the value GenerateSummary stored, then the first row's
		/// frequency, then 100000 for an empty table. The row fallback only matters when no value
		/// has been stored yet.
		/// </summary>
		public double FirstFrequency
		{
			get
			{
				if(_firstFrequency.HasValue) {
					return _firstFrequency.Value;
				}
				if(_summary.ExtendedProperties.ContainsKey("FirstFrequency")) {
					return Convert.ToDouble(_summary.ExtendedProperties["FirstFrequency"]);
				}
				if(_summary.Rows.Count > 0) {
					return (double)_summary.Rows[0]["Frequency"];
				}
				return 100000;
			}
			set
			{
				_firstFrequency = value;
			}
		}

		double? _lastFrequency = null;
		/// <summary>
		/// Same layering as FirstFrequency, but it reads the last row instead and falls back to
		/// 0.1.
		/// </summary>
		public double LastFrequency
		{
			get
			{
				if(_lastFrequency.HasValue) {
					return _lastFrequency.Value;
				}
				if(_summary.ExtendedProperties.ContainsKey("LastFrequency")) {
					return Convert.ToDouble(_summary.ExtendedProperties["LastFrequency"]);
				}
				if(_summary.Rows.Count > 0) {
					return (double)_summary.Rows[_summary.Rows.Count - 1]["Frequency"];
				}
				return 0.1;
			}
			set
			{
				_lastFrequency = value;
			}
		}

		int? _numberOfFrequencies = null;
		/// <summary>
		/// With no pending edit and no stored value, the count is derived from the table by
		/// CalculateNumberOfFrequencies, whose result depends on RangeType.
		/// </summary>
		public int NumberOfFrequencies
		{
			get
			{
				if(_numberOfFrequencies.HasValue) {
					return _numberOfFrequencies.Value;
				}
				if(_summary.ExtendedProperties.ContainsKey("NumberOfFrequencies")) {
					return Convert.ToInt32(_summary.ExtendedProperties["NumberOfFrequencies"]);
				}
				return CalculateNumberOfFrequencies();
			}
			set
			{
				_numberOfFrequencies = value;
			}
		}

		RangeGenerator.RangeType? _rangeType = null;
		/// <summary>
		/// The stored value may be a name string or a boxed enum, and both are accepted. With
		/// neither an edit nor a stored value, Log is assumed.
		/// </summary>
		public RangeGenerator.RangeType RangeType
		{
			get
			{
				if(_rangeType.HasValue) {
					return _rangeType.Value;
				}
				if(_summary.ExtendedProperties.ContainsKey("RangeType")) {
					var value = _summary.ExtendedProperties["RangeType"];
					if(value is string) {
						return (RangeGenerator.RangeType)Enum.Parse(typeof(RangeGenerator.RangeType), (string)value);
					}
					return (RangeGenerator.RangeType)value;
				}
				return RangeGenerator.RangeType.Log;
			}
			// Worked: 31 rows spanning 100000 to 0.1 Hz under Decade derive 5. Without pinning
			// that 5 first, switching to Linear would make the count jump to the row count, 31.
			// The write goes into the editor's table copy, not into the model.
			set
			{
				_summary.ExtendedProperties["NumberOfFrequencies"] = NumberOfFrequencies; // So that currently used NumberOfFrequencies remain used.
				_rangeType = value;
			}
		}

		/// <summary>
		/// LinearStep and the three properties below form a radio group over RangeType. Each reads
		/// true for one range type, and only a true write changes it, so writing false leaves
		/// RangeType unchanged.
		/// </summary>
		public bool LinearStep
		{
			get
			{
				return RangeType == RangeGenerator.RangeType.Linear;
			}
			set
			{
				if(value) {
					RangeType = RangeGenerator.RangeType.Linear;
				}
			}
		}

		public bool LogarithmicStep
		{
			get
			{
				return RangeType == RangeGenerator.RangeType.Log;
			}
			set
			{
				if(value) {
					RangeType = RangeGenerator.RangeType.Log;
				}
			}
		}

		public bool SquareRootStep
		{
			get
			{
				return RangeType == RangeGenerator.RangeType.Sqrt;
			}
			set
			{
				if(value) {
					RangeType = RangeGenerator.RangeType.Sqrt;
				}
			}
		}

		public bool DecadeStep
		{
			get
			{
				return RangeType == RangeGenerator.RangeType.Decade;
			}
			set
			{
				if(value) {
					RangeType = RangeGenerator.RangeType.Decade;
				}
			}
		}
		
		double? _amplitude = null;
		/// <summary>
		/// Falls back to the first row's amplitude, then to 0.01. Whether the value is a peak or an
		/// RMS value follows AmplitudeRms, as GetAmplitudeToolTip shows.
		/// </summary>
		public double Amplitude
		{
			get
			{
				if(_amplitude.HasValue) {
					return _amplitude.Value;
				}
				if(_summary.ExtendedProperties.ContainsKey("Amplitude")) {
					return Convert.ToDouble(_summary.ExtendedProperties["Amplitude"]);
				}
				if(_summary.Rows.Count > 0) {
					return (double)_summary.Rows[0]["Amplitude"];
				}
				return 0.01;
			}
			set
			{
				_amplitude = value;
			}
		}

		bool _amplitudeRms = false;
		public bool AmplitudeRms
		{
			get
			{
				return _amplitudeRms;
			}
			set
			{
				_amplitudeRms = value;
				OnPropertyChanged("AmplitudeRms");
			}
		}

		WaveType? _waveType = null;
		/// <summary>
		/// Same layering as the other scan settings. The row column is spelled Wavetype while the
		/// stored key is WaveType, and Sine is the final default. Stored values may be a name
		/// string or a boxed enum.
		/// </summary>
		public WaveType WaveType
		{
			get
			{
				if(_waveType.HasValue) {
					return _waveType.Value;
				}
				if(_summary.ExtendedProperties.ContainsKey("WaveType")) {
					var value = _summary.ExtendedProperties["WaveType"];
					if(value is string) {
						return (WaveType)Enum.Parse(typeof(WaveType), (string)value);
					}
					return (WaveType)value;
				}
				if(_summary.Rows.Count > 0) {
					return (WaveType)_summary.Rows[0]["Wavetype"];
				}
				return WaveType.Sine;
			}
			set
			{
				_waveType = value;
			}
		}

		/// <summary>
		/// Wave1, Wave5 and Wave15 form a radio group over WaveType for Sine, Square and Triangle.
		/// They use the same true-only setters as the step properties.
		/// </summary>
		public bool Wave1
		{
			get
			{
				return WaveType == WaveType.Sine;
			}
			set
			{
				if(value) {
					WaveType = WaveType.Sine;
				}
			}
		}

		public bool Wave5
		{
			get
			{
				return WaveType == WaveType.Square;
			}
			set
			{
				if(value) {
					WaveType = WaveType.Square;
				}
			}
		}

		public bool Wave15
		{
			get
			{
				return WaveType == WaveType.Triangle;
			}
			set
			{
				if(value) {
					WaveType = WaveType.Triangle;
				}
			}
		}

		double? _maxIntegrationTime = null;
		/// <summary>
		/// Falls back to the first row's IntegrationTime, then to 1/8.
		/// </summary>
		public double MaxIntegrationTime
		{
			get
			{
				if(_maxIntegrationTime.HasValue) {
					return _maxIntegrationTime.Value;
				}
				if(_summary.ExtendedProperties.ContainsKey("MaxIntegrationTime")) {
					return Convert.ToDouble(_summary.ExtendedProperties["MaxIntegrationTime"]);
				}
				if(_summary.Rows.Count > 0) {
					return (double)_summary.Rows[0]["IntegrationTime"];
				}
				return 1d / 8;
			}
			set
			{
				_maxIntegrationTime = value;
			}
		}

		int? _minIntegrationCycles = null;
		/// <summary>
		/// Falls back to the first row's IntegrationCycles, then to 1.
		/// </summary>
		public int MinIntegrationCycles
		{
			get
			{
				if(_minIntegrationCycles.HasValue) {
					return _minIntegrationCycles.Value;
				}
				if(_summary.ExtendedProperties.ContainsKey("MinIntegrationCycles")) {
					return Convert.ToInt32(_summary.ExtendedProperties["MinIntegrationCycles"]);
				}
				if(_summary.Rows.Count > 0) {
					return (int)_summary.Rows[0]["IntegrationCycles"];
				}
				return 1;
			}
			set
			{
				_minIntegrationCycles = value;
			}
		}

		bool _sampleTimeDomain = false;
		/// <summary>
		/// The AC, resolution and Lissajous plot indices read 0 while this is off, so the setter
		/// refreshes them too. Apply removes those plots when their index is 0.
		/// </summary>
		public bool SampleTimeDomain
		{
			get
			{
				return _sampleTimeDomain;
			}
			set
			{
				_sampleTimeDomain = value;

				OnPropertyChanged("SampleTimeDomain");
				OnPropertyChanged("ACIndex");
				OnPropertyChanged("ResolutionIndex");
				OnPropertyChanged("LissajousIndex");
			}
		}

		public bool SampleFrequencyDomain { get; set; }
		public bool SampleDC { get; set; }

		bool _admittance = false;
		/// <summary>
		/// NyquistAdmittanceIndex reads 0 while this is off, hence its extra notification.
		/// </summary>
		public bool Admittance
		{
			get
			{
				return _admittance;
			}
			set
			{
				_admittance = value;

				OnPropertyChanged("Admittance");
				OnPropertyChanged("NyquistAdmittanceIndex");
			}
		}

		public bool TransferFunctionNegative { get; set; }
		/// <summary>
		/// Inverse of TransferFunctionNegative for a second radio button.
		/// </summary>
		public bool TransferFunctionPositive
		{
			get
			{
				return !TransferFunctionNegative;
			}
			set
			{
				TransferFunctionNegative = !value;
			}
		}

		/// <summary>
		/// Private; the view sets it only through the three radio properties below, which use
		/// true-only setters.
		/// </summary>
		Bandwidth LowestBandwidth { get; set; }
		public bool LowestBandwidthHighStability
		{
			get
			{
				return LowestBandwidth == Bandwidth.High_Stability;
			}
			set
			{
				if(value) {
					LowestBandwidth = Bandwidth.High_Stability;
				}
			}
		}

		public bool LowestBandwidthHighSpeed
		{
			get
			{
				return LowestBandwidth == Bandwidth.High_Speed;
			}
			set
			{
				if(value) {
					LowestBandwidth = Bandwidth.High_Speed;
				}
			}
		}

		public bool LowestBandwidthUltraHighSpeed
		{
			get
			{
				return LowestBandwidth == Bandwidth.UltraHigh_Speed;
			}
			set
			{
				if(value) {
					LowestBandwidth = Bandwidth.UltraHigh_Speed;
				}
			}
		}


		/// <summary>
		/// Steady-state settings copied from the measurement. CalculateEstimatedDuration applies
		/// them to its clone, so edits affect the estimate before Apply.
		/// </summary>
		public int ReadyStateCycles { get; set; }
		public double ReadyStateTime { get; set; }
		public double ReadyStateFraction { get; set; }

		/// <summary>
		/// True only for a model whose ViewDataID is FIAMeasPotentiostatic.
		/// </summary>
		public bool OptionsAvailable
		{
			get
			{
				return ((ICommand)_model).ViewDataID == "FIAMeasPotentiostatic";
			}
		}

		public bool AutomaticCurrentRanging { get; set; }
		/// <summary>
		/// Taken from the main electrochemical interface in the constructor, not from the
		/// measurement.
		/// </summary>
		public IEnumerable<CurrentRange> AvailableCurrentRanges { get; private set; }

		CurrentRange _highestCurrentRange = CurrentRange.CR00_1000A;
		/// <summary>
		/// Both range setters throw ArgumentException when highest would fall below lowest,
		/// comparing against the other property's current value. A caller moving both limits past
		/// each other must set them in an order that keeps the pair valid at each step.
		/// </summary>
		public CurrentRange HighestCurrentRange
		{
			get
			{
				return _highestCurrentRange;
			}
			set
			{
				if(value < LowestCurrentRange) {
					throw new ArgumentException("Highest current range >= lowest current range.");
				}
				_highestCurrentRange = value;
			}
		}

		CurrentRange _lowestCurrentRange = CurrentRange.CR19_1pA;
		public CurrentRange LowestCurrentRange
		{
			get
			{
				return _lowestCurrentRange;
			}
			set
			{
				if(value > HighestCurrentRange) {
					throw new ArgumentException("Highest current range >= lowest current range.");
				}
				_lowestCurrentRange = value;
			}
		}

		int? _nyquistImpedanceIndex = null;
		/// <summary>
		/// A pending edit wins. Otherwise the value is the RealtimePlot of the existing Nyquist
		/// plot command, or 0 when there is none, and ApplyPlots treats 0 as no plot.
		/// </summary>
		public int NyquistImpedanceIndex
		{
			get
			{
				SignalSetCommand sg = ((ICommand)_model).Commands.OfType<SignalSetCommand>().FirstOrDefault(ssc => ssc.ViewDataID == "PlotsNyquist");
				return _nyquistImpedanceIndex ?? (sg == null ? 0 : sg.RealtimePlot);
			}
			set
			{
				_nyquistImpedanceIndex = value;
			}
		}

		int? _nyquistAdmittanceIndex = null;
		/// <summary>
		/// Always 0 while Admittance is off, even after an edit, so Apply removes that plot.
		/// </summary>
		public int NyquistAdmittanceIndex
		{
			get
			{
				if(Admittance) {
					SignalSetCommand sg = ((ICommand)_model).Commands.OfType<SignalSetCommand>().FirstOrDefault(ssc => ssc.ViewDataID == "PlotsNyquistAdmittance");
					return _nyquistAdmittanceIndex ?? (sg == null ? 0 : sg.RealtimePlot);
				}
				return 0;
			}
			set
			{
				_nyquistAdmittanceIndex = value;
			}
		}

		int? _bodeIndex = null;
		/// <summary>
		/// Read from the modulus plot only, although ApplyPlots writes the value to both the
		/// modulus plot and the phase plot.
		/// </summary>
		public int BodeIndex
		{
			get
			{
				SignalSetCommand sg = ((ICommand)_model).Commands.OfType<SignalSetCommand>().FirstOrDefault(ssc => ssc.ViewDataID == "PlotsBodeModulus");
				return _bodeIndex ?? (sg == null ? 0 : sg.RealtimePlot);
			}
			set
			{
				_bodeIndex = value;
			}
		}

		int? _acIndex = null;
		/// <summary>
		/// Looks in the measurement's commands rather than the model's, and reads 0 while
		/// SampleTimeDomain is off. ApplyPlots uses this one value for both the E and the I AC
		/// plots.
		/// </summary>
		public int ACIndex
		{
			get
			{
				if(SampleTimeDomain) {
					SignalSetCommand sg = _measurement.Commands.OfType<SignalSetCommand>().FirstOrDefault(ssc => ssc.ViewDataID == "PlotsEacvst");
					return _acIndex ?? (sg == null ? 0 : sg.RealtimePlot);
				}
				return 0;
			}
			set
			{
				_acIndex = value;
			}
		}

		int? _resolutionIndex = null;
		/// <summary>
		/// Same rule as ACIndex; ApplyPlots applies it to both resolution plots.
		/// </summary>
		public int ResolutionIndex
		{
			get
			{
				if(SampleTimeDomain) {
					SignalSetCommand sg = _measurement.Commands.OfType<SignalSetCommand>().FirstOrDefault(ssc => ssc.ViewDataID == "PlotsEresvst");
					return _resolutionIndex ?? (sg == null ? 0 : sg.RealtimePlot);
				}
				return 0;
			}
			set
			{
				_resolutionIndex = value;
			}
		}

		int? _lissajousIndex = null;
		/// <summary>
		/// Same rule as ACIndex, but it drives only the Lissajous plot.
		/// </summary>
		public int LissajousIndex
		{
			get
			{
				if(SampleTimeDomain) {
					SignalSetCommand sg = _measurement.Commands.OfType<SignalSetCommand>().FirstOrDefault(ssc => ssc.ViewDataID == "PlotsLissajous");
					return _lissajousIndex ?? (sg == null ? 0 : sg.RealtimePlot);
				}
				return 0;
			}
			set
			{
				_lissajousIndex = value;
			}
		}

		/// <summary>
		/// Set only by CalculateEstimatedDuration, which also raises its change notification.
		/// </summary>
		public string EstimatedDuration { get; private set; }

		/// <summary>
		/// Sums the clone's GetEstimatedDuration over every row of a table copy. Without manual
		/// changes, the copy is regenerated from the current, possibly pending, scan values, so the
		/// estimate reflects edits not yet folded in. With manual changes, the edited rows are used
		/// as they stand.
		/// </summary>
		public void CalculateEstimatedDuration()
		{
			DataTable summary = _summary.DefaultView.ToTable(); // Clone (some settings otherwise get added to the original table).
			if(!ManualChanges) {
				FIAScan.GenerateScan(summary, FirstFrequency, LastFrequency, NumberOfFrequencies, RangeType, 5, Amplitude, WaveType, MaxIntegrationTime, MinIntegrationCycles, false);
			}

			// The measurement is cloned so that the per-row frequency, amplitude and steady-state
			// values never touch the model. Its OnAction list is rebuilt to hold only automatic
			// ranging, and only when that is on.
			var tempMeasurement = SerializeHelper.Clone(_measurement);
			tempMeasurement.SteadyStateMinimumCycles = ReadyStateCycles;
			tempMeasurement.SteadyStateMaximumTime = ReadyStateTime;
			tempMeasurement.SteadyStateFraction = ReadyStateFraction;
			tempMeasurement.Options.OnAction.Clear();
			if(AutomaticCurrentRanging) {
				tempMeasurement.Options.OnAction.Add(new HOptionAutomaticCurrentRanging());
			}

			double totalDuration = 0;
			foreach(DataRow row in summary.Rows) {
				tempMeasurement.DsgFrequency = (double)row["Frequency"];
				tempMeasurement.DsgAmplitude = (double)row["Amplitude"];
				tempMeasurement.DsgWaveShape = (WaveType)row["Wavetype"];
				tempMeasurement.Smpl_IntegrationTime = (double)row["IntegrationTime"];
				tempMeasurement.Smpl_IntegrationCycles = (int)row["IntegrationCycles"];
				totalDuration += tempMeasurement.GetEstimatedDuration();
			}

			// Rounds up twice: first to whole seconds, then, from one minute on, to whole minutes.
			// Worked: 42.3 s gives 43 seconds, and 59.2 s rounds to 60 s and reads 1 minute.
			// 3725.4 s becomes 3726 s, then 62.1 minutes, then 63, shown as 1 hour and 3 minutes.
			var ts = TimeSpan.FromSeconds(Math.Ceiling(totalDuration));
			if(ts.TotalMinutes >= 1) {
				ts = TimeSpan.FromMinutes(Math.Ceiling(ts.TotalMinutes));
				if(ts.TotalHours >= 1) {
					// Days are folded into hours, so a 26-hour run shows as 26 hours.
					int hour = ts.Days * 24 + ts.Hours;
					EstimatedDuration = string.Format("{0} hour{1} and {2} minute{3}", hour, hour == 1 ? "" : "s", ts.Minutes, ts.Minutes == 1 ? "" : "s");
				}
				else {
					EstimatedDuration = string.Format("{0} minute{1}", ts.Minutes, ts.Minutes == 1 ? "" : "s");
				}
			}
			else {
				EstimatedDuration = string.Format("{0} second{1}", ts.Seconds, ts.Seconds == 1 ? "" : "s");
			}
			OnPropertyChanged("EstimatedDuration");
		}

		#endregion Scan settings


		#region Summary

		/// <summary>
		/// The three shapes the radio properties and the tooltips handle, in the order Sine,
		/// Square, Triangle.
		/// </summary>
		public static IEnumerable<WaveType> AvailableWaveTypes
		{
			get
			{
				yield return WaveType.Sine;
				yield return WaveType.Square;
				yield return WaveType.Triangle;
			}
		}

		/// <summary>
		/// The editor's working table. Its ExtendedProperties also hold the last stored scan values
		/// and the ManualChanges flag, so these travel with the table.
		/// </summary>
		DataTable _summary;
		/// <summary>
		/// Raised around programmatic table writes so that SummaryColumnChanged does not mistake
		/// them for user edits.
		/// </summary>
		bool _generating = false;

		/// <summary>
		/// Unhooks the old table before hooking the new one. Rows are numbered before the handlers
		/// are attached, so the Index writes do not set ManualChanges.
		/// </summary>
		public DataTable Table
		{
			get
			{
				return _summary;
			}
			set
			{
				if(_summary != null) {
					_summary.RowDeleted -= SummaryRowDeleted;
					_summary.ColumnChanged -= SummaryColumnChanged;
				}
				_summary = value;
				CreateSummaryIndex();
				if(_summary != null) {
					_summary.RowDeleted += SummaryRowDeleted;
					_summary.ColumnChanged += SummaryColumnChanged;
				}
				OnPropertyChanged("Table");
			}
		}

		/// <summary>
		/// Kept in the table's ExtendedProperties, and a missing key reads as false. When true,
		/// CalculateEstimatedDuration uses the rows instead of regenerating them.
		/// </summary>
		public bool ManualChanges
		{
			get
			{
				return _summary.ExtendedProperties.ContainsKey("ManualChanges") && Convert.ToBoolean(_summary.ExtendedProperties["ManualChanges"]);
			}
			set
			{
				_summary.ExtendedProperties["ManualChanges"] = value;
				OnPropertyChanged("ManualChanges");
			}
		}

		/// <summary>
		/// Stores the resolved value of every scan setting, then regenerates the rows only if at
		/// least one edit is pending. Worked: after an Amplitude edit alone, the table is rebuilt
		/// from all eight values, every pending field is cleared and ManualChanges resets to false.
		/// With no pending edit, only the stored values are written and hand-edited rows stay.
		/// </summary>
		public void GenerateSummary()
		{
			_summary.ExtendedProperties["FirstFrequency"] = FirstFrequency;
			_summary.ExtendedProperties["LastFrequency"] = LastFrequency;
			_summary.ExtendedProperties["NumberOfFrequencies"] = NumberOfFrequencies;
			_summary.ExtendedProperties["RangeType"] = RangeType;
			_summary.ExtendedProperties["Amplitude"] = Amplitude;
			_summary.ExtendedProperties["WaveType"] = WaveType;
			_summary.ExtendedProperties["MaxIntegrationTime"] = MaxIntegrationTime;
			_summary.ExtendedProperties["MinIntegrationCycles"] = MinIntegrationCycles;

			if(_firstFrequency.HasValue || _lastFrequency.HasValue || _numberOfFrequencies.HasValue || _rangeType.HasValue || _amplitude.HasValue || _waveType.HasValue || _maxIntegrationTime.HasValue || _minIntegrationCycles.HasValue) {
				_generating = true;
				FIAScan.GenerateScan(_summary, FirstFrequency, LastFrequency, NumberOfFrequencies, RangeType, 5, Amplitude, WaveType, MaxIntegrationTime, MinIntegrationCycles, false);
				// Renumbers the generated rows while _generating still keeps ManualChanges from
				// being set.
				CreateSummaryIndex();

				// Clearing is safe because every value was stored above, so the getters keep
				// returning it from ExtendedProperties.
				_firstFrequency = null;
				_lastFrequency = null;
				_numberOfFrequencies = null;
				_rangeType = null;
				_amplitude = null;
				_waveType = null;
				_maxIntegrationTime = null;
				_minIntegrationCycles = null;

				ManualChanges = false;
				_generating = false;
			}
		}

		/// <summary>
		/// Passes true as GenerateScan's last argument where GenerateSummary passes false. Unlike
		/// GenerateSummary, it marks the table as hand-edited, so later duration estimates use the
		/// rows as they stand.
		/// </summary>
		public void AddRange(double first, double last, int count, RangeGenerator.RangeType type, double amplitude, WaveType waveType, double Tmaximum, int Cminimum)
		{
			_generating = true;
			FIAScan.GenerateScan(_summary, first, last, count, type, 5, amplitude, waveType, Tmaximum, Cminimum, true);
			CreateSummaryIndex();
			ManualChanges = true;
			_generating = false;
		}

		/// <summary>
		/// Adds the Index column when it is missing and numbers the rows from 1. Each write fires
		/// ColumnChanged, so this runs either with _generating set or before the handler is
		/// attached.
		/// </summary>
		void CreateSummaryIndex()
		{
			if(!_summary.Columns.Contains("Index")) {
				_summary.Columns.Add("Index");
			}

			for(int i = 0; i < _summary.Rows.Count; ++i) {
				_summary.Rows[i]["Index"] = i + 1;
			}
		}

		/// <summary>
		/// Renumbers the remaining rows and marks the table as hand-edited.
		/// </summary>
		void SummaryRowDeleted(object sender, DataRowChangeEventArgs e)
		{
			_generating = true;
			CreateSummaryIndex();
			ManualChanges = true;
			_generating = false;
		}

		/// <summary>
		/// Any column change outside a programmatic write marks the table as hand-edited.
		/// </summary>
		void SummaryColumnChanged(object sender, DataColumnChangeEventArgs e)
		{
			if(!_generating) {
				ManualChanges = true;
			}
		}


		/// <summary>
		/// Shows the other form of the row's amplitude. With AmplitudeRms on, rows hold RMS values
		/// and the tip divides by the shape factor to give the top value; otherwise it multiplies
		/// to give RMS. Worked: a Square row of 0.01 with AmplitudeRms off gives 0.00483821 before
		/// rounding to five significant digits. Other shapes keep factor 1.
		/// </summary>
		public string GetAmplitudeToolTip(DataRowView row)
		{
			var amplitude = (double)row.Row["Amplitude"];
			var waveType = (WaveType)row.Row["Wavetype"];

			double effectiveValueFactor = 1;
			if(waveType == WaveType.Sine) {
				effectiveValueFactor = SignalGenerator.EffectiveValueFactor_Sine;
			}
			if(waveType == WaveType.Square) {
				effectiveValueFactor = 0.483821;
			}
			if(waveType == WaveType.Triangle) {
				effectiveValueFactor = 0.350825;
			}

			amplitude = AmplitudeRms ? amplitude / effectiveValueFactor : amplitude * effectiveValueFactor;
			amplitude = Utils.Round.RoundSignificant(amplitude, 5);

			if(AmplitudeRms) {
				return string.Format("TOP: {0} {1}", amplitude, AmplitudeUnit);
			}

			return string.Format("RMS: {0} {1}", amplitude, AmplitudeUnit);
		}

		/// <summary>
		/// For rows that are not Sine, lists the frequencies of interest returned for that wave
		/// shape, one per line. Sine rows get an empty tip.
		/// </summary>
		public string GetFrequencyToolTip(DataRowView row)
		{
			var frequency = (double)row.Row["Frequency"];
			WaveType wavetype = (WaveType)row.Row["Wavetype"];

			if(wavetype != WaveType.Sine) {
				var foi = Fra2.FrequenciesOfInterestStatic(frequency, wavetype);
				return string.Join(Environment.NewLine, foi.Select(f => String.Format("{0} Hz", Utils.Round.RoundSignificant(f, 5))));
			}

			return string.Empty;
		}

		#endregion Summary


		#region Actions

		/// <summary>
		/// Sorts through the DefaultView and replaces the table with the sorted result. The loop
		/// carries the stored scan values and the ManualChanges flag into the new table, and the
		/// Table setter renumbers its rows. The new order counts as a manual change.
		/// </summary>
		public void SortOnFrequency(bool ascending)
		{
			DataView dataView = _summary.DefaultView;
			dataView.Sort = ascending ? "Frequency" : "Frequency DESC";

			DataTable sortedTable = dataView.ToTable();
			foreach(var key in _summary.ExtendedProperties.Keys) {
				sortedTable.ExtendedProperties.Add(key, _summary.ExtendedProperties[key]);
			}
			
			Table = sortedTable;
			ManualChanges = true;
		}

		/// <summary>
		/// Writes the editor state back in a fixed order: channel labels and calculators, selector
		/// texts, the scan table, sampler flags, admittance, transfer sign, steady-state settings,
		/// current-ranging options, a filter reassignment and then the plots. GenerateSummary has
		/// to run before the table copy so that pending edits are in it.
		/// </summary>
		public void Apply()
		{
			#region Input channels

			InputSelectionProperties.DsgAmplitudeUnit = AmplitudeUnit;
			// Removing before adding leaves at most one Factor entry, built from the current
			// value, or none when the factor is off. The X and Y channels below follow the same
			// pattern.
			InputSelectionProperties.DsgAmplitudeCalculators.Remove("Factor");
			if(DsgUsesFactor) {
				InputSelectionProperties.DsgAmplitudeCalculators.Add("Factor", new FunctionFactor(DsgFactor, false));
			}

			InputSelectionProperties.ChannelXText = XName;
			InputSelectionProperties.ChannelXUnit = XUnit;
			InputSelectionProperties.ChannelXCalculators.Remove("Factor");
			if(XUsesFactor) {
				InputSelectionProperties.ChannelXCalculators.Add("Factor", new FunctionFactor(XFactor, false));
			}

			InputSelectionProperties.ChannelYText = YName;
			InputSelectionProperties.ChannelYUnit = YUnit;
			InputSelectionProperties.ChannelYCalculators.Remove("Factor");
			if(YUsesFactor) {
				InputSelectionProperties.ChannelYCalculators.Add("Factor", new FunctionFactor(YFactor, false));
			}

			// The Z entry is what the constructor reads back as TransferXY.
			InputSelectionProperties.TransferCalculators.Remove("Z");
			if(TransferXY) {
				InputSelectionProperties.TransferCalculators.Add("Z", new FunctionDivide(new Maths.Complex(1, 0))); // Default values.
			}
			InputSelectionProperties.TransferText = TransferName;
			InputSelectionProperties.TransferUnit = TransferUnit;
			InputSelectionProperties.PhaseText = TransferPhaseName;
			InputSelectionProperties.RealText = TransferRealName;
			InputSelectionProperties.ImaginaryText = TransferImaginaryName;

			// Keeps the signal builder's labels for the four H_ parameters in step with the names
			// just written to the input selection.
			foreach(CommandParameterSelector cps in _signalBuilder.Filter.Selectors.OfType<CommandParameterSelector>()) {
				if(cps.ParameterName == "H_Modulus") {
					cps.SelectorText = TransferName;
				}
				if(cps.ParameterName == "H_Phase") {
					cps.SelectorText = TransferPhaseName;
				}
				if(cps.ParameterName == "H_Real") {
					cps.SelectorText = TransferRealName;
				}
				if(cps.ParameterName == "H_Imaginary") {
					cps.SelectorText = TransferImaginaryName;
				}
			}

			#endregion Input channels


			#region Scan settings

			GenerateSummary();
			// Index is a column only this editor uses, so it is dropped before the table is handed
			// over. The scan receives a copy, so later edits stay in the editor until Apply.
			DataTable scanTable = _summary.Copy();
			scanTable.Columns.Remove("Index");

			((ExecCommandMultiParamForeach)_scan).Table = scanTable;

			_scan.AmplitudeUnit = AmplitudeUnit;
			_scan.AmplitudeRms = AmplitudeRms;

			// Both channels get the same flag, matching the constructor, which shows a flag as on
			// only when X and Y agree.
			_measurement.FIASampler.SampleTimeDomainX = _measurement.FIASampler.SampleTimeDomainY = SampleTimeDomain;
			_measurement.FIASampler.SampleFrequencyDomainX = _measurement.FIASampler.SampleFrequencyDomainY = SampleFrequencyDomain;
			_measurement.FIASampler.SampleDC = SampleDC;

			if(Admittance) {
				AddAdmittance();
			}
			else {
				RemoveAdmittance();
			}

			// The IMAGINARY entry is the stored form of TransferFunctionNegative. The checks make
			// repeated Apply calls keep a single entry and remove it only when present.
			if(TransferFunctionNegative && !InputSelectionProperties.TransferCalculators.ContainsKey("IMAGINARY")) {
				InputSelectionProperties.TransferCalculators.Add("IMAGINARY", new FunctionImaginary(new FunctionFactor(-1, false)));
			}
			if(TransferFunctionPositive && InputSelectionProperties.TransferCalculators.ContainsKey("IMAGINARY")) {
				InputSelectionProperties.TransferCalculators.Remove("IMAGINARY");
			}

			#endregion Scan settings


			#region Measurement settings

			_measurement.LowestBandwidth = LowestBandwidth;
			_measurement.SteadyStateMinimumCycles = ReadyStateCycles;
			_measurement.SteadyStateMaximumTime = ReadyStateTime;
			_measurement.SteadyStateFraction = ReadyStateFraction;

			_measurement.FIASampler = _measurement.FIASampler;

			#endregion Measurement settings


			#region Options

			// With ranging on, an existing option is updated in place or a new one is added. With
			// ranging off, every automatic-ranging option is removed, and ToList snapshots the
			// matches so removal does not change the sequence being iterated.
			if(AutomaticCurrentRanging) {
				HOptionAutomaticCurrentRanging autoRanging = _measurement.Options.OnAction.OfType<HOptionAutomaticCurrentRanging>().FirstOrDefault();
				if(autoRanging == null) {
					autoRanging = new HOptionAutomaticCurrentRanging();
					_measurement.Options.OnAction.Add(autoRanging);
				}
				autoRanging.HighestCurrentRange = HighestCurrentRange;
				autoRanging.LowestCurrentRange = LowestCurrentRange;
			}
			else {
				foreach(HOptionAutomaticCurrentRanging autoRanging in _measurement.Options.OnAction.OfType<HOptionAutomaticCurrentRanging>().ToList()) {
					_measurement.Options.OnAction.Remove(autoRanging);
				}
			}

			#endregion Options


			#region Updating (necessary for LinkedParameters).

			_signalBuilder.Filter = _signalBuilder.Filter;

			#endregion Updating (necessary for LinkedParameters).


			#region Plots

			ApplyPlots();

			#endregion Plots
		}

		/// <summary>
		/// Adds two hidden MathParsers to the measurement that compute admittance from the transfer
		/// function. With Y = 1/H, Re Y = H_Real/|H|² and Im Y = −H_Imaginary/|H|², hence the name
		/// -Y''. Parsers and signal-builder selectors are each added only when missing, so repeated
		/// Apply calls duplicate nothing.
		/// </summary>
		void AddAdmittance()
		{
			if(!_measurement.Commands.OfType<MathParser>().Any(mp => mp.Name == "AdmittanceReal")) {
				MathParser math = new MathParser();
				math.Name = "AdmittanceReal";
				math.ViewDataID = "HiddenMathParser";
				math.Function = "H_Real/(H_Modulus*H_Modulus)";
				math.SetKeys(new List<string> { "H_Real", "H_Modulus" });
				math.DestinationName = "Y'";
				math.DestinationUnit = "Mho";
				// Registers the destination from the name and unit set just above, so those must
				// be assigned first.
				math.AddOrRenameDestination(math.DestinationName, math.DestinationUnit);
				math.CommandParameters13["H_Real"].LinkTo(_measurement.CommandParameters13["H_Real"]);
				math.CommandParameters13["H_Modulus"].LinkTo(_measurement.CommandParameters13["H_Modulus"]);

				_measurement.Commands.Add(math);
			}

			if(!_measurement.Commands.OfType<MathParser>().Any(mp => mp.Name == "AdmittanceImaginary")) {
				MathParser math = new MathParser();
				math.Name = "AdmittanceImaginary";
				math.ViewDataID = "HiddenMathParser";
				math.Function = "H_Imaginary/(H_Modulus*H_Modulus)";
				math.SetKeys(new List<string> { "H_Imaginary", "H_Modulus" });
				math.DestinationName = "-Y''";
				math.DestinationUnit = "Mho";
				math.AddOrRenameDestination(math.DestinationName, math.DestinationUnit);
				math.CommandParameters13["H_Imaginary"].LinkTo(_measurement.CommandParameters13["H_Imaginary"]);
				math.CommandParameters13["H_Modulus"].LinkTo(_measurement.CommandParameters13["H_Modulus"]);

				_measurement.Commands.Add(math);
			}

			if(!_signalBuilder.Filter.Selectors.OfType<CommandParameterSelector>().Any(cps => cps.ParameterName == "Y'")) {
				_signalBuilder.Filter.Selectors.Add(new CommandParameterSelector("Y'", "Y'"));
			}
			if(!_signalBuilder.Filter.Selectors.OfType<CommandParameterSelector>().Any(cps => cps.ParameterName == "-Y''")) {
				_signalBuilder.Filter.Selectors.Add(new CommandParameterSelector("-Y''", "-Y''"));
			}
		}

		/// <summary>
		/// Removes the first parser of each admittance name and every selector for Y' and -Y''.
		/// ToList lets each loop remove from the collection it queried.
		/// </summary>
		void RemoveAdmittance()
		{
			MathParser admitRe = _measurement.Commands.OfType<MathParser>().FirstOrDefault(mp => mp.Name == "AdmittanceReal");
			if(admitRe != null) {
				_measurement.Commands.Remove(admitRe);
			}
			MathParser admitIm = _measurement.Commands.OfType<MathParser>().FirstOrDefault(mp => mp.Name == "AdmittanceImaginary");
			if(admitIm != null) {
				_measurement.Commands.Remove(admitIm);
			}

			foreach(CommandParameterSelector cps in _signalBuilder.Filter.Selectors.OfType<CommandParameterSelector>().Where(cps => cps.ParameterName == "Y'").ToList()) {
				_signalBuilder.Filter.Selectors.Remove(cps);
			}
			foreach(CommandParameterSelector cps in _signalBuilder.Filter.Selectors.OfType<CommandParameterSelector>().Where(cps => cps.ParameterName == "-Y''").ToList()) {
				_signalBuilder.Filter.Selectors.Remove(cps);
			}
		}

		/// <summary>
		/// Fallback for NumberOfFrequencies when there is neither a pending edit nor a stored
		/// count. It reads FirstFrequency and LastFrequency, which may themselves come from the
		/// table's first and last rows.
		/// </summary>
		int CalculateNumberOfFrequencies()
		{
			int rowCount = _summary.Rows.Count;
			if(rowCount == 0) {
				return 0;
			}
			if(RangeType != RangeGenerator.RangeType.Decade) {
				return rowCount;
			}
			// Under Decade the count means points per decade: ceil(|(rowCount - 1) / log10(first /
			// last)|). Worked: 31 rows from 100000 to 0.1 Hz give ceil(30 / 6) = 5, and 11 rows
			// over the same span give ceil(1.67) = 2. Other range types use the row count as is,
			// and an empty table gives 0.
			return Convert.ToInt32(Math.Ceiling(Math.Abs((rowCount - 1) / Math.Log10(FirstFrequency / LastFrequency))));
		}

		/// <summary>
		/// Brings each plot command in line with its index. An index of 0 removes the command; any
		/// other value creates it from the default factory when missing, links its parameters to
		/// the owner, adds it and sets RealtimePlot. Nyquist and Bode plots belong to the model,
		/// and the time-domain plots belong to the measurement.
		/// </summary>
		void ApplyPlots()
		{
			SignalSetCommand ssc;
			
			ssc = ((ICommand)_model).Commands.OfType<SignalSetCommand>().FirstOrDefault(s => s.ViewDataID == "PlotsNyquist");
			if(NyquistImpedanceIndex == 0) {
				if(ssc != null) {
					((ICommand)_model).Commands.Remove(ssc);
				}
			}
			else {
				if(ssc == null) {
					ssc = (SignalSetCommand)DefaultCommandFactory.DefaultFromFactory("PlotsNyquist");
					CommandHelper.AutoLinkParameters(ssc, _model);
					((ICommand)_model).Commands.Add(ssc);
				}
				ssc.RealtimePlot = NyquistImpedanceIndex;
			}

			ssc = ((ICommand)_model).Commands.OfType<SignalSetCommand>().FirstOrDefault(s => s.ViewDataID == "PlotsNyquistAdmittance");
			if(NyquistAdmittanceIndex == 0) {
				if(ssc != null) {
					((ICommand)_model).Commands.Remove(ssc);
				}
			}
			else {
				if(ssc == null) {
					ssc = (SignalSetCommand)DefaultCommandFactory.DefaultFromFactory("PlotsNyquistAdmittance");
					CommandHelper.AutoLinkParameters(ssc, _model);
					((ICommand)_model).Commands.Add(ssc);
				}
				ssc.RealtimePlot = NyquistAdmittanceIndex;
			}

			ssc = ((ICommand)_model).Commands.OfType<SignalSetCommand>().FirstOrDefault(s => s.ViewDataID == "PlotsBodeModulus");
			if(BodeIndex == 0) {
				if(ssc != null) {
					((ICommand)_model).Commands.Remove(ssc);
				}
			}
			else {
				if(ssc == null) {
					ssc = (SignalSetCommand)DefaultCommandFactory.DefaultFromFactory("PlotsBodeModulus");
					CommandHelper.AutoLinkParameters(ssc, _model);
					((ICommand)_model).Commands.Add(ssc);
				}
				ssc.RealtimePlot = BodeIndex;
			}

			// The phase plot follows BodeIndex, so it is kept or removed together with the modulus
			// plot.
			ssc = ((ICommand)_model).Commands.OfType<SignalSetCommand>().FirstOrDefault(s => s.ViewDataID == "PlotsBodePhase");
			if(BodeIndex == 0) {
				if(ssc != null) {
					((ICommand)_model).Commands.Remove(ssc);
				}
			}
			else {
				if(ssc == null) {
					ssc = (SignalSetCommand)DefaultCommandFactory.DefaultFromFactory("PlotsBodePhase");
					CommandHelper.AutoLinkParameters(ssc, _model);
					((ICommand)_model).Commands.Add(ssc);
				}
				ssc.RealtimePlot = BodeIndex;
			}

			// ACIndex is 0 whenever SampleTimeDomain is off, so turning time-domain sampling off
			// removes this plot and the ones below on Apply.
			ssc = _measurement.Commands.OfType<SignalSetCommand>().FirstOrDefault(s => s.ViewDataID == "PlotsEacvst");
			if(ACIndex == 0) {
				if(ssc != null) {
					_measurement.Commands.Remove(ssc);
				}
			}
			else {
				if(ssc == null) {
					ssc = (SignalSetCommand)DefaultCommandFactory.DefaultFromFactory("PlotsEacvst");
					CommandHelper.AutoLinkParameters(ssc, _measurement);
					_measurement.Commands.Add(ssc);
				}
				ssc.RealtimePlot = ACIndex;
			}

			ssc = _measurement.Commands.OfType<SignalSetCommand>().FirstOrDefault(s => s.ViewDataID == "PlotsIacvst");
			if(ACIndex == 0) {
				if(ssc != null) {
					_measurement.Commands.Remove(ssc);
				}
			}
			else {
				if(ssc == null) {
					ssc = (SignalSetCommand)DefaultCommandFactory.DefaultFromFactory("PlotsIacvst");
					CommandHelper.AutoLinkParameters(ssc, _measurement);
					_measurement.Commands.Add(ssc);
				}
				ssc.RealtimePlot = ACIndex;
			}

			ssc = _measurement.Commands.OfType<SignalSetCommand>().FirstOrDefault(s => s.ViewDataID == "PlotsEresvst");
			if(ResolutionIndex == 0) {
				if(ssc != null) {
					_measurement.Commands.Remove(ssc);
				}
			}
			else {
				if(ssc == null) {
					ssc = (SignalSetCommand)DefaultCommandFactory.DefaultFromFactory("PlotsEresvst");
					CommandHelper.AutoLinkParameters(ssc, _measurement);
					_measurement.Commands.Add(ssc);
				}
				ssc.RealtimePlot = ResolutionIndex;
			}

			ssc = _measurement.Commands.OfType<SignalSetCommand>().FirstOrDefault(s => s.ViewDataID == "PlotsIresvst");
			if(ResolutionIndex == 0) {
				if(ssc != null) {
					_measurement.Commands.Remove(ssc);
				}
			}
			else {
				if(ssc == null) {
					ssc = (SignalSetCommand)DefaultCommandFactory.DefaultFromFactory("PlotsIresvst");
					CommandHelper.AutoLinkParameters(ssc, _measurement);
					_measurement.Commands.Add(ssc);
				}
				ssc.RealtimePlot = ResolutionIndex;
			}

			ssc = _measurement.Commands.OfType<SignalSetCommand>().FirstOrDefault(s => s.ViewDataID == "PlotsLissajous");
			if(LissajousIndex == 0) {
				if(ssc != null) {
					_measurement.Commands.Remove(ssc);
				}
			}
			else {
				if(ssc == null) {
					ssc = (SignalSetCommand)DefaultCommandFactory.DefaultFromFactory("PlotsLissajous");
					CommandHelper.AutoLinkParameters(ssc, _measurement);
					_measurement.Commands.Add(ssc);
				}
				ssc.RealtimePlot = LissajousIndex;
			}
		}

		#endregion Actions


		#region Events and handling

		/// <summary>
		/// Drops the pending edit for the named scan setting, so its getter falls back to the
		/// stored or derived value. It then notifies the view, including the radio-group aliases
		/// for RangeType and WaveType. An unknown name changes nothing but is still raised as
		/// changed.
		/// </summary>
		internal void Undo(string property)
		{
			switch(property) {
				case "FirstFrequency":
					_firstFrequency = null;
					break;
				case "LastFrequency":
					_lastFrequency = null;
					break;
				case "NumberOfFrequencies":
					_numberOfFrequencies = null;
					break;
				case "Amplitude":
					_amplitude = null;
					break;
				case "RangeType":
					_rangeType = null;
					break;
				case "WaveType":
					_waveType = null;
					break;
				case "MaxIntegrationTime":
					_maxIntegrationTime = null;
					break;
				case "MinIntegrationCycles":
					_minIntegrationCycles = null;
					break;
			}
			OnPropertyChanged(property);
			if(property == "RangeType") {
				OnPropertyChanged("LinearStep");
				OnPropertyChanged("LogarithmicStep");
				OnPropertyChanged("SquareRootStep");
				OnPropertyChanged("DecadeStep");
			}
			if(property == "WaveType") {
				OnPropertyChanged("Wave1");
				OnPropertyChanged("Wave5");
				OnPropertyChanged("Wave15");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises PropertyChanged with the given name. It does nothing when no handler is attached.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			if(PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		#endregion Events and handling
	}
}
