/*
 * Reads a text parameter file, trims each line, and turns values at fixed line positions into
 * typed settings for a voltammetry run, then derives a few values from them. Read is the only
 * public entry point: it loads the lines, Parse fills the private fields from the indices named by
 * EGpesIcwStructure, and Process then computes the voltage offset, current range index and
 * current-integration multiplier from those fields. Results are exposed through get-only
 * properties, so Read has to run before any of them mean anything. A field that fails to parse is
 * traced rather than thrown, leaving 0 in its target, and processing carries on.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using LanvaVan.Utils;

namespace LanvaVan.Maths.Commands.Generators
{
	class GpesIcwParser
	{ 


		#region members

		#region private


		#region non public, non static fields
		/// <summary>
		/// Range index as written in the file; it is used only as the fallback start value in
		/// DetermineCurrentRange when all galvanostat currents are zero.
		/// </summary>
		int _selectedCurrentRangeIndex;
		/// <summary>
		/// Range index derived by DetermineCurrentRange, written only in galvanostat mode;
		/// otherwise it keeps its previous value, 0 on a fresh instance.
		/// </summary>
		int _currentRangeIndex;
		double _startPotential;
		double _stepPotential;
		/// <summary>
		/// _scanRate and _stepPotential feed the current-integration multiplier in potentiostat
		/// mode; _scanRateCurrent and _stepCurrent take that role in galvanostat mode.
		/// </summary>
		double _scanRate;
		double _firstVertexPotential;
		double _secondVertexPotential;
		double _firstConditioningPotential;
		double _secondConditioningPotential;
		double _thirdConditioningPotential;
		double _standbyPotential;
		double _beginLsvPotential;
		double _endLsvPotential;
		/// <summary>
		/// Currents read by DetermineCurrentRange: start and both vertex currents in CV mode, the
		/// LSV begin and end currents otherwise.
		/// </summary>
		double _startCurrent;
		double _firstVertexCurrent;
		double _secondVertexCurrent;
		double _stepCurrent;
		double _scanRateCurrent;
		double _beginLsvCurrent;
		double _endLsvCurrent;
		double _secondSignalMultiplier;
		double _secondSignalOffset;
		double _currentIntegrationMultiplier;
		int _adc750MulX;
		bool _booster;
		bool _booster20A;
		bool _ecdOn;
		bool _hydrodynamicLSV;
		bool _fastScan;
		bool _secondSignal;
		bool _currentDataHint;
		V_MODE _vMode;
		M_MODE _mMode;
		ITechnique _iTechnique;
		/// <summary>
		/// Starts as Normal and is replaced only when the selected technique is CV.
		/// </summary>
		CV_SubTech _cvSubTech = CV_SubTech.Normal;
		/// <summary>
		/// _vMin and _vMax are filled by CheckPotLimits, which runs only in potentiostat mode,
		/// while _voltageOffset is written on every pass through CalcVoltageOffset.
		/// </summary>
		double _vMin;
		double _vMax;
		double _voltageOffset;
		#endregion
		#endregion
		#region public


		#region public non static properties


		#region public non static properties which cannot be set

		/// <summary>
		/// These properties are read-only views of fields filled by Read; before a successful Read
		/// they return the field defaults.
		/// </summary>
		public int CurrentRangeIndex
		{
			get { return _currentRangeIndex; }	
		}

		public int AdcMulX
		{
			get { return _adc750MulX; }
		}


		public double StartPotential
		{
			get { return _startPotential; }
		}


		public double StepPotential
		{
			get { return _stepPotential; }
		}


		public double FirstVertexPotential
		{
			get { return _firstVertexPotential; }
		}


		public double SecondVertexPotential
		{
			get { return _secondVertexPotential; }
		}


		public double FirstConditioningPotential
		{
			get { return _firstConditioningPotential; }
		}


		public double SecondConditioningPotential
		{
			get { return _secondConditioningPotential; }
		}


		public double ThirdConditioningPotential
		{
			get { return _thirdConditioningPotential; }
		}


		public double StandbyPotential
		{
			get { return _standbyPotential; }
		}


		public double BeginLsvPotential
		{
			get { return _beginLsvPotential; }
		}


		public double EndLsvPotential
		{
			get { return _endLsvPotential; }
		}


		public double SecondSignalMultiplier
		{
			get { return _secondSignalMultiplier; }
		}


		public double SecondSignalOffset
		{
			get { return _secondSignalOffset; }
		}


		public bool Booster
		{
			get { return _booster; }
		}

		/// <summary>
		/// True only when Booster is also set; see the end of Parse.
		/// </summary>
		public bool IsBooster20A
		{
			get { return _booster20A; }
		}


		public bool EcdOn
		{
			get { return _ecdOn; }
		}


		public bool HydrodynamicLSV
		{
			get { return _hydrodynamicLSV; }
		}


		public bool FastScan
		{
			get { return _fastScan; }
		}


		public bool SecondSignal
		{
			get { return _secondSignal; }
		}

		/// <summary>
		/// Set from a text match in Parse rather than from a numeric field.
		/// </summary>
		public bool CurrentDataHint
		{
			get { return _currentDataHint; }
		}

		public V_MODE V_Mode
		{
			get { return _vMode; }
		}

		public M_MODE M_Mode
		{
			get { return _mMode; }
		}

		public ITechnique ITechnique
		{
			get { return _iTechnique; }
		}

		public CV_SubTech CV_SubTech
		{
			get { return _cvSubTech; }
		}

		public double VMin
		{
			get { return _vMin; }
		}

		public double VMax
		{
			get { return _vMax; }
		}


		public double VoltageOffset
		{
			get { return _voltageOffset; }
		}


		public double CurrentIntegrationMultiplier { get { return _currentIntegrationMultiplier; } }

		#endregion
		#endregion
		#endregion
		#endregion
		#region Methods

		#region private

		#region non public, non static methods

		/// <summary>
		/// Reads each setting from the line whose index EGpesIcwStructure names, parsing doubles
		/// with the invariant culture so a dot is the decimal separator. A failed TryParse only
		/// traces an error and leaves 0 in its target, so the later steps run on that value. An
		/// input shorter than the highest index used throws IndexOutOfRangeException.
		/// </summary>
		void Parse(string[] input)
		{
            int tempSelTech;
			if (!int.TryParse(input[(int) EGpesIcwStructure.SelectedTech], out tempSelTech))
			{
				EcoTrace.TraceError("Selected technique could not be read");
			}
			// The cast happens even after a failed parse, giving the enum value 0.
			_iTechnique = (ITechnique)tempSelTech;
			EcoTrace.TraceVerbose("\tSelected technique {0}", _iTechnique);

            // The same temporary is reused; its value only matters when the technique is CV.
            if (!int.TryParse(input[(int)EGpesIcwStructure.SelectedSubTech], out tempSelTech))
            {
                EcoTrace.TraceError("Selected subtech not be read");
            }
            // For any other technique _cvSubTech keeps its current value and only an error is
            // traced.
            if (_iTechnique == ITechnique.CV)
            {
                _cvSubTech = (CV_SubTech)tempSelTech;
                EcoTrace.TraceVerbose("\tSelected subtech {0}", _cvSubTech);
            }
            else
            {
                EcoTrace.TraceError("Techniques other than CV not supported / tested.");
            }
		    if (!int.TryParse(input[(int) EGpesIcwStructure.SelectedCurrentRangeIndex],out _selectedCurrentRangeIndex))
			{
				EcoTrace.TraceError("Selected current range index could not be read");
			}
			EcoTrace.TraceVerbose("\tSelected current range index {0}", _selectedCurrentRangeIndex);
			if (!double.TryParse(input[(int) EGpesIcwStructure.FirstConditioningPotential], NumberStyles.Any, CultureInfo.InvariantCulture, out _firstConditioningPotential))
			{
				EcoTrace.TraceError("First conditioning potential could not be read");
			}
			EcoTrace.TraceVerbose("\tFirst conditioning potential {0}", _firstConditioningPotential);
			if (!double.TryParse(input[(int) EGpesIcwStructure.SecondConditioningPotential], NumberStyles.Any, CultureInfo.InvariantCulture, out _secondConditioningPotential))
			{
				EcoTrace.TraceError("Second conditioning potential could not be read");
			}
			EcoTrace.TraceVerbose("\tSecond conditioning potential {0}", _secondConditioningPotential);
            int booster;
		    if(!int.TryParse(input[(int) EGpesIcwStructure.BoosterOnOff],out booster))
			{
				EcoTrace.TraceError("Booster ON / OFF could not be read");
			}
			// Only the value 1 turns the booster on; 0, any other number and unparsable text all
			// give false.
			_booster = (booster == 1);
			EcoTrace.TraceVerbose("\tBooster {0}", _booster);
			if (!double.TryParse( input[(int) EGpesIcwStructure.StandbyPotential], NumberStyles.Any, CultureInfo.InvariantCulture, out _standbyPotential))
			{
				EcoTrace.TraceError("Standby potential could not be read");
			}
			EcoTrace.TraceVerbose("\tStandby potential {0}", _standbyPotential);
			int ecdOnOff;
		    if (!int.TryParse(input[(int) EGpesIcwStructure.EcdOnOff], out ecdOnOff))
			{
				EcoTrace.TraceError("ECD ON / OFF could not be read");;
			}
			// Unlike the other switches, ECD counts as on only for the value 2, so 1 reads as off.
			_ecdOn = (ecdOnOff == 2);
			EcoTrace.TraceVerbose("\tECD {0}", _ecdOn);
			if (!double.TryParse(input[(int) EGpesIcwStructure.SecondSignalMultiplicationFactor], NumberStyles.Any, CultureInfo.InvariantCulture, out _secondSignalMultiplier))
			{
				EcoTrace.TraceError("Second signal multiplier could not be read");
			}
			EcoTrace.TraceVerbose("\tSecond signal multiplier {0}", _secondSignalMultiplier);
			if (!double.TryParse(input[(int) EGpesIcwStructure.SecondSignalOffset], NumberStyles.Any, CultureInfo.InvariantCulture, out _secondSignalOffset))
			{
				EcoTrace.TraceError("Second signal offset could not be read");
			}
			EcoTrace.TraceVerbose("\tSecond signal offset {0}", _secondSignalOffset);
			int measureMode;
		    if(!int.TryParse(input[(int) EGpesIcwStructure.MeasurementMode], out measureMode))
			{
				EcoTrace.TraceError("Measurement mode could not be read");
			}
			_mMode = (M_MODE) measureMode;
			EcoTrace.TraceVerbose("\tMeasurement mode {0}", _mMode);
			int secondSignal;
		    if(!int.TryParse(input[(int) EGpesIcwStructure.SecondSignalIncluded], out secondSignal)){
				EcoTrace.TraceError("Second signal included could not be read");
			}
			_secondSignal = (secondSignal == 1);
			EcoTrace.TraceVerbose("\tSecond signal included {0}", _secondSignal);
			if (!double.TryParse(input[(int) EGpesIcwStructure.ThirdConditioningPotential], NumberStyles.Any, CultureInfo.InvariantCulture, out _thirdConditioningPotential))
			{
				EcoTrace.TraceError("Third conditioning potential could not be read");
			}
			EcoTrace.TraceVerbose("\tThird conditioning potential {0}", _thirdConditioningPotential);
			if (!int.TryParse(input[(int) EGpesIcwStructure.Adc750MultiplicationFactorXData], NumberStyles.Any, CultureInfo.InvariantCulture, out _adc750MulX))
            {
				EcoTrace.TraceError("ADC 750 multiplication factor x data could not be read");
			}
			EcoTrace.TraceVerbose("\tADC 750 multiplication factor x data {0}", _adc750MulX);
			if (!double.TryParse(input[(int) EGpesIcwStructure.StartPotential], NumberStyles.Any, CultureInfo.InvariantCulture, out _startPotential))
			{
				EcoTrace.TraceError("Start potential could not be read");
			}
			EcoTrace.TraceVerbose("\tStart potential {0}", _startPotential);
			if (!double.TryParse(input[(int) EGpesIcwStructure.FirstVertexPotential], NumberStyles.Any, CultureInfo.InvariantCulture, out _firstVertexPotential))
			{
				EcoTrace.TraceError("First vertex potential could not be read");
			}
			EcoTrace.TraceVerbose("\tFirst vertex potential {0}", _firstVertexPotential);
			if (!double.TryParse(input[(int) EGpesIcwStructure.SecondVertexPotential], NumberStyles.Any, CultureInfo.InvariantCulture, out _secondVertexPotential))
			{
				EcoTrace.TraceError("Second vertex potential could not be read");
			}
			EcoTrace.TraceVerbose("\tSecond vertex potential {0}",_secondVertexPotential);
			if (!double.TryParse(input[(int) EGpesIcwStructure.PotentialStep],NumberStyles.Any, CultureInfo.InvariantCulture, out _stepPotential))
			{
				EcoTrace.TraceError("Potential step could not be read");
			}
			EcoTrace.TraceVerbose("\tStep potential {0}", _stepPotential);
			if (!double.TryParse( input[(int) EGpesIcwStructure.ScanRate], NumberStyles.Any, CultureInfo.InvariantCulture, out _scanRate))
			{
				EcoTrace.TraceError("Scan rate could not be read");
			}
			EcoTrace.TraceVerbose("\tScan rate {0}", _scanRate);
			if (!double.TryParse(input[(int) EGpesIcwStructure.BeginPotentialLsv], NumberStyles.Any, CultureInfo.InvariantCulture, out _beginLsvPotential))
			{
				EcoTrace.TraceError("Begin potential LSV could not be read");
			}
			EcoTrace.TraceVerbose("\tBegin potential LSV {0}", _beginLsvPotential);
			if (!double.TryParse(input[(int) EGpesIcwStructure.EndPotentialLsv], NumberStyles.Any, CultureInfo.InvariantCulture, out _endLsvPotential))
			{
				EcoTrace.TraceError("End potential LSV could not be read");
			}
			EcoTrace.TraceVerbose("\tEnd potential LSV {0}", _endLsvPotential);
			if (!double.TryParse(input[(int) EGpesIcwStructure.StartCurrent], NumberStyles.Any, CultureInfo.InvariantCulture, out _startCurrent))
			{
				EcoTrace.TraceError("Start current could not be read");
			}
			EcoTrace.TraceVerbose("\tStart current {0}", _startCurrent);
			if (!double.TryParse( input[(int) EGpesIcwStructure.FirstVertexCurrent], NumberStyles.Any, CultureInfo.InvariantCulture, out _firstVertexCurrent))
			{
				EcoTrace.TraceError("First vertex current could not be read");
			}
			EcoTrace.TraceVerbose("\tFirst vertex current {0}", _firstVertexCurrent);
			if (!double.TryParse( input[(int) EGpesIcwStructure.SecondVertexCurrent], NumberStyles.Any, CultureInfo.InvariantCulture, out _secondVertexCurrent))
			{
				EcoTrace.TraceError("Second vertex current could not be read");
			}
			EcoTrace.TraceVerbose("\tSecond vertex current {0}", _secondVertexCurrent);
			if (!double.TryParse(input[(int) EGpesIcwStructure.CurrentStep], NumberStyles.Any, CultureInfo.InvariantCulture, out _stepCurrent))
			{
				EcoTrace.TraceError("Step current could not be read");
			}
			EcoTrace.TraceVerbose("\tStep current {0}", _stepCurrent);
			if (!double.TryParse(input[(int) EGpesIcwStructure.ScanRateCurrent], NumberStyles.Any, CultureInfo.InvariantCulture, out _scanRateCurrent))
			{
				EcoTrace.TraceError("Scan rate current could not be read");
			}
			EcoTrace.TraceVerbose("\tScan rate current {0}", _scanRateCurrent);
			if (!double.TryParse(input[(int) EGpesIcwStructure.BeginCurrentLsv], NumberStyles.Any, CultureInfo.InvariantCulture, out _beginLsvCurrent))
			{
				EcoTrace.TraceError("Begin LSV current could not be read");
			}
			EcoTrace.TraceVerbose("\tBegin LSV current {0}", _beginLsvCurrent);
			if (!double.TryParse(input[(int) EGpesIcwStructure.EndCurrentLsv], NumberStyles.Any, CultureInfo.InvariantCulture, out _endLsvCurrent))
			{
				EcoTrace.TraceError("End LSV current could not be read");
			}
			EcoTrace.TraceVerbose("\tEnd LSV current {0}", _endLsvCurrent);
			int voltammMode;
		    if(!int.TryParse(input[(int) EGpesIcwStructure.VmMode],out voltammMode))
			{
				EcoTrace.TraceError("Voltammetry mode could not be read");
			}
			_vMode = (V_MODE) voltammMode;
			EcoTrace.TraceVerbose("\tVoltammetry mode {0}", _vMode);
			// hydroLsv is reused as the temporary for the fast-scan and 20 A booster switches that
			// follow.
			int hydroLsv;
		    if(!int.TryParse(input[(int) EGpesIcwStructure.HydordynamicLinearSweep], out hydroLsv))
			{
				EcoTrace.TraceError("Hydrodynamic LSV mode could not be read");
			}
			_hydrodynamicLSV = (hydroLsv == 1);
			EcoTrace.TraceVerbose("\tHydrodynamic LSV enabled {0}", _hydrodynamicLSV);
			if(!int.TryParse(input[(int) EGpesIcwStructure.FastScanModeOn], out hydroLsv))
			{
				EcoTrace.TraceError("Fast scan mode enabled could not be read");
			}
			_fastScan = (hydroLsv == 1);
			EcoTrace.TraceVerbose("\tFast scan mode enabled {0}", _fastScan);
			if (!int.TryParse(input[(int) EGpesIcwStructure.Booster20A], out hydroLsv))
			{
				EcoTrace.TraceError("Booster20A enabled could not be read");
			}
			// Needs both the booster flag parsed earlier and the value -1 here, so this line must
			// stay after the BoosterOnOff parse; booster 1 with -1 gives true, booster 0 with -1
			// gives false.
			_booster20A = Booster && (hydroLsv == -1);
			EcoTrace.TraceVerbose("\tBooster20A enabled {0}", _booster20A);
			// Checks the raw text of the line at index 222 instead of a parsed value; because Read
			// trimmed every line, only the substring match matters.
			if(input[222].Contains("i / A"))
			{
				EcoTrace.TraceVerbose("\tSecond signal probably contains current data");
				_currentDataHint = true;
			}
        }
		#endregion





		#region non public, non static methods which use only public methods
		/// <summary>
		/// In galvanostat mode this picks a range index from the programmed currents. A booster
		/// forces 0. Otherwise it starts from the truncated magnitude of log10 of the largest
		/// absolute current, lowers that while the current span divided by 10^-ret exceeds 6, adds
		/// one and clamps the result to 3..8. In potentiostat mode the index is left untouched.
		/// </summary>
		void DetermineCurrentRange()
		{
			if (M_Mode == M_MODE.GALVANOSTAT)
			{
			    if (Booster)
				{
					_currentRangeIndex = 0;
					return;
				}

				// Which currents count depends on V_Mode: the three CV points, or the two LSV end
				// points.
				double[] currents = V_Mode == V_MODE.CV ? new[] {_startCurrent, _firstVertexCurrent, _secondVertexCurrent} : new[] {_beginLsvCurrent, _endLsvCurrent};
				
				double iMax = currents.Max();
				double iMin = currents.Min();
				double iAbsmax = Math.Abs(iMax) > Math.Abs(iMin) ? Math.Abs(iMax) : Math.Abs(iMin);
				int ret;
				if (iAbsmax > 0)
				{
					// Math.Log10 is only defined for positive values, hence the guard. The cast
					// truncates toward zero: CV currents 0, 2e-4 and -5e-5 give iAbsmax 2e-4 and
					// log10 -3.70, so ret is 3. The span 2.5e-4 / 1e-3 = 0.25 skips the loop, and
					// the final index is 4.
					ret = Math.Abs((int)Math.Log10(iAbsmax));
				}
				else
				{
					// all zero revert back to standard algorithm
					ret = _selectedCurrentRangeIndex - 1;
				}
				// Each pass lowers ret by one, making 10^-ret ten times larger, until the span is
				// at most 6 of it. A span of 50 with ret 1 gives 500, then 50, then 5, stopping at
				// ret -1, which the +1 and clamping turn into 3.
				for (/* variable initialized before */; Math.Abs(iMax - iMin) / Math.Pow(10, -ret) > 6; ret--){}
				// When all currents are zero the span is 0, so the loop is skipped and this +1
				// restores the file's selected index, still clamped to 3..8.
				ret += 1;
				if (ret < 3)
				{
					ret = 3;
				}
				if (ret > 8)
				{
					ret = 8;
				}
				_currentRangeIndex = ret;
			}
		}

		/// <summary>
		/// Takes the min and max over the sweep end points for the current voltammetry mode
		/// together with the three conditioning potentials and the standby potential; when V_Mode
		/// is not CV, the LSV begin and end potentials replace the vertices.
		/// </summary>
		void CheckPotLimits()
		{
			double[] arrValues;
			if (_vMode == V_MODE.CV)
			{
				arrValues = new[] {FirstVertexPotential, SecondVertexPotential, FirstConditioningPotential, SecondConditioningPotential, ThirdConditioningPotential, StandbyPotential};
			}
			else
			{
				arrValues = new[] {BeginLsvPotential, EndLsvPotential, FirstConditioningPotential, SecondConditioningPotential, ThirdConditioningPotential, StandbyPotential};
			}
			_vMin = arrValues.Min();
			_vMax = arrValues.Max();
		}

		/// <summary>
		/// Calculates the Voltage Offset.
		/// </summary>
		void CalcVoltageOffset()
		{
			// Stays 0 outside potentiostat mode, or whenever both doubled limits lie within ±10.
			var offset = 0.0;
            if (M_Mode == M_MODE.POTENTIOSTAT)
			{
				// Called here rather than from Process, so VMin and VMax are updated only in
				// potentiostat mode.
				CheckPotLimits();
				var vMin = this.VMin;
				var vMax = this.VMax;
				var mvMin = vMin*2.0; // potentiostat max voltage
				var mvMax = vMax*2.0;
				const double overallLimitMax = 10.0;
				const double overallLimitMin = -10.0;
				// If either doubled limit is outside ±10, the offset is their midpoint, clamped to
				// ±10. VMin -6 and VMax 2 give -12 and 4; -12 is below -10, so the offset is (-12
				// + 4) / 2 = -4.
				if (mvMin < overallLimitMin || mvMax < overallLimitMin || mvMin > overallLimitMax || mvMax > overallLimitMax)
				{
					offset = (mvMin + mvMax) / 2.0;
					if (offset > overallLimitMax)
					{
						offset = overallLimitMax;
					}
					
					if (offset < overallLimitMin)
					{
						offset = overallLimitMin;
					}
				}
			}
			_voltageOffset = offset;
		}



		/// <summary>
		/// Runs only for CV with the CurrentIntegration subtech: scan rate divided by step for the
		/// active measurement mode, then doubled, so scan rate 0.1 and step 0.005 give 20 and then
		/// 40. Any other setup leaves the previous value, 0 on a fresh instance. A zero step yields
		/// infinity or NaN, because double division does not throw.
		/// </summary>
		void CalcCurrentIntegrationMultiplier()
		{
			if (ITechnique == ITechnique.CV && CV_SubTech == CV_SubTech.CurrentIntegration)
			{
				if (M_Mode == M_MODE.POTENTIOSTAT)
				{
					_currentIntegrationMultiplier = this._scanRate/this._stepPotential;
				}
				else
				{
					_currentIntegrationMultiplier = this._scanRateCurrent/this._stepCurrent;
				}
				_currentIntegrationMultiplier = _currentIntegrationMultiplier*2;
			}
		}

		/// <summary>
		/// Does any processing which might be needed after parsing the icw file.
		/// </summary>
		void Process()
		{
			// Process must follow Parse because each step reads fields Parse set; the three steps
			// write separate fields and read none of each other's results, so their order among
			// themselves does not change the outcome.
			CalcVoltageOffset();
			DetermineCurrentRange();
			CalcCurrentIntegrationMultiplier();
		}
		#endregion
		#endregion
		#region public non static methods

		/// <summary>
		/// Reads and parses the icw file in the specified path and extracts all serialized data.
		/// </summary>
		/// <param name="filename">name of the file.</param>
		public void Read(string filename)
		{
			// A missing file is only traced; ReadAllLines then throws, and the catch below traces
			// it as an IOException and rethrows it.
			if (!File.Exists(filename))
			{
				EcoTrace.TraceError("File {0} not found.", filename);
			}

			try
			{
				// Lines are decoded as UTF-7 and each one is trimmed, so Parse's indices are
				// zero-based line numbers and values arrive without surrounding whitespace.
				var lines = File.ReadAllLines(filename, Encoding.UTF7);
				lines = lines.Select(line => line.Trim()).ToArray();
				// Only IOException is caught below; parse-time exceptions such as an out-of-range
				// line index propagate without the warning trace.
				Parse(lines);
				Process();
			}
			catch (IOException e)
			{
				// Traced as a warning, then rethrown with its original stack.
				EcoTrace.TraceWarning(e.Message);
				throw;
			}
		}
		#endregion
		#endregion

	}
}
