/*
 * Validates a level measurement command against a simulated instrument. Validate appends errors,
 * warnings and notes to simulatorData.ResultInfoList. It checks cell switching, point counts, the
 * involved BA and bipot modules, booster and module settings, buffer sizes, interval and duration
 * limits, and the fast-mode rules, then runs the base validation. Along the way it writes the
 * global buffer size and the AD mean times into the command. PostValidate checks measured ADC
 * samples for underload and compares the point count with the largest recorded index. The memory
 * methods size the work from the property buffer containers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Renteria.EI.EIProperties;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Simulation.Analyzers;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.AutolabHardware;
using E = LanvaVan.Properties.Resource;

namespace LanvaVan.Renteria.Simulation
{
	public class SimFHLevel : SimFHSimulatorBase
	{
		public SimFHLevel(FHLevel fh) : base(fh) { }

		/// <summary>
		/// Uses an "as" cast, so it is null when ExecCommand is not an FHLevel, and every member
		/// below would then throw.
		/// </summary>
		FHLevel FHLevel => ExecCommand as FHLevel;

		/// <summary>
		/// Virtual, so a derived simulator can replace or extend this first check on the sampler's
		/// cell on/off settings.
		/// </summary>
		protected virtual void CheckFhLevel(SimulatedData simulatorData, InstrumentSimulator instr, HEI hei)
		{
			simulatorData.ResultInfoList.AddRange(CheckEcnCellOnOff(instr, hei, FHLevel.Sampler));
		}

		public override void Validate(SimulatedData simulatorData, bool fix)
		{
			InstrumentSimulator instr = GetInstrumentSimulator(simulatorData);
			HEI hei = instr.Instrument.ElectrochemicalInterface;
			CheckFhLevel(simulatorData, instr, hei);

			// Point limits apply only without circular buffers. Exceeding the maximum is an error,
			// and only a count within the maximum can get the softer warning.
			if (!FHLevel.PropertyBufferContainer.UseCircularBuffers) {
				int maxnr;
				if (!CheckMaxNumberOfPoints(FHLevel.TotalNrOfDataPointsToMeasure, FHLevel.Sampler, 0, out maxnr)) {
					string msg = string.Format(E.Check_TooManyDatapoints, maxnr);
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, msg, ExecCommand));
				} else if (!CheckNumberOfPoints(FHLevel.TotalNrOfDataPointsToMeasure, FHLevel.Sampler, 0))
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, E.Check_WarningManyDatapoints, ExecCommand));
			}

			foreach (HBAModule ba in CollectInvolvedModule<HBAModule>(FHLevel.Sampler))
				simulatorData.ResultInfoList.AddRange(ValidateBaModuleEcn(instr, ba, FHLevel.Sampler));

			foreach (var bipot in CollectInvolvedModule<HBipotArray>(FHLevel.Sampler))
				simulatorData.ResultInfoList.AddRange(ValidateBipotModuleEcn(instr, bipot, FHLevel.Sampler));

			simulatorData.ResultInfoList.AddRange(CheckAcrWithBoosterRange(instr, hei, FHLevel.Options));
			simulatorData.ResultInfoList.AddRange(CheckModuleSettings(instr, FHLevel.Sampler, FHLevel.Options, FHLevel.GetIntervalTime(), 0d));

			if (!FHLevel.UseDynamicHostBuffers) {
				if (!FHLevel.GlobalBufferSizeOverride) {
					// Without an override, the global buffer takes exactly the total point count,
					// and this value is written into the command itself.
					FHLevel.GlobalBufferSize = FHLevel.TotalNrOfDataPointsToMeasure;
				}

				int globalBufferSize = FHLevel.GlobalBufferSize;
				// Capacity is always computed for the USB_IF030 processor here, whatever processor
				// the instrument has.
				int totalIfMemory = FHLevel.PropertyBufferContainer.CalculateMaxNrOfElements(processor: ProcessorType.USB_IF030);
				foreach (HPropertyBuffer buffer in FHLevel.PropertyBufferContainer.HPropertyBufferCollection) {
					simulatorData.ResultInfoList.AddRange(ValidateBufferParameter(buffer.BufferParameter, globalBufferSize, totalIfMemory));
				}
			}
			FHLevel.ConfigureADMeanTimes();
			string errorstring = FHLevel.UseFastOptions ? E.SimFHLevel_FastSampleTime : E.ValidationStringLevel_SampleTime;
			// The wording of the sample-time message depends on fast mode, and 0.0006 s is the
			// limit passed on.
			simulatorData.ResultInfoList.AddRange(ValidateSampleTime(FHLevel.GetIntervalTime(), 0.0006, errorstring));
			simulatorData.ResultInfoList.AddRange(ValidateNoBoosterWhenAutoCR());

			// Any interval under 0.0013 s is an error here, independent of the result above, and
			// the message carries both the interval and the limit.
			if (FHLevel.GetIntervalTime() < 0.0013)
			{
				errorstring = FHLevel.UseFastOptions ? E.SimFHLevel_MinFastIntTime : E.ValidationStringLevel_MinInttime;
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
					string.Format(errorstring, FHLevel.GetIntervalTime(), 0.0013), FHLevel));
			}

			// Only a negative count fails, so zero points passes.
			if (FHLevel.TotalNrOfDataPointsToMeasure < 0)
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
					string.Format(E.ValidationStringLevel_MinNrOfPoints, FHLevel.TotalNrOfDataPointsToMeasure, 0), FHLevel));

			if(FHLevel.Duration <= 0)
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, E.ValidationStringFHLevel_DurationGreaterThanZero, ExecCommand));

			// An interval equal to the duration passes, and only a larger one is an error.
			if (FHLevel.IntervalTime > FHLevel.Duration)
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, E.ValidationStringFHLevel_IntervaltimeLessThanDuration, ExecCommand));


			if (FHLevel.UseFastOptions)
			{
				//check interval time is multiple of fast interval time
				int fastTime_us = Convert.ToInt32(FHLevel.CommandParameters13["FastIntervalTime"].ValueAsDouble * 1e6);
				double leftOver = Convert.ToInt32(FHLevel.IntervalTime * 1e6) % fastTime_us;

				if (leftOver != 0)
					simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, E.SimFHLevel_FactorError, FHLevel));

				//warning for possible problem while "stripping" as the samplerate is too high
				foreach (HCalcDerivativeProperty prop in FHLevel.Sampler.CollectProperties<HCalcDerivativeProperty>()) {
					// The parameter key is built from each derivative property's display name and
					// unit. A warning is raised only when that parameter exists and is negative.
					string formatstring = string.Format(E.FHLevel_SampleThresholdFormat, ResourceText.GetDisplayName(prop), prop.Unit);
					if (FHLevel.CommandParameters13.Contains(formatstring) &&
						FHLevel.CommandParameters13[formatstring].ValueAsDouble < 0) {
						errorstring = string.Format(E.SimFHLevel_ThresholdWarning, formatstring);
						simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, errorstring, FHLevel));
					}
				}
			}


			base.Validate(simulatorData, fix);
		}

		protected override string GenerateBandwidthWarning(string moduleName, List<CurrentRangeProperties> errorBandwidth, CurrentRange lowestCR, double minIntervalTime)
		{
			// In fast mode the bandwidth text comes from this class's own single and multiple
			// message resources.
			if (FHLevel.UseFastOptions) {
				return MakeMessage(E.SimFHLevel_CurrentRangeBandwidthTooSmall, E.SimFHLevel_CurrentRangeBandwidthTooSmallMultiple,
				errorBandwidth, moduleName, lowestCR, minIntervalTime);
			} else {
				return base.GenerateBandwidthWarning(moduleName, errorBandwidth, lowestCR, minIntervalTime);
			}
		}

		public override void PostValidate(SimulatedData simulatorData)
		{
			HEI hei = GetInstrumentSimulator(simulatorData).Instrument.ElectrochemicalInterface;
			// PostValidate needs the HEI for the underload analyzer, so it stops rather than
			// skipping the check.
			if (hei == null)
				throw new InvalidOperationException("Couldn't find HEI of Instrument in simulator");

			foreach (HRawPropertyAdc164GetValue prop in FHLevel.Sampler.CollectProperties<HRawPropertyAdc164GetValue>()) {
				if (FHLevel.PropertyBufferContainer.PropertyCommandParameterDictionary.ContainsKey(prop)) {
					var param = FHLevel.PropertyBufferContainer.PropertyCommandParameterDictionary[prop];
					// The analyzer window is the interval time minus the sampler duration divided
					// by 1,000,000. For example, 0.01 s minus 2000/1e6 gives 0.008 s.
					UnderloadAnalyzer analyzer = new UnderloadAnalyzer(FHLevel.GetIntervalTime() - Convert.ToDouble(FHLevel.Sampler.Duration) / 1000000, hei);
					if (analyzer.Analyze(param.Value as IList<Adc164RawCrSample>) == UnderloadAnalyzer.UnderloadStatus.UnderloadImproveCr) {
						simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Information, E.ValidationStringUnderload_ImproveCR, FHLevel));
					}
				}
			}

			// A missing or non-integer index value becomes an empty sequence, giving maxIndex 0.
			// Any positive NrOfDataPoints then raises the overrun warning.
			var indexarr = FHLevel.CommandParameters13["Index"].Value as IEnumerable<int> ?? Enumerable.Empty<int>();
			int maxIndex = indexarr.Any() ? indexarr.Max() : 0;
			if (FHLevel.NrOfDataPoints > maxIndex) {
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, E.ValidationString_BufferOverrun, FHLevel));
			}

			base.PostValidate(simulatorData);
		}

		public override int GetInstrumentMemoryUsage(ProcessorType processor = ProcessorType.USB_IF030)
		{
			// Reports the smaller of the requested points and the buffer capacity. For example,
			// 50000 requested with a capacity of 32000 reports 32000.
			return Math.Min(
				FHLevel.TotalNrOfDataPointsToMeasure,
				FHLevel.PropertyBufferContainer.CalculateMaxNrOfElements(processor: processor));
		}


		public override int GetMaxDatapoints(ProcessorType processor = ProcessorType.USB_IF030)
		{
			return FHLevel.PropertyBufferContainer.CalculateMaxNrOfElements(processor: processor);
		}

		protected override ulong GetMemoryFootPrint()
		{
			ulong memsize = base.GetMemoryFootPrint();
			// Uses the largest GlobalBufferSize of all containers, and Enumerable.Max throws if
			// there are none. Each element costs 4 bytes for the float plus 8 bytes for the ulong
			// index, so 1000 elements add 12000 bytes to the base footprint.
			ulong nOfElements = (ulong)FHLevel.PropertyBufferContainers.Max(pbc => pbc.GlobalBufferSize);
			return memsize + nOfElements * sizeof(float) //ExecCommandBuffer
				 + nOfElements * sizeof(ulong); //IndexArray

		}

	}
}
