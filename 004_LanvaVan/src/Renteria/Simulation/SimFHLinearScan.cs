/*
 * Simulates and validates one cyclic voltammetry linear scan step in a sequence, for both the
 * ADC164-based and the high-speed ADC variants of the command. OnSimulate writes the terminating
 * setpoint into the shared SimulatedData, and Validate checks the start value, vertices, scan
 * rate, point counts, instrument switch states and module presence, appending ResultInfo entries
 * and, when fix is true, changing the command's parameters in place. PostValidate runs after data
 * exists and uses analyzers on the captured current or channel 2 samples. The memory methods
 * estimate buffer usage from point counts, and each override finishes by calling the base
 * implementation.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Parameters;
using System.Windows.Forms;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Utils.Sequencer;
using System.Linq;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Simulation.Analyzers;
using LanvaVan.Utils;
using System.Windows.Automation.Peers;

namespace LanvaVan.Renteria.Simulation
{
	/// <summary>
	/// Wraps a CVLinearScan command; every member reaches the command through the CVLinearScan
	/// property, so the derived type of the command chooses which checks and memory formulas apply.
	/// </summary>
	public class SimFHLinearScan : SimFHSimulatorBase
	{
		#region Constructor
		public SimFHLinearScan(CVLinearScan fh)
			: base(fh)
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// Yields null when ExecCommand is not a CVLinearScan; the members below dereference it
		/// without a check.
		/// </summary>
		private CVLinearScan CVLinearScan
		{
			get { return ExecCommand as CVLinearScan; }
		}
		#endregion

		#region Functions
		/// <summary>
		/// The HEI module is added only for non-ADC164 variants and only once, so repeated
		/// collection leaves no duplicates in the list before the base adds its own modules.
		/// </summary>
		protected override void OnCollectInvolvedModules(List<HRenteriaModuleBase> modules)
		{
			if (!(CVLinearScan is CVLinearScanAdc164))
			{
				if (!modules.Contains(CVLinearScan.HEI))
				{
					modules.Add(CVLinearScan.HEI);
				}
			}

			base.OnCollectInvolvedModules(modules);
		}

		/// <summary>
		/// The termination mode decides which setpoint is stored: LastZeroCrossing takes StartValue
		/// and LastVertex takes UpperVertex. Any other mode throws NotImplementedException before
		/// anything is written. A missing parameter leaves AppliedDcValue as it was.
		/// </summary>
		protected override void OnSimulate(SimulatedData simulatorData)
		{
			HSetpointParameter start;

			switch (CVLinearScan.StopOnStartValueOrVertex)
			{
				case Scangen250.TerminationMode.LastZeroCrossing:
					start = GetSetpointParameter("StartValue");
					break;
				case Scangen250.TerminationMode.LastVertex:
					start = GetSetpointParameter("UpperVertex");
					break;
				default:
					throw new NotImplementedException("Unsupported Scangen250.TerminationMode");
			}
			if (start != null)
			{
				simulatorData[AppliedDcValue] = start.Value;
			}

			base.OnSimulate(simulatorData);
		}

		public override void Validate(SimulatedData simulatorData, bool fix)
		{
			// The setpoint calculator is forced to potentiostatic mode before any check, because
			// the later unit strings come from setpointCalculator.Mode and the setpoint limits are
			// read from this calculator.
			InstrumentSimulator instrumentSimulator = GetInstrumentSimulator(simulatorData);
			SetpointCalculator setpointCalculator = instrumentSimulator.GetSetpointSimulator(CVLinearScan.HEI, CVLinearScan);
			setpointCalculator.Mode = Mode.Potentiostatic;

			// This only reports a mode mismatch on the instrument; the calculator mode set above
			// is not reverted.
			if( !instrumentSimulator.GetSetValue_Check(CVLinearScan.HEI, "Mode", Mode.Potentiostatic))
			{
				string message = string.Format(Properties.Resource.Check_ModeNotSet, LanvaVan.Utils.EcoConvert.ConvertToString(Mode.Potentiostatic));
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, ExecCommand));
			}

			HSetpointParameter start = GetSetpointParameter("StartValue");
			if (!setpointCalculator.CanApply(setpointCalculator.MainSetpoint, start))
			{
				// When the start value cannot be applied but is fixable within the given
				// tolerances, the fixed value is computed either way and written back only when
				// fix is true.
				if (setpointCalculator.CanFix(setpointCalculator.MainSetpoint, start, 0.00229, 3))
				{
					double value = setpointCalculator.Fix(setpointCalculator.MainSetpoint, start);
					if (fix)
					{
						CVLinearScan.StartValue = value;
					}
				}
				else
				{
					// The message shows the nearest limit: the minimum setpoint, unless the start
					// value lies above that minimum, in which case the maximum setpoint is shown.
					double value = setpointCalculator.GetMinimumSetpoint(start.RelativeTo);
					if (CVLinearScan.StartValue > value)
					{
						value = setpointCalculator.GetMaximumSetpoint(start.RelativeTo);
					}
					string message = string.Format(Properties.Resource.ValidationStringCV_CannotApplyStartValue,
						SI.GetSIString(CVLinearScan.StartValue, ModeTypeConverter.ToUnit(setpointCalculator.Mode), 1),
						SI.GetSIString(value, ModeTypeConverter.ToUnit(setpointCalculator.Mode), 1, 3));
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, CVLinearScan));
				}
			}

			HSetpointParameter upperVertex = GetSetpointParameter("UpperVertex");
			HSetpointParameter lowerVertex = GetSetpointParameter("LowerVertex");
			// The vertices are compared as absolute setpoints, so a pair with different references
			// can be swapped even when the raw numbers look ordered.
			if (setpointCalculator.GetAbsoluteSetpoint(upperVertex) < setpointCalculator.GetAbsoluteSetpoint(lowerVertex))
			{
				if (fix)
				{
					// Value and reference are swapped together so each vertex keeps a consistent
					// pairing; swapping only the values would attach the wrong reference to each.
					double upperVertexValue = upperVertex.ValueAsDouble;
					SetpointReference upperVertexReference = upperVertex.RelativeTo;
					upperVertex.ValueAsDouble = lowerVertex.ValueAsDouble;
					upperVertex.RelativeTo = lowerVertex.RelativeTo;
					lowerVertex.ValueAsDouble = upperVertexValue;
					lowerVertex.RelativeTo = upperVertexReference;
				}
				else
				{
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Properties.Resource.ValidationStringCV_VerticesSwapped, CVLinearScan));
				}
			}

			// A reference to the open circuit potential needs an earlier reference determination
			// entry in the simulated data; without that key an error is added.
			if ((start.RelativeTo == SetpointReference.OpenCircuitPotential || upperVertex.RelativeTo == SetpointReference.OpenCircuitPotential
					|| lowerVertex.RelativeTo == SetpointReference.OpenCircuitPotential) && !simulatorData.ContainsKey("FHRefDetermination"))
			{
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Properties.Resource.ValidationStringNoOcpCommand, ExecCommand));
			}


			// The upper vertex may not exceed the start plus 4.9978, capped at 9.9976 absolute.
			// Example: start 1.0 gives limit 5.9978, and an upper vertex of 6.5 gives a difference
			// of 0.5022.
			double vertexDifference = setpointCalculator.GetAbsoluteSetpoint(upperVertex) - Math.Min(setpointCalculator.GetAbsoluteSetpoint(start) + 4.9978, 9.9976);
			if (vertexDifference > 0.0)
			{
				// The fix applies only when the corrected vertex is within 3% of the current
				// value. In the example, if the vertex value equals its absolute setpoint, 0.5022
				// / 5.9978 is about 8.4%, so an error is reported instead.
				if (fix && IsWithinPercentageDiff(CVLinearScan.UpperVertex, CVLinearScan.UpperVertex - vertexDifference, 3, 0.01))
				{
					CVLinearScan.UpperVertex = CVLinearScan.UpperVertex - vertexDifference; 
				}
				else
				{
					string message = string.Format(Properties.Resource.ValidationStringCV_CannotApplyUpperVertex, 
						SI.GetSIString(CVLinearScan.UpperVertex, ModeTypeConverter.ToUnit(setpointCalculator.Mode), 1),
						SI.GetSIString(CVLinearScan.UpperVertex - vertexDifference, ModeTypeConverter.ToUnit(setpointCalculator.Mode), 1));
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, CVLinearScan));
				}
			}

			// Mirror of the upper check: the lower vertex may not fall below the start minus 5,
			// floored at -10. A negative difference means it does, and subtracting that difference
			// raises the vertex to the limit.
			vertexDifference = setpointCalculator.GetAbsoluteSetpoint(lowerVertex) - Math.Max(setpointCalculator.GetAbsoluteSetpoint(start) - 5, -10.0);
			if (vertexDifference < 0.0)
			{
				if (fix && IsWithinPercentageDiff(CVLinearScan.LowerVertex, CVLinearScan.LowerVertex - vertexDifference, 3, 0.01))
				{
					CVLinearScan.LowerVertex = CVLinearScan.LowerVertex - vertexDifference; 
				}
				else
				{
					string message = string.Format(Properties.Resource.ValidationStringCV_CannotApplyLowerVertex, 
						SI.GetSIString(CVLinearScan.LowerVertex, ModeTypeConverter.ToUnit(setpointCalculator.Mode), 1),
						SI.GetSIString(CVLinearScan.LowerVertex - vertexDifference, ModeTypeConverter.ToUnit(setpointCalculator.Mode), 1));
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, CVLinearScan));
				}
			}

			// Vertices closer than 0.02 in absolute terms are always an error; no fix is
			// attempted.
			if (Math.Abs(setpointCalculator.GetAbsoluteSetpoint(upperVertex) - setpointCalculator.GetAbsoluteSetpoint(lowerVertex)) < 0.02)
			{
				string message = string.Format(Properties.Resource.ValidationStringCV_VerticesTooClose, 0.02);
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, CVLinearScan));
			}

			if (setpointCalculator.GetAbsoluteSetpoint(start) < setpointCalculator.GetAbsoluteSetpoint(lowerVertex) || 
				setpointCalculator.GetAbsoluteSetpoint(start) > setpointCalculator.GetAbsoluteSetpoint(upperVertex))
			{
				// A start value outside the vertex range is moved by the absolute gap to the
				// nearest vertex, so it lands exactly on that vertex when fix is true.
				if (fix && setpointCalculator.GetAbsoluteSetpoint(start) < setpointCalculator.GetAbsoluteSetpoint(lowerVertex))
				{
					vertexDifference = Math.Abs(setpointCalculator.GetAbsoluteSetpoint(start) - setpointCalculator.GetAbsoluteSetpoint(lowerVertex));
					CVLinearScan.StartValue = CVLinearScan.StartValue + vertexDifference;
				}
				else if (fix && setpointCalculator.GetAbsoluteSetpoint(start) > setpointCalculator.GetAbsoluteSetpoint(upperVertex))
				{
					vertexDifference = Math.Abs(setpointCalculator.GetAbsoluteSetpoint(start) - setpointCalculator.GetAbsoluteSetpoint(upperVertex));
					CVLinearScan.StartValue = CVLinearScan.StartValue - vertexDifference;
				}
				else
				{
					// The vertex limits are converted to the start value's own reference so that
					// the message shows numbers the user can compare directly with the start
					// value.
					double lowerVertexRelativeValue = setpointCalculator.GetRelativeSetpoint(setpointCalculator.GetAbsoluteSetpoint(lowerVertex), start.RelativeTo);
					double upperVertexRelativeValue = setpointCalculator.GetRelativeSetpoint(setpointCalculator.GetAbsoluteSetpoint(upperVertex), start.RelativeTo);

					string message = string.Format(Properties.Resource.ValidationStringCVStartValueNotBetweenVertices, lowerVertexRelativeValue, upperVertexRelativeValue);
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, CVLinearScan));
				}
			}

			// A start at or above the upper vertex cannot scan up, and a start at or below the
			// lower vertex cannot scan down. The fix reverses the initial direction.
			if ((setpointCalculator.GetAbsoluteSetpoint(start) >= setpointCalculator.GetAbsoluteSetpoint(upperVertex) && CVLinearScan.InitialDirection == Scangen.ScangenDirection.Up) ||
				(setpointCalculator.GetAbsoluteSetpoint(start) <= setpointCalculator.GetAbsoluteSetpoint(lowerVertex) && CVLinearScan.InitialDirection == Scangen.ScangenDirection.Down))
			{
				if (fix && setpointCalculator.GetAbsoluteSetpoint(start) >= setpointCalculator.GetAbsoluteSetpoint(upperVertex) && CVLinearScan.InitialDirection == Scangen.ScangenDirection.Up)
				{
					CVLinearScan.InitialDirection = Scangen.ScangenDirection.Down;
				}
				else if (fix && setpointCalculator.GetAbsoluteSetpoint(start) <= setpointCalculator.GetAbsoluteSetpoint(lowerVertex) && CVLinearScan.InitialDirection == Scangen.ScangenDirection.Down)
				{
					CVLinearScan.InitialDirection = Scangen.ScangenDirection.Up;
				}
				else
				{
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Properties.Resource.ValidationStringCVIncorrectInitialDirection, CVLinearScan));
				}
			}

			// E40-378
			// Originally the max. allowed number of points was 200.000.000 points, but due to performance issues it was lowered to 1.000.000 points on safety.
			if (CVLinearScan.CalculatedNrOfPoints > 1000000)
			{
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Properties.Resource.ValidationStringTooManyDatapointsNeeded, CVLinearScan));
			}

			// The limit depends on the scan generator type: 250000 for HScangen250, otherwise
			// 10000. Example: 10250 is 2.5% above 10000, so with fix it is clamped to 10000.
			double maxScanRate =  (CVLinearScan.HScangen is HScangen250) ? 250000 : 10000;
			if (CVLinearScan.ScanRate > maxScanRate)
			{
				if (fix && IsWithinPercentageDiff(CVLinearScan.ScanRate, maxScanRate, 3, 0))
				{
					CVLinearScan.ScanRate = maxScanRate;
				}
				else
				{
					string message = string.Format(Properties.Resource.ValidationStringScanRateTooHigh, CVLinearScan.HScangen.GetRenteriaModuleProperties().GetDisplayName(), maxScanRate);
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, CVLinearScan));
				}
			}

			// Rates below 0.01 are raised only within 3%; 0.0098 is 2% low and becomes 0.01, while
			// 0.009 is reported.
			if (CVLinearScan.ScanRate < 0.01)
			{
				if (fix && IsWithinPercentageDiff(CVLinearScan.ScanRate, 0.01, 3, 0))
				{
					CVLinearScan.ScanRate = 0.01;
				}
				else
				{
					string message = string.Format(Properties.Resource.ValidationStringScanRateTooLow, CVLinearScan.HScangen.GetRenteriaModuleProperties().GetDisplayName(), 0.01);
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, CVLinearScan));
				}
			}

			// The ADC164 variant checks sampler and options settings and reconfigures its AD mean
			// times before the sample time is compared with the scan rate and step value.
			if (CVLinearScan is CVLinearScanAdc164)
			{
				simulatorData.ResultInfoList.AddRange(CheckEcnCellOnOff(instrumentSimulator, CVLinearScan.HEI, ((CVLinearScanAdc164)CVLinearScan).Sampler));
				simulatorData.ResultInfoList.AddRange(CheckAcrWithBoosterRange(instrumentSimulator, CVLinearScan.HEI, ((CVLinearScanAdc164)CVLinearScan).Options));
				simulatorData.ResultInfoList.AddRange(CheckModuleSettings(instrumentSimulator, ((CVLinearScanAdc164)CVLinearScan).Sampler, ((CVLinearScanAdc164)CVLinearScan).Options, CVLinearScan.IntervalTime, 0d));

				((CVLinearScanAdc164)CVLinearScan).ConfigureADMeanTimes();
		        simulatorData.ResultInfoList.AddRange(ValidateSampleTimeWithScanRate(CVLinearScan.IntervalTime, 40 * 1e-6 /*40uSec is selected by E40-264*/, CVLinearScan.ScanRate,
		            CVLinearScan.StepValue, "V"));
                simulatorData.ResultInfoList.AddRange(ValidateNoBoosterWhenAutoCR());
				// A warning is added when no sampled property has the display name "WE(1)."
				// followed by the raw potential resource string.
				if (!((CVLinearScanAdc164)CVLinearScan).Sampler.CollectProperties().Any(property => property.GetDisplayName() == "WE(1)." + Properties.Resource.RawPotential))
				{
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Properties.Resource.ValidationStringCV_NoPotentialSampled, CVLinearScan));
				}
			}
			else
			{																				  
				// Non-ADC164 variants instead check that the cell and manual cell switch are on
				// and run the module settings check without sampler or options.
				if (!instrumentSimulator.GetSetValue_Check(CVLinearScan.HEI, "Cell", OnOff.On))
				{
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Properties.Resource.Check_CellIsOff, ExecCommand));
				}
				if (!instrumentSimulator.GetSetValue_Check(CVLinearScan.HEI, "ManualCellswitch", OnOff.On))
				{
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Properties.Resource.Check_ManualCellswitchIsOff, ExecCommand));
				}
				simulatorData.ResultInfoList.AddRange(CheckModuleSettings(instrumentSimulator, null, null, CVLinearScan.IntervalTime, 0d));
			}

			// Scan generator output must be on, which is an error otherwise; DSG and external
			// inputs being on only give warnings.
			if (!instrumentSimulator.GetSetValue_Check(CVLinearScan.HEI, "E_Scangen", OnOff.On))
			{
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Properties.Resource.Check_EScangenIsOff, ExecCommand));
			}
			if (!instrumentSimulator.GetSetValue_Check(CVLinearScan.HEI, "E_Dsg", OnOff.Off))
			{
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Properties.Resource.Check_EDsgIsOn, ExecCommand));
			}
			if (!instrumentSimulator.GetSetValue_Check(CVLinearScan.HEI, "E_Extern", OnOff.Off))
			{
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Properties.Resource.Check_EExternIsOn, ExecCommand));
			}

			// The module presence checks below, and the FRA checks later, run only when a
			// TheRenteria instance is found for the simulated instrument.
			TheRenteria renteria = TheRenteria.FindInstance(instrumentSimulator.Instrument);
			if (renteria != null)
			{

				if (renteria.CollectModules<HScangen>().Count == 0)
				{
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Properties.Resource.ValidationStringNoScangenFound, ExecCommand));
				}

				if (CVLinearScan is CVLinearScanAdcHs)
				{
					List<HAdc750> adcHsModules = renteria.CollectModules<HAdc750>();
					// An ADC750 list that is empty or holds only surrogate modules counts as no
					// high-speed ADC.
					if( adcHsModules.Count == 0 ||  adcHsModules.All(adc => adc.IsSurrogate))
					{
						simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Properties.Resource.ValidationStringNoAdcHsFound, ExecCommand));
					}
				}
			}


			if (CVLinearScan.HEI != null)
			{
				// E40-226
				simulatorData.ResultInfoList.AddRange(ValidateBoosterManualCellswitch(CVLinearScan.HEI.HBooster));
			}

			// The high-speed variant compares the calculated point count with the ADC memory:
			// above it is an error, and above 500000 but within memory is a warning.
			if (CVLinearScan is CVLinearScanAdcHs)
			{
				HighSpeedAdc highSpeedAdc = ((CVLinearScanAdcHs)CVLinearScan).HighSpeedAdc;
				if (highSpeedAdc != null)
				{
					simulatorData.ResultInfoList.AddRange(ValidateModuleInteroperability(CVLinearScan.HEI, highSpeedAdc));

					int maxPointsMemory = highSpeedAdc.MaxPointsMemory;
					if (CVLinearScan.CalculatedNrOfPoints > maxPointsMemory)
					{
						simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Properties.Resource.Check_TooManyDatapoints,
							maxPointsMemory), ExecCommand));
					}
					else if (CVLinearScan.CalculatedNrOfPoints > 500000)
					{
						simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, string.Format(Properties.Resource.Check_WarningManyDatapoints,
							maxPointsMemory), ExecCommand));
					}
				}
			}
			else
			{
				// Any command that is not the high-speed variant is treated as ADC164 here. With
				// static host buffers the global buffer size is recalculated unless overridden,
				// and each property buffer is then validated against that size.
				CVLinearScanAdc164 cvLinearScanADC164 = CVLinearScan as CVLinearScanAdc164;
				if (!cvLinearScanADC164.UseDynamicHostBuffers)
				{
					if (!cvLinearScanADC164.GlobalBufferSizeOverride)
					{
						cvLinearScanADC164.GlobalBufferSize = cvLinearScanADC164.CalculatedNrOfPointsInDatabuffer;
					}

					int nrOfPoints = cvLinearScanADC164.GlobalBufferSize;
					int maxBufferSize = cvLinearScanADC164.PropertyBufferContainer.CalculateMaxNrOfElements(2);

					foreach (HPropertyBuffer buffer in cvLinearScanADC164.PropertyBufferContainer.HPropertyBufferCollection)
					{
						simulatorData.ResultInfoList.AddRange(ValidateBufferParameter(buffer.BufferParameter, nrOfPoints, maxBufferSize));
					}
				}
			}

			simulatorData.ResultInfoList.AddRange(ValidateModuleInteroperability(CVLinearScan.HEI, CVLinearScan.HScangen));


			// For HScangen250 each vertex must lie at least MinVoltageDiff from the start value.
			// The message carries the highest scan rate that the actual distance would allow.
			if (CVLinearScan.HScangen is HScangen250)
			{
				double maxScanrate;
				double minVoltageDiff;

				if (!CheckMinimumDiff(CVLinearScan.StartValue, CVLinearScan.UpperVertex, out maxScanrate, out minVoltageDiff))
				{
					string message = string.Format(Properties.Resource.Check_ErrorCVLinearScanUpperVertexTooClose, maxScanrate, minVoltageDiff);
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, ExecCommand));
				}
				if (!CheckMinimumDiff(CVLinearScan.StartValue, CVLinearScan.LowerVertex, out maxScanrate, out minVoltageDiff))
				{
					string message = string.Format(Properties.Resource.Check_ErrorCVLinearScanLowerVertexTooClose, maxScanrate, minVoltageDiff);
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, ExecCommand));
				}
			}
			else if (CVLinearScan.HScangen != null && CVLinearScan.StopOnStartValueOrVertex == Scangen250.TerminationMode.LastZeroCrossing)
			{
				string message = string.Format(Properties.Resource.Check_ErrorCVLinearScanStopOnZeroCrossing,  CVLinearScan.HScangen.GetRenteriaModuleProperties().GetDisplayName());
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, ExecCommand));
			}


			if (renteria != null)
			{
				foreach (HFra2 hFra in renteria.CollectModules<HFra2>())
				{
					simulatorData.ResultInfoList.AddRange(ValidateFraOff(instrumentSimulator, hFra));
				}
			}

			// At least one stop crossing is needed; with fix a lower count becomes 1.
			if (CVLinearScan.NumberOfStopCrossings < 1)
			{
				if (fix)
				{
					 CVLinearScan.NumberOfStopCrossings = 1;
				}
				else
				{
					 simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Properties.Resource. ValidationStringCVStopCrossingsTooSmall , CVLinearScan));
				}
				
			}
			
			// The base validation runs last, after all fixes above have been applied to the
			// command.
			base.Validate(simulatorData, fix);

		}

		/// <summary>
		/// Both out values are always set, whatever the result. The check passes when the
		/// start-to-vertex distance reaches the scan rate times 2.4e-07.
		/// </summary>
		private bool CheckMinimumDiff(double start, double vertex, out double maxScanrate, out double minVoltageDiff)
		{
			double voltageDiff = Math.Abs(vertex - start);
			minVoltageDiff = MinVoltageDiff(CVLinearScan.ScanRate);
			maxScanrate = MaxScanrate(voltageDiff);
			return voltageDiff >= minVoltageDiff;
		}
		/// <summary>
		/// Example: a scan rate of 250000 requires at least 0.06 between the start value and each
		/// vertex.
		/// </summary>
		private double MinVoltageDiff(double scanRate)
		{
			return scanRate * 2.4e-07;
		}
		/// <summary>
		/// Inverse of MinVoltageDiff: a distance of 0.03 allows at most 125000.
		/// </summary>
		private double MaxScanrate(double voltageDiff)
		{
			return voltageDiff / 2.4e-07;
		}

		/// <summary>
		/// Compares the relative deviation with maxPercentage as a percentage of required. Example:
		/// actual 10200 against required 10000 is 2%, within 3%, so true. Delta is used only when
		/// required is zero, where actual must lie within plus or minus delta of zero.
		/// </summary>
		private static bool IsWithinPercentageDiff(double actual, double required, double maxPercentage, double delta)
		{
			if (required == 0.0)
			{
				// Only delta is takes into account in this case.
				return IsWithin(actual, delta * -1, delta);
			}

			// Positivity is guaranteed by the abs.
			var diff = Math.Abs(actual - required);
			if (diff * 100 / Math.Abs(required) > maxPercentage)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Both bounds are inclusive, so a value equal to min or max is within.
		/// </summary>
		private static bool IsWithin(double value, double min, double max)
		{
			if (value > max)
			{
				return false;
			}
			if (value < min)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Runs after simulated data exists. For ADC164 the raw current samples go to an underload
		/// analyzer, and an improve-current-range result adds an information entry.
		/// </summary>
		public override void PostValidate(SimulatedData simulatorData)
		{
			if (CVLinearScan is CVLinearScanAdc164)
			{
                CVLinearScanAdc164 fh = (CVLinearScanAdc164)CVLinearScan;
                HProperty currentProperty = fh.HEI.HRawPropertyCurrent;
                if (fh.PropertyBufferContainer.PropertyCommandParameterDictionary.ContainsKey(currentProperty))
                {
                    ICommandParameter data = fh.PropertyBufferContainer.PropertyCommandParameterDictionary[currentProperty];
                    // The analyzer window is the interval time minus the sampler duration divided
                    // by 1,000,000.
                    UnderloadAnalyzer underloadAnalyzer = new UnderloadAnalyzer(fh.IntervalTime - Convert.ToDouble(fh.Sampler.Duration) / 1000000, fh.HEI);
                    var underloadResult = underloadAnalyzer.Analyze(data.Value as IList<Adc164RawCrSample>);
                    if (underloadResult == UnderloadAnalyzer.UnderloadStatus.UnderloadImproveCr)
                    {
                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Information, Properties.Resource.ValidationStringUnderload_ImproveCR, fh));
                    }
                }

				// A missing or non-integer index value is treated as empty, which makes maxIndex
				// 0, so any positive point count then triggers the overrun warning.
				var indices = fh.CommandParameters13["Index"].Value as IEnumerable<int> ?? Enumerable.Empty<int>();
				int maxIndex = indices.Any() ? indices.Max() : 0;

				if (fh.NrOfDataPoints > (ulong)maxIndex)
				{
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Properties.Resource.ValidationString_BufferOverrun, fh));
				}
			}
			else if (CVLinearScan is CVLinearScanAdcHs)
			{
				CVLinearScanAdcHs fh = (CVLinearScanAdcHs)CVLinearScan;
				// For the high-speed variant, channel 2 data is analyzed only when its user
				// channel is External. It is checked for overload with the gain, the converter,
				// the measured current range and the maximum AD word, and then for underload.
				if (fh.HighSpeedAdcSettings.GetGainChannel2Selector().UserChannel == GainChannelSelector.Channel2SelectUser.External)
				{
					ICommandParameter data = fh.CommandParameters13["Channel2"];
					var gain = fh.HighSpeedAdcSettings.GetGainChannel2Selector().UserGain;
					var converter = fh.HighSpeedAdc.GetSettingsConverter().HighSpeedVoltageConverter_Channel2(fh.HighSpeedAdcSettings.Channel2Gain, fh.HighSpeedAdcSettings.Channel2Selection);
					var current = fh.MeasuredAtCurrentRange;

					var overloadAnalyzer = new OverloadAnalyzer(fh.HEI, 1, fh);
					simulatorData.ResultInfoList.AddRange(overloadAnalyzer.Analyze(data.Value as List<double>, converter, current, gain, fh.HighSpeedAdc.MaxAdWord));

					var underLoadAnalyzer = new UnderloadAnalyzer();
					var underLoadAnalyzerResult = underLoadAnalyzer.Analyze(data.Value as List<double>, current);
					if (underLoadAnalyzerResult == UnderloadAnalyzer.UnderloadStatus.UnderloadImproveCr)
					{
						simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Information, Properties.Resource.ValidationStringUnderload_ImproveCR, fh));
					}
				}
			}

			base.PostValidate(simulatorData);
		}

		/// <summary>
		/// Non-ADC164 commands report zero. Otherwise the result is the buffer count times the
		/// calculated points, capped at the maximum element count computed for the USB_IF030
		/// processor.
		/// </summary>
		public override int GetInstrumentMemoryUsage(ProcessorType processor = ProcessorType.USB_IF030)
		{
			var linearScan = CVLinearScan as CVLinearScanAdc164;
			if (linearScan == null)
			{
				return 0;
			}

			return linearScan.PropertyBufferContainer.HPropertyBufferCollection.Count *
			       Math.Min(linearScan.CalculatedNrOfPointsInDatabuffer,
			                linearScan.PropertyBufferContainer.CalculateMaxNrOfElements(2, ProcessorType.USB_IF030));
		}

		/// <summary>
		/// Adds 8 bytes per point of the largest global buffer for ADC164. For other variants it
		/// adds 32 bytes per calculated point, so 1000 points add 32000 bytes to the base
		/// footprint.
		/// </summary>
		protected override ulong GetMemoryFootPrint()
		{
			var base_total = base.GetMemoryFootPrint();
			var cv = CVLinearScan as CVLinearScanAdc164;
			if (cv != null)
			{
				var maxPoints = (ulong)cv.PropertyBufferContainers.Max(pbc => pbc.GlobalBufferSize);
				base_total += 4 /*bytes*/ * maxPoints; // buffer for index data
				base_total += 4 /*bytes*/ * maxPoints; // buffer for scanrate data
			}
			else
			{
				var points = (ulong)CVLinearScan.CalculatedNrOfPoints;
				base_total += 4 /*bytes*/ * points; // x-axis buffer
				base_total += 4 /*bytes*/ * points; // y-axis buffer
				base_total += 8 /*bytes*/ * points; // databuffer Current
				base_total += 8 /*bytes*/ * points; // databuffer Potential
				base_total += 8 /*bytes*/ * points; // databuffer Index

			}
			return base_total;
		}
		#endregion
	}
}
