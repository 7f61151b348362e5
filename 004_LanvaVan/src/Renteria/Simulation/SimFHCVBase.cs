/*
 * Checks a cyclic voltammetry command against a simulated instrument before it runs. When fix is
 * true it also corrects some command values in place. Validate gets the instrument simulator and a
 * setpoint calculator, sets the calculator's mode from the command, and runs ValidateSetpoints for
 * vertex order, step size, reachability, open-circuit references, vertex spacing and stop value.
 * It then runs sampler, module, buffer and alpha checks and ends with base.Validate. Findings go
 * into simulatorData.ResultInfoList as errors or warnings. Subclasses add their own checks through
 * OnValidate, and PostValidate, GetInstrumentMemoryUsage and GetMemoryFootPrint cover the data
 * count and buffer memory estimates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Utils;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Renteria.AutolabHardware;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Properties;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Simulation
{
	/// <summary>
	/// Shared simulator for cyclic voltammetry commands; concrete subclasses only have to supply
	/// OnValidate.
	/// </summary>
	public abstract class SimFHCVBase : SimFHSimulatorBase
	{
		/// <summary>
		/// Hook for subclass checks. Validate calls it after the data point count checks and before
		/// the E_Dsg, E_Extern and E_Scangen warnings, so earlier fixes are already applied when it
		/// runs.
		/// </summary>
		protected abstract void OnValidate(SimulatedData simulatorData);

		protected SimFHCVBase(FHCyclicVoltammetry2 fh)
			: base(fh)
		{
		}

        /// <summary>
        /// Uses an "as" cast, so it yields null when ExecCommand is not an FHCyclicVoltammetry2,
        /// and every member access through it would then throw.
        /// </summary>
        protected FHCyclicVoltammetry2 FHCyclicVoltammetry2
        {
            get { return ExecCommand as FHCyclicVoltammetry2; }
        }

        /// <summary>
        /// Stores the "Stop value" parameter under AppliedDcValue before the base simulation runs,
        /// so the simulated DC value after this command is the scan's stop value.
        /// </summary>
        protected override void OnSimulate(SimulatedData simulatorData)
        {
            HSetpointParameter param = GetSetpointParameter("Stop value");
            simulatorData[AppliedDcValue] = param.Value;
            base.OnSimulate(simulatorData);
        }

        protected virtual void ValidateSetpoints(SimulatedData simulatorData, SetpointCalculator setpointSimulator, bool fix)
		{
			// Works out which setpoint of the interface the command drives. If none is found, one
			// error is reported and the method returns at the null check below, because every
			// later check needs heiSetpoint. If one is found under a different corresponding
			// setpoint, the command input is rewritten even when fix is false.
			Setpoint heiSetpoint = setpointSimulator.FindHEISetpoint(FHCyclicVoltammetry2.SetpointInput);
			if (heiSetpoint == null)
			{
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationString_HEISetpointNotFound, FHCyclicVoltammetry2));
			}
			else if (FHCyclicVoltammetry2.SetpointInput != heiSetpoint.CorrespondingSetpoint)
			{
				FHCyclicVoltammetry2.SetpointInput = heiSetpoint.CorrespondingSetpoint;
			}

			if (heiSetpoint == null)
				return;

			// Vertices
			HSetpointParameter upperParam = GetSetpointParameter("Upper vertex");
			HSetpointParameter lowerParam = GetSetpointParameter("Lower vertex");
			// Compares the vertices after each is resolved against its own reference. A fix swaps
			// both the value and the reference, so each vertex keeps its own reference; for
			// example, upper 0.1 and lower 0.3 on the same reference become upper 0.3 and lower
			// 0.1.
			if (setpointSimulator.GetAbsoluteSetpoint(upperParam) < setpointSimulator.GetAbsoluteSetpoint(lowerParam))
			{
				if (fix)
				{
					double tempValue = lowerParam.ValueAsDouble;
					SetpointReference tempRef = lowerParam.RelativeTo;
					lowerParam.ValueAsDouble = upperParam.ValueAsDouble;
					lowerParam.RelativeTo = upperParam.RelativeTo;
					upperParam.ValueAsDouble = tempValue;
					upperParam.RelativeTo = tempRef;
				}
				else
				{
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationStringCV_VerticesSwapped, FHCyclicVoltammetry2));
				}
			}

			double smallestStep = setpointSimulator.GetSmallestStep(heiSetpoint);
			// Allows a 3% margin on the step size. With a smallest step of 0.15 mV, a step of
			// 0.146 mV gives 0.15038 and passes, while 0.145 mV gives 0.14935 and is reported.
			// This case is only reported and never fixed.
			if (Math.Abs(FHCyclicVoltammetry2.Step * 1.03) < smallestStep)
			{
				string errorMessage = string.Format(Resource.ValidationStringCV_StepTooSmal,
					SI.GetSIString(FHCyclicVoltammetry2.Step, ModeTypeConverter.ToUnit(setpointSimulator.Mode), 1),
					SI.GetSIString(smallestStep, ModeTypeConverter.ToUnit(setpointSimulator.Mode), 1, 3));

				simulatorData.ResultInfoList.Add((new ResultInfo(ResultInfo.ResultLevel.Error, errorMessage, ExecCommand)));
			}

            // Counts how many of start, upper vertex, lower vertex and stop value refer to the
            // open-circuit potential. Any nonzero count needs an "FHRefDetermination" entry in
            // simulatorData.
            int OCPCounter = 0;

			// Set to false when a value can neither be applied nor fixed but CanReach accepts it.
			// Those cases produce one combined error after the lower vertex instead of one error
			// per value.
			bool stepsPossible = true;

			// Start value
			HSetpointParameter param = GetSetpointParameter("Start value");
            if (param.RelativeTo == SetpointReference.OpenCircuitPotential) OCPCounter++;
			// Each value goes through the same cascade: CanApply, then CanFix, then CanReach, then
			// a range error. Fix always computes the corrected value, but only writes it to the
			// command when fix is true.
			if (!(setpointSimulator.CanApply(heiSetpoint, param)))
			{
				if (setpointSimulator.CanFix(heiSetpoint, param, 2.29E-3, 3))
				{
					double fixedValue = setpointSimulator.Fix(heiSetpoint, param);
					if (fix)
					{
						FHCyclicVoltammetry2.StartValue = fixedValue;
					}
				}
				else if (setpointSimulator.CanReach(param))
				{
					stepsPossible = false;
				}
				else
				{
					// Chooses which limit the message quotes. With a minimum of -10 and a maximum
					// of 10, a value of -12 quotes the minimum, and a value of 12 is above the
					// minimum so the maximum is quoted.
					double maximum = setpointSimulator.GetMinimumSetpoint(param.RelativeTo);
					if (param.ValueAsDouble > maximum)
						maximum = setpointSimulator.GetMaximumSetpoint(param.RelativeTo);

					string errorMessage = string.Format(Resource.ValidationStringCV_CannotApplyStartValue, SI.GetSIString(param.ValueAsDouble, ModeTypeConverter.ToUnit(setpointSimulator.Mode), 1), SI.GetSIString(maximum, ModeTypeConverter.ToUnit(setpointSimulator.Mode), 1, 3));
					simulatorData.ResultInfoList.Add((new ResultInfo(ResultInfo.ResultLevel.Error, errorMessage, ExecCommand)));
				}
			}

			// Upper vertex
			param = GetSetpointParameter("Upper vertex");
            if (param.RelativeTo == SetpointReference.OpenCircuitPotential) OCPCounter++;
			// Stays true unless the vertex itself can be neither applied nor fixed. In that case
			// the check one step beyond the vertex is skipped.
			bool relativeValueApplicable = true;
			if (!setpointSimulator.CanApply(heiSetpoint, param))
			{
				if (setpointSimulator.CanFix(heiSetpoint, param, 2.29E-3, 3))
				{
					double fixedValue = setpointSimulator.Fix(heiSetpoint, param);
					if (fix)
					{
						FHCyclicVoltammetry2.UpperVertex = fixedValue;
					}
				}
				else
				{
					relativeValueApplicable = false;
					if (setpointSimulator.CanReach(param))
					{
						stepsPossible = false;
					}
					else
					{
						string errorMessage = string.Format(Resource.ValidationStringCV_CannotApplyUpperVertex, SI.GetSIString(param.ValueAsDouble, ModeTypeConverter.ToUnit(setpointSimulator.Mode), 1), SI.GetSIString(setpointSimulator.GetMaximumSetpoint(param.RelativeTo), ModeTypeConverter.ToUnit(setpointSimulator.Mode), 1, 3));
						simulatorData.ResultInfoList.Add((new ResultInfo(ResultInfo.ResultLevel.Error, errorMessage, ExecCommand)));
					}
				}
			}
			if (relativeValueApplicable)
			{
				// Tests the point one step magnitude above the upper vertex, on the same
				// reference. A fixable result is moved back down by the step; for example, vertex
				// 1.0, step 0.01 and a fixed point of 1.005 give a new vertex of 0.995.
				param = new HSetpointParameter(param.ValueAsDouble + Math.Abs(FHCyclicVoltammetry2.Step), param.RelativeTo);
				if (!setpointSimulator.CanApply(heiSetpoint, param))
				{
					if (setpointSimulator.CanFix(heiSetpoint, param, 2.29E-3, 3))
					{
						double fixedValue = setpointSimulator.Fix(heiSetpoint, param);
						fixedValue = fixedValue - Math.Abs(FHCyclicVoltammetry2.Step);
						if (fix)
						{
							FHCyclicVoltammetry2.UpperVertex = fixedValue;
						}
					}
					else
					{
						if (setpointSimulator.CanReach(param))
						{
							stepsPossible = false;
						}
						else
						{
							// The message quotes the highest usable vertex (maximum minus step)
							// and the gap between the maximum and the command's current upper
							// vertex.
							double maximum = setpointSimulator.GetMaximumSetpoint(param.RelativeTo) - Math.Abs(FHCyclicVoltammetry2.Step);
							double upperRefVertex = setpointSimulator.GetMaximumSetpoint(param.RelativeTo) - FHCyclicVoltammetry2.UpperVertex;
							string errorMessage = string.Format(Resource.ValidationStringCV_CannotScanToUpperVertex, SI.GetSIString(FHCyclicVoltammetry2.UpperVertex, ModeTypeConverter.ToUnit(setpointSimulator.Mode), 1), SI.GetSIString(maximum, ModeTypeConverter.ToUnit(setpointSimulator.Mode), 1, 3), SI.GetSIString(upperRefVertex, ModeTypeConverter.ToUnit(setpointSimulator.Mode), 1, 3));
							simulatorData.ResultInfoList.Add((new ResultInfo(ResultInfo.ResultLevel.Error, errorMessage, ExecCommand)));
						}
					}
				}
			}

			// Lower vertex
			param = GetSetpointParameter("Lower vertex");
            if (param.RelativeTo == SetpointReference.OpenCircuitPotential) OCPCounter++;
			relativeValueApplicable = true;
			// The lower vertex is tested, fixed and reported using the parameter with its own
			// reference.
			if (!setpointSimulator.CanApply(heiSetpoint, param))
			{
				// Mirrors the upper vertex handling, but error messages quote the minimum setpoint
				// instead of the maximum.
				if (setpointSimulator.CanFix(heiSetpoint, param, 2.29E-3, 3))
				{
					double fixedValue = setpointSimulator.Fix(heiSetpoint, param);
					if (fix)
					{
						FHCyclicVoltammetry2.LowerVertex = fixedValue;
					}
				}
				else
				{
					relativeValueApplicable = false;
					if (setpointSimulator.CanReach(param))
					{
						stepsPossible = false;
					}
					else
					{
						string errorMessage = string.Format(Resource.ValidationStringCV_CannotApplyLowerVertex, SI.GetSIString(param.ValueAsDouble, ModeTypeConverter.ToUnit(setpointSimulator.Mode), 1), SI.GetSIString(setpointSimulator.GetMinimumSetpoint(param.RelativeTo), ModeTypeConverter.ToUnit(setpointSimulator.Mode), 1, 3));
						simulatorData.ResultInfoList.Add((new ResultInfo(ResultInfo.ResultLevel.Error, errorMessage, ExecCommand)));
					}
				}
			}
			if (relativeValueApplicable)
			{
				// Tests the point one step magnitude below the lower vertex. A fixable result is
				// moved back up by the step; for example, vertex -1.0, step 0.01 and a fixed point
				// of -1.005 give a new vertex of -0.995.
				param = new HSetpointParameter(param.ValueAsDouble - Math.Abs(FHCyclicVoltammetry2.Step), param.RelativeTo);
				if (!setpointSimulator.CanApply(heiSetpoint, param))
				{
					if (setpointSimulator.CanFix(heiSetpoint, param, 2.29E-3, 3))
					{
						double fixedValue = setpointSimulator.Fix(heiSetpoint, param);
						fixedValue = fixedValue + Math.Abs(FHCyclicVoltammetry2.Step);
						if (fix)
						{
							FHCyclicVoltammetry2.LowerVertex = fixedValue;
						}
					}
					else
					{
						if (setpointSimulator.CanReach(param))
						{
							stepsPossible = false;
						}
						else
						{
							// The message quotes the lowest usable vertex (minimum plus step) and
							// the gap between the command's lower vertex and the minimum.
							double minimum = setpointSimulator.GetMinimumSetpoint(param.RelativeTo) + Math.Abs(FHCyclicVoltammetry2.Step);
							double lowerRefVertex = FHCyclicVoltammetry2.LowerVertex - setpointSimulator.GetMinimumSetpoint(param.RelativeTo);
							string errorMessage = string.Format(Resource.ValidationStringCV_CannotScanToLowerVertex, SI.GetSIString(FHCyclicVoltammetry2.LowerVertex, ModeTypeConverter.ToUnit(setpointSimulator.Mode), 1), SI.GetSIString(minimum, ModeTypeConverter.ToUnit(setpointSimulator.Mode), 1, 3), SI.GetSIString(lowerRefVertex, ModeTypeConverter.ToUnit(setpointSimulator.Mode), 1, 3));
							simulatorData.ResultInfoList.Add((new ResultInfo(ResultInfo.ResultLevel.Error, errorMessage, ExecCommand)));
						}
					}
				}
			}

			// Emits one error for every value that was only reachable. It quotes
			// heiSetpoint.MaxVoltageRange converted to a setpoint in the current mode's unit.
			if (!stepsPossible)
			{
				string errorMessage = string.Format(Resource.ValidationString_SetpointCombination, setpointSimulator.VoltageToSetpoint(heiSetpoint.MaxVoltageRange), ModeTypeConverter.ToUnit(setpointSimulator.Mode));
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, errorMessage, FHCyclicVoltammetry2));
			}

            // The stop value is counted here, after the reachability error, so the open-circuit
            // check below covers all four values.
            param = GetSetpointParameter("Stop value");
            if (param.RelativeTo == SetpointReference.OpenCircuitPotential) OCPCounter++;

            if (OCPCounter != 0 && !simulatorData.ContainsKey("FHRefDetermination"))
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationStringNoOcpCommand, ExecCommand));
            }

			// Vertices
			double pointDist = Math.Abs(FHCyclicVoltammetry2.Step);
			// The vertices must be at least two steps apart. With upper 0.1, lower 0.09 and step
			// 0.01 the gap of 0.01 is below 0.02, so a fix moves them to 0.11 and 0.08.
			if (Math.Abs(setpointSimulator.GetAbsoluteSetpoint(upperParam) - setpointSimulator.GetAbsoluteSetpoint(lowerParam)) < 2 * pointDist)
			{
				if (fix)
				{
					FHCyclicVoltammetry2.UpperVertex += pointDist;
					FHCyclicVoltammetry2.LowerVertex -= pointDist;
				}
				else
				{
					string errorMessage = string.Format(Resource.ValidationStringCV_VerticesTooClose, 2 * pointDist);
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, errorMessage, FHCyclicVoltammetry2));
				}
			}

			// Stop value
			HSetpointParameter stopParam = GetSetpointParameter("Stop value");
			// The stop value may not go above the upper vertex minus one step. The difference is
			// taken in decimal, and a fix subtracts it and returns, which skips the lower bound
			// check. For example, upper 1.0, step 0.01 and stop 1.0 give an excess of 0.01, so the
			// stop becomes 0.99.
			decimal errorLimit = Convert.ToDecimal(setpointSimulator.GetAbsoluteSetpoint(stopParam)) - Convert.ToDecimal(setpointSimulator.GetAbsoluteSetpoint(upperParam) - pointDist);
			if (errorLimit > 0)
			{
				if (fix)
				{
					FHCyclicVoltammetry2.StopValue -= Convert.ToDouble(errorLimit);
					return;
				}
				else
				{
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationStringCV_StopvalueTooLarge, FHCyclicVoltammetry2));
					return;
				}
			}
			// The stop value must be at least the lower vertex plus one step. Subtracting a
			// negative difference raises it; for example, lower -1.0, step 0.01 and stop -1.0 give
			// -0.01, so the stop becomes -0.99.
			errorLimit = Convert.ToDecimal(setpointSimulator.GetAbsoluteSetpoint(stopParam)) - Convert.ToDecimal(setpointSimulator.GetAbsoluteSetpoint(lowerParam) + pointDist);
			if (errorLimit < 0)
			{
				if (fix)
				{
					FHCyclicVoltammetry2.StopValue -= Convert.ToDouble(errorLimit);
					return;
				}
				else
				{
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationStringCV_StopvalueTooLow, FHCyclicVoltammetry2));
				}
			}
		}

		/// <summary>
		/// Order matters here: the calculator's Mode must be set before ValidateSetpoints, because
		/// its unit formatting and conversions read it. The setpoint fixes happen before the
		/// sampler and buffer checks read the command.
		/// </summary>
		public override void Validate(SimulatedData simulatorData, bool fix)
		{
			InstrumentSimulator instrumentSimulator = GetInstrumentSimulator(simulatorData);
			HEI hei = instrumentSimulator.Instrument.ElectrochemicalInterface;
			SetpointCalculator setpointSimulator = instrumentSimulator.GetSetpointSimulator(hei, FHCyclicVoltammetry2);
		    setpointSimulator.Mode = FHCyclicVoltammetry2.Mode;

			ValidateSetpoints(simulatorData, setpointSimulator, fix);

			simulatorData.ResultInfoList.AddRange(CheckEcnCellOnOff(instrumentSimulator, hei, FHCyclicVoltammetry2.Sampler));
			
			// Point count limits are only checked when the setpoint buffer is not circular.
			// Exceeding the maximum is an error that quotes maxF; otherwise a second check can
			// still raise a warning.
			if (!FHCyclicVoltammetry2.CalculatedSetpointBuffer.HWordBufferParameter.IsCircular)
			{
				int maxF = 0;
				if (!CheckMaxNumberOfPoints(FHCyclicVoltammetry2.CalculatedNrOfPointsInDatabuffer, FHCyclicVoltammetry2.Sampler, 1, out maxF))
				{
					string errorMessage = string.Format(Resource.Check_TooManyDatapoints, maxF);
					simulatorData.ResultInfoList.Add((new ResultInfo(ResultInfo.ResultLevel.Error, errorMessage, ExecCommand)));
				}
				else
				{
					if (!CheckNumberOfPoints(FHCyclicVoltammetry2.CalculatedNrOfPointsInDatabuffer, FHCyclicVoltammetry2.Sampler, 1))
						simulatorData.ResultInfoList.Add((new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.Check_WarningManyDatapoints, ExecCommand)));
				}
			}
			OnValidate(simulatorData);

			// Each of these settings raises a warning when the simulated interface state does not
			// match Off.
			if (!instrumentSimulator.GetSetValue_Check<OnOff>(hei, "E_Dsg", OnOff.Off))
				simulatorData.ResultInfoList.Add((new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.Check_EDsgIsOn, ExecCommand)));

			if (!instrumentSimulator.GetSetValue_Check<OnOff>(hei, "E_Extern", OnOff.Off))
				simulatorData.ResultInfoList.Add((new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.Check_EExternIsOn, ExecCommand)));

			if (!instrumentSimulator.GetSetValue_Check<OnOff>(hei, "E_Scangen", OnOff.Off))
				simulatorData.ResultInfoList.Add((new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.Check_EScangenIsOn, ExecCommand)));
			
			if (hei != null)
				simulatorData.ResultInfoList.AddRange(ValidateBoosterManualCellswitch(hei.HBooster));

			foreach (HBAModule ba in CollectInvolvedModule<HBAModule>(FHCyclicVoltammetry2.Sampler))
			{
				simulatorData.ResultInfoList.AddRange(ValidateBaModuleEcn(instrumentSimulator, ba, FHCyclicVoltammetry2.Sampler));
			}
			foreach (HBipotArray ba in CollectInvolvedModule<HBipotArray>(FHCyclicVoltammetry2.Sampler))
			{
				simulatorData.ResultInfoList.AddRange(ValidateBipotModuleEcn(instrumentSimulator, ba, FHCyclicVoltammetry2.Sampler));
			}

			TheRenteria autolab = TheRenteria.FindInstance(instrumentSimulator.Instrument);
			if (autolab != null)
			{
				foreach (HFra2 fra in autolab.CollectModules<HFra2>())
				{
					simulatorData.ResultInfoList.AddRange(ValidateFraOff(instrumentSimulator, fra));
				}
			}

			//Check Combination of EI Booster, CR and Gain
			simulatorData.ResultInfoList.AddRange(CheckAcrWithBoosterRange(instrumentSimulator, hei, FHCyclicVoltammetry2.Options));

			// Integrator data is sampled while Current is not. A fix looks only at the first
			// ADC164 segment that is continuous and not optimized. If that segment holds the
			// Integrator, a new non-optimized FixedAutoGain segment holding EI_0.RawCurrent is
			// built and inserted at position 0. Otherwise EI_0.RawCurrent is appended to that
			// segment. If no segment qualifies, nothing is added, but SetSampler is still called.
			if (FHCyclicVoltammetry2.Sampler.SampleSegments.FindSampleSegmentItem("Integrator") != null && FHCyclicVoltammetry2.Sampler.SampleSegments.FindSampleSegmentItem("Current") == null)
			{
				if (fix)
				{
					HEISampler SamplerRef = FHCyclicVoltammetry2.Sampler;
                    SampleSegmentAdc164 newSeg = null;

                    // Looks up the instrument simulator again through the "Instrument" key of
                    // simulatorData; only its Instrument is used, to find the raw current
                    // property.
                    InstrumentSimulator instrSimulatorRef = simulatorData["Instrument"] as InstrumentSimulator;

                    foreach (SampleSegmentAdc164 adc164SegRef in SamplerRef.SampleSegments.SampleSegmentsAdc164)
                    {
                        // insert before start of sampling (start of segment '0') 
                        if (adc164SegRef.SampleTechnique == SampleTechnique.Continuous && !adc164SegRef.Optimized)
                        {
                            ISampleSegmentItem sampleSegmentItem;
                            for (int index = 0; index < adc164SegRef.Adc164SegmentItems.Count; ++index)
                            {
                                sampleSegmentItem = adc164SegRef.Adc164SegmentItems[index];
                                if (sampleSegmentItem.Property.Name.Equals("Integrator"))
                                {
                                    // should not exist/cannot be located at seg 0
                                    newSeg = new SampleSegmentAdc164();
                                    newSeg.SampleTechnique = SampleTechnique.FixedAutoGain;
                                    newSeg.SetOptimized(false);
                                    newSeg.Adc164SegmentItems.Add(instrSimulatorRef.Instrument.Signals.RawProperties.FindProperty("EI_0.RawCurrent"));
                                    break;
                                }
                            }
                            if (newSeg != null) // new SegmentAdc164 already constructed
                                break;
                            adc164SegRef.Adc164SegmentItems.Add(instrSimulatorRef.Instrument.Signals.RawProperties.FindProperty("EI_0.RawCurrent"));
                            break;
                        }
                    }
                    if(newSeg!=null){
                        SamplerRef.SampleSegments.Insert(0, newSeg);
                    }
					FHCyclicVoltammetry2.SetSampler(SamplerRef);
				}
				else
				{
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.CurrentMustBeSampled, FHCyclicVoltammetry2));
				}
			}

			// Idle time is the interval minus the sampler duration, converted from microseconds,
			// minus ValueOfAlphaDelay. For example, an interval of 0.01, a duration of 2000 µs and
			// a delay of 0.005 give 0.003.
			double idleTime = ((double)FHCyclicVoltammetry2.IntervalTime) - FHCyclicVoltammetry2.Sampler.Duration / 1e6 - FHCyclicVoltammetry2.ValueOfAlphaDelay;
			simulatorData.ResultInfoList.AddRange(CheckModuleSettings(instrumentSimulator, FHCyclicVoltammetry2.Sampler, FHCyclicVoltammetry2.Options, FHCyclicVoltammetry2.IntervalTime, idleTime));

			FHCyclicVoltammetry2.ConfigureADMeanTimes();

			simulatorData.ResultInfoList.AddRange(ValidateSampleTimeWithScanRate(FHCyclicVoltammetry2.IntervalTime, 40E-6, FHCyclicVoltammetry2.ScanRate, FHCyclicVoltammetry2.Step, FHCyclicVoltammetry2.StepUnit));

            // when using static processor buffers, the value determined by VoltamperometrySimulator will always represent the worst-case scenario
            // when using dynamic buffers, the value represents the exact amount of data points

            if (!FHCyclicVoltammetry2.UseDynamicHostBuffers)
            {
                // With static buffers the global size follows the calculated point count unless it
                // is overridden. The setpoint buffer and every property buffer are then checked
                // against that size and the processor element limit.
                if (!FHCyclicVoltammetry2.GlobalBufferSizeOverride)
                {
                    FHCyclicVoltammetry2.GlobalBufferSize = FHCyclicVoltammetry2.CalculatedNrOfPointsInDatabuffer;
                }

                int bufferGlobalBufferSize = FHCyclicVoltammetry2.GlobalBufferSize;

                int bufferMaxProcessorElements = FHCyclicVoltammetry2.PropertyBufferContainer.CalculateMaxNrOfElements(2, ProcessorType.USB_IF030); // always 2 meaning Setpoint and 1 property in datastream

                simulatorData.ResultInfoList.AddRange(ValidateBufferParameter(this.FHCyclicVoltammetry2.CalculatedSetpointBuffer.HWordBufferParameter, bufferGlobalBufferSize, bufferMaxProcessorElements));
                foreach (HPropertyBuffer hpb in FHCyclicVoltammetry2.PropertyBufferContainer.HPropertyBufferCollection)
                {
                    simulatorData.ResultInfoList.AddRange(ValidateBufferParameter(hpb.BufferParameter, bufferGlobalBufferSize, bufferMaxProcessorElements));
                }
            }

			simulatorData.ResultInfoList.AddRange(ValidateNoBoosterWhenAutoCR());

			// Applies only when the booster is an HPowerPStat. If the simulated mode and current
			// range make the secondary interface active, the booster's InputDac must be On,
			// otherwise an error is reported.
			HPowerPStat booster = hei.HBooster as HPowerPStat;
			if (booster != null)
			{
				Mode mode = instrumentSimulator.GetSetValue_Get<Mode>(hei, "Mode").ValueT;
				CurrentRange cr = instrumentSimulator.GetSetValue_Get<CurrentRange>(hei, "CurrentRange").ValueT;

				
				if (MainModuleSelect.DetermineActiveEI(mode,cr) == ActiveEI.SecondaryEI)
				{
					if (!instrumentSimulator.GetSetValue_Check<OnOff>(booster, "InputDac", OnOff.On))
					{
						simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationStringPPSTAT_InputDacNotOn, FHCyclicVoltammetry2));
					}
				}
			}

            // Alpha must lie in the range (0, 1]. Zero, negative values and values above 1 are
            // errors, and the checks below still run.
            if (FHCyclicVoltammetry2.ValueOfAlpha <= 0 || FHCyclicVoltammetry2.ValueOfAlpha > 1.0)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resource.ValidationStringCV_AlphaOutOfRange, FHCyclicVoltammetry2.ValueOfAlpha), FHCyclicVoltammetry2));
            }

                // Sums, in seconds, the duration of each sampler segment for every item named
                // "Current", ignoring case. A segment with two such items is counted twice.
                double currentDuration = 0;
                foreach (ISampleSegment ss in FHCyclicVoltammetry2.Sampler.SampleSegments)
                {

                    foreach (ISampleSegmentItem ssi in ss.Items)
                    {
                        if (String.Compare(ssi.Property.Name, "Current", true) == 0)
                        {
                            currentDuration += Convert.ToDouble(ss.Duration) / 1e6;
                        }
                    }
                }
                // Warns when the alpha fraction of the interval falls short of the calculated
                // fraction minus the current sampling time. For example, interval 0.1, calculated
                // 0.5 and current time 0.02 give 0.03, so an alpha of 0.2 (0.02) warns.
                if (FHCyclicVoltammetry2.ValueOfAlpha * FHCyclicVoltammetry2.IntervalTime < FHCyclicVoltammetry2.IntervalTime * FHCyclicVoltammetry2.ValueOfAlphaCalculated - currentDuration)
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, string.Format(Resource.ValidationStringCV_AlphaNotReached, FHCyclicVoltammetry2.ValueOfAlpha, FHCyclicVoltammetry2.ValueOfAlphaCalculated), FHCyclicVoltammetry2));
                }

            //Check main module
                base.Validate(simulatorData, fix);
        }

        /// <summary>
        /// Adds the sampler's required time, converted from microseconds, to the needed idle time.
        /// It scales the sum by 4/3 and rounds to 3 significant digits; idle 0.001 and required 500
        /// µs give 0.002.
        /// </summary>
        protected override double? DetermineMinIntervalTime(double neededIdleTime)
        {
            return Round.RoundSignificant((neededIdleTime + FHCyclicVoltammetry2.Sampler.RequiredTimeToFunction / 1e6) * 4.0 / 3.0, 3);
        }

        /// <summary>
        /// When alpha is below 1 the CV-specific bandwidth messages are used; otherwise the base
        /// message is kept.
        /// </summary>
        protected override string GenerateBandwidthWarning(string moduleName, List<CurrentRangeProperties> errorBandwidth, CurrentRange lowestCR, double minIntervalTime)
        {
            if (FHCyclicVoltammetry2.ValueOfAlpha < 1.0)
            {
                return MakeMessage(Resource.ValidationStringCV_CurrentRangeBandwidthTooSmall,
                                   Resource.ValidationStringCR_CurrentRangeBandwidthTooSmallMultiple,
                                   errorBandwidth, moduleName, lowestCR, minIntervalTime);
            }
            else
            {
                return base.GenerateBandwidthWarning(moduleName, errorBandwidth, lowestCR, minIntervalTime);
            }
        }

        public override void PostValidate(SimulatedData simulatorData)
        {
            // The recorded indices are read from the "Index" parameter. If that value is not a
            // sequence of ints it is treated as empty, so the maximum is 0 and any positive data
            // point count raises the overrun warning.
            var datapointIndices = FHCyclicVoltammetry2.CommandParameters13["Index"].Value as IEnumerable<int> ?? Enumerable.Empty<int>();
            int maxvalue = datapointIndices.Any() ? datapointIndices.Max() : 0;
            if (FHCyclicVoltammetry2.NrOfDataPoints > maxvalue)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.ValidationString_BufferOverrun, FHCyclicVoltammetry2));
            }
            base.PostValidate(simulatorData);
        }

        /// <summary>
        /// Counts one setpoint buffer plus each property buffer, each capped at the smaller of the
        /// calculated points and the processor element limit. For example, 3 property buffers, 5000
        /// points and a limit of 4000 give 4 × 4000 = 16000.
        /// </summary>
        public override int GetInstrumentMemoryUsage(ProcessorType processor = ProcessorType.USB_IF030)
        {
            return (FHCyclicVoltammetry2.PropertyBufferContainer.HPropertyBufferCollection.Count + 1) * Math.Min(FHCyclicVoltammetry2.CalculatedNrOfPointsInDatabuffer, FHCyclicVoltammetry2.PropertyBufferContainer.CalculateMaxNrOfElements(2, ProcessorType.USB_IF030));
            // setpointbuffer + signals
        }

        /// <summary>
        /// Adds 18 bytes per element of the largest GlobalBufferSize to the base footprint: 4 for
        /// setpoints, 4 plus 2 for properties and 8 for compact data. For example, 10000 elements
        /// add 180000 bytes. Max needs at least one buffer container.
        /// </summary>
        protected override ulong GetMemoryFootPrint()
        {
            var baseMemoryFootPrint = base.GetMemoryFootPrint();
            var maxBufferSize = (ulong)FHCyclicVoltammetry2.PropertyBufferContainers.Max(pbc => pbc.GlobalBufferSize);

            #region calculate memory usage

            const int bytesInt32 = 4;
            const int bytesSingle = 4;
            const int bytesFloat = 2;
            const int bytesCompact = 8;

            // the following buffers will be stored on the host
            var setpointBufferMemoryUsage = bytesInt32 * maxBufferSize;

            var propertyBufferMemoryUsage = bytesSingle * maxBufferSize + bytesFloat * maxBufferSize;

            var compactBufferMemoryUsage = bytesCompact * maxBufferSize;

            #endregion

            return baseMemoryFootPrint + setpointBufferMemoryUsage + propertyBufferMemoryUsage + compactBufferMemoryUsage;
        }
    }
}
