/*
 * Simulates and validates a pulse-based voltammetric measurement command before it runs on the
 * instrument. Validate checks the cell mode, the stirrer and purge settings, the ECD operation
 * mode, the setpoint resolution against the step value and, when host buffers are not dynamic,
 * each buffer parameter against the global buffer size. Findings are appended to the
 * ResultInfoList of the SimulatedData that is passed through every call. OnSimulate seeds the
 * applied DC value, PostValidate compares the simulated buffer index with the expected data
 * points, and the two memory methods estimate instrument and host usage from pulses, property
 * buffers and buffer sizes. Members reach the command through the PulseMeasurement property, which
 * is a cast of ExecCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Renteria.Options;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Renteria.PulseMeasurement;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.AutolabHardware;

namespace LanvaVan.Renteria.Simulation
{
    /// <summary>
    /// Abstract base for pulse-measurement simulators; a subclass can change the interval used in
    /// the idle-time check by overriding GetIntervalTime.
    /// </summary>
    public abstract class SimPulseMeasurement : SimFHSimulatorBase
    {
        public SimPulseMeasurement(PulseMeasurement.PulseMeasurement pulseMeasurement)
            : base(pulseMeasurement)
        {
        }

        protected SetpointCalculator GetSetpointSimulator(SimulatedData simulatorData)
        {
            // Resolves the instrument simulator for this data set, then delegates to the overload
            // below so that both paths build the calculator the same way.
            InstrumentSimulator simulator = GetInstrumentSimulator(simulatorData);
            return GetSetpointSimulator(simulator);
        }

        protected SetpointCalculator GetSetpointSimulator(InstrumentSimulator simulator)
        {
            // The calculator is built for the instrument's electrochemical interface together with
            // this measurement.
            return simulator.GetSetpointSimulator(
                simulator.Instrument.ElectrochemicalInterface, PulseMeasurement);
        }

        protected PulseMeasurement.PulseMeasurement PulseMeasurement
        {
            get
            {
                // Yields null when ExecCommand is not a PulseMeasurement, so the members below
                // depend on the constructor having received one.
                return ExecCommand as PulseMeasurement.PulseMeasurement;
            }
        }

        protected override void OnSimulate(SimulatedData simulatorData)
        {
            // The DC level stored in the simulated data is the measurement's "Stop value"
            // setpoint, or 0.0 when that parameter is absent; it is written before base.OnSimulate
            // so the base sees the updated value.
            HSetpointParameter setpointParameter = GetSetpointParameter("Stop value");
            if (setpointParameter != null)
            {
                simulatorData[AppliedDcValue] = setpointParameter.Value;
            }
            else
            {
                simulatorData[AppliedDcValue] = 0.0;                
            }
            base.OnSimulate(simulatorData);
        }


        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            // Problems are added to simulatorData.ResultInfoList instead of being thrown, except
            // that a missing TheRenteria object throws; the fix flag is only passed on to
            // base.Validate, while the HEI setpoint below is rewritten regardless of it.
            InstrumentSimulator simulator = GetInstrumentSimulator(simulatorData);

            HEI hei = PulseMeasurement.HEI;
            TheRenteria renteria = TheRenteria.FindInstance(hei);
            if (renteria == null)
            {
                throw new InvalidOperationException("Couldn't find TheRenteria object for HEI of PulseMeasurement");
            }

            HIME663 ime = renteria.FindIME();
            
            // Anything other than potentiostatic mode is reported as an error, not a warning.
            if (!simulator.GetSetValue_Check<Mode>(hei, "Mode", Mode.Potentiostatic))
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(
                    ResultInfo.ResultLevel.Error,
                    Properties.Resource.ValidationStringVA_WrongMode,
                    PulseMeasurement));
            }

            simulatorData.ResultInfoList.AddRange(CheckEcnCellOnOff(simulator, hei, PulseMeasurement.Sampler));

            // The stirrer, purge and NewDrop checks run only when the IME is not a surrogate.
            if (!ime.IsSurrogate)
            {
                if (!simulator.GetSetValue_Check<OnOff>(ime, "Stirrer", OnOff.Off))
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(
                        ResultInfo.ResultLevel.Warning,
                        Properties.Resource.ValidationStringVA_StirrerOn,
                        PulseMeasurement));
                }
                if (!simulator.GetSetValue_Check<OnOff>(ime, "Purge", OnOff.Off))
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(
                        ResultInfo.ResultLevel.Warning,
                        Properties.Resource.ValidationStringVA_PurgerOn,
                        PulseMeasurement));
                }

                if (PulseMeasurement.Options != null)
                {
                    // One warning is added for every "NewDrop" entry across all option objects
                    // while the interval is under 0.5, so duplicate entries give duplicate
                    // warnings.
                    foreach (HOptionGetSetValues option in PulseMeasurement.Options.Find<HOptionGetSetValues>())
                    {
                        foreach (GetSetValue getSetValue in option.GetSetValues)
                        {
                            if (getSetValue.Name == "NewDrop" &&
                                PulseMeasurement.IntervalTime < 0.5)
                            {
                                simulatorData.ResultInfoList.Add(new ResultInfo(
                                    ResultInfo.ResultLevel.Warning,
                                    Properties.Resource.ValidationStringVA_IntervalPolarography,
                                    PulseMeasurement));
                            }
                        }
                    }
                }
            }

            // Idle time is the interval minus the sampler duration divided by 1,000,000; an
            // interval of 0.5 and a duration of 100000 give 0.5 - 0.1 = 0.4.
            double intervaltime = GetIntervalTime();
            double idleTime = intervaltime - PulseMeasurement.Sampler.Duration / 1000000d;
            simulatorData.ResultInfoList.AddRange(CheckModuleSettings(simulator, PulseMeasurement.Sampler, PulseMeasurement.Options, intervaltime, idleTime));
            
            // The OperationMode check runs only where the interface supports that setting; any
            // mode other than Mode_Normal is reported as an ECD conflict.
            if (hei != null &&
                simulator.GetSetValue_Supported<OperationMode>(hei, "OperationMode") &&
                !simulator.GetSetValue_Check<OperationMode>(hei, "OperationMode", OperationMode.Mode_Normal))
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(
                        ResultInfo.ResultLevel.Error,
                        "ECD cannot be used in combination with the voltammetric analysis techniques. Please disable ECD in the Renteria control command before proceeding.",
                        PulseMeasurement));
            }

            SetpointCalculator calc = GetSetpointSimulator(simulator);
            
            // The stored HEISetpoint is looked up in the calculator; a missing setpoint is an
            // error, and a found one with a different CorrespondingSetpoint is written back to the
            // command whether or not fix is set.
            Setpoint setpoint = calc.FindHEISetpoint(PulseMeasurement.HEISetpoint);
            if (setpoint == null)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(
                        ResultInfo.ResultLevel.Error,
                        Properties.Resource.ValidationString_HEISetpointNotFound,
                        this.PulseMeasurement));
            }
            else if (PulseMeasurement.HEISetpoint != setpoint.CorrespondingSetpoint)
            {
                // update the HEI setpoint if the corresponding setpoint has changed
                PulseMeasurement.HEISetpoint = setpoint.CorrespondingSetpoint;
            }

            if (setpoint != null)
            {

                // A step passes when the hardware's smallest step is no more than 3% above its
                // magnitude: a 1 mV step gives a limit of 1.03 mV, so a smallest step of 1.5 mV is
                // an error and 1.02 mV passes.
                double smallestStep = calc.GetSmallestStep(setpoint);

                double accuracy = Math.Abs(PulseMeasurement.StepValue) * 1.03;
                if (smallestStep > accuracy)
                {
                    string message = string.Format(Properties.Resource.ValidationStringVA_StepValueTooSmall,
                                                   SI.GetSIString(calc.GetSmallestStep(setpoint), "V"));
                    simulatorData.ResultInfoList.Add(new ResultInfo(
                                                         ResultInfo.ResultLevel.Error,
                                                         message,
                                                         PulseMeasurement));
                }
            }

            // The step must not exceed the sweep span, and both are compared by magnitude so
            // descending sweeps work too; start 0.0, stop -0.2 and step 0.25 give an error.
            double dRange = PulseMeasurement.StopValue - PulseMeasurement.StartValue;

            if (Math.Abs(PulseMeasurement.StepValue) > Math.Abs(dRange))
            {
                string message = string.Format(Properties.Resource.ValidationStringVA_StepValueTooLarge,
                                               SI.GetSIString(dRange, "V"));
                simulatorData.ResultInfoList.Add(new ResultInfo(
                                                     ResultInfo.ResultLevel.Error,
                                                     message,
                                                     PulseMeasurement));
            }

            // With dynamic host buffers all buffer checks are skipped; otherwise the global buffer
            // size follows the calculated point count unless overridden, and every buffer is
            // validated against that size.
            if (!PulseMeasurement.UseDynamicHostBuffers)
            {
                if (!PulseMeasurement.GlobalBufferSizeOverride)
                    PulseMeasurement.GlobalBufferSize = PulseMeasurement.CalculatedNrOfPointsInDatabuffer;

                int gblBufferSize = PulseMeasurement.GlobalBufferSize;
                // The frame limit combines the containers' capacities like parallel resistors:
                // capacities of 1000 and 500 give 1 / (0.001 + 0.002) = 333.3, which is floored to
                // 333.
                int maxElementsPerFrame = Convert.ToInt32(
                    Math.Floor(
                        1.0 /
                        PulseMeasurement.PropertyBufferContainers.Sum(pbc => (1.0 / pbc.CalculateMaxNrOfElements(2, ProcessorType.USB_IF030)))
                    )
                );

                // Each voltammetric pulse's setpoint buffer and every property buffer of every
                // container are checked with the same size and frame limits.
                foreach (HVAPulseBase hvaPulse in PulseMeasurement.Pulses.OfType<HVAPulseBase>())
                {
                    var bufferParameter = hvaPulse.CalculatedSetpointBuffer.HWordBufferParameter;
                    simulatorData.ResultInfoList.AddRange(ValidateBufferParameter(bufferParameter, gblBufferSize, maxElementsPerFrame));
                }

                foreach (var propertyBufferContainer in PulseMeasurement.PropertyBufferContainers)
                {
                    foreach (var propertyBuffer in propertyBufferContainer.HPropertyBufferCollection)
                    {
                        var bufferParameter = propertyBuffer.BufferParameter;
                        simulatorData.ResultInfoList.AddRange(ValidateBufferParameter(bufferParameter, gblBufferSize, maxElementsPerFrame));
                    }
                }
            }
            // The base validation runs after this command's own findings have been added.
            base.Validate(simulatorData, fix);
        }

        /// <summary>
        /// Supplies the interval for the idle-time calculation in Validate; by default this is the
        /// measurement's own IntervalTime.
        /// </summary>
        protected virtual double GetIntervalTime()
        {
            return PulseMeasurement.IntervalTime;
        }

        public override void PostValidate(SimulatedData simulatorData)
        {
            // The largest value of the simulated "Index" parameter counts as buffer usage; if the
            // value is not an int sequence or is empty, usage is 0 and any positive NrOfDataPoints
            // warns. Indices up to 400 with 500 data points also warn.
            IEnumerable<int> indexBufferValues = PulseMeasurement.CommandParameters13["Index"].Value as IEnumerable<int> ?? Enumerable.Empty<int>();
            int maxBufferUsage = indexBufferValues.Any() ? indexBufferValues.Max() : 0;
            if (PulseMeasurement.NrOfDataPoints > maxBufferUsage)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(
                                                     ResultInfo.ResultLevel.Warning,
                                                     Properties.Resource.ValidationString_BufferOverrun,
                                                     PulseMeasurement));
            }
            base.PostValidate(simulatorData);
        }

        protected List<CurrentRangeProperties> GetCurrentRanges(SimulatedData simulatorData)
        {
            // Collects the current-range properties the measurement may use: first the fixed range
            // set on the interface, then every range spanned by automatic-current-ranging options,
            // without duplicates.
            List<CurrentRangeProperties> list = new List<CurrentRangeProperties>();
            var instr = GetInstrumentSimulator(simulatorData);

            PulseMeasurement.PulseMeasurement fh = ExecCommand as PulseMeasurement.PulseMeasurement;
            HEI hei = fh.HEI;
            TheRenteria renteria = TheRenteria.FindInstance(hei);
            if (renteria == null)
            {
                throw new InvalidOperationException("Couldn't find TheRenteria object for HEI of PulseMeasurement");
            }

            HECD ecd = renteria.FindEcd();
            SignalModuleProperties signalModuleProperties;
            // The ECD module's properties are used only when a real ECD exists and the interface
            // is in ECD operation mode; otherwise the interface's own signal module properties
            // apply.
            if (!ecd.IsSurrogate &&
                instr.GetSetValue_Check<OperationMode>(hei, "OperationMode", OperationMode.Mode_ECD))
            {
                signalModuleProperties = ecd.GetRenteriaModuleProperties() as SignalModuleProperties;
            }
            else
            {
                signalModuleProperties = hei.GetSignalModuleProperties();
            }

            // A missing CurrentRange setting, or a range the module does not know, adds nothing.
            var currentRange = instr.GetSetValue_Get<CurrentRange>(hei, "CurrentRange");
            if (currentRange != null)
            {
                CurrentRangeProperties currentRangeProperties = signalModuleProperties.FindCurrentRangeProperties(currentRange.ValueT);
                if (currentRangeProperties != null)
                    list.Add(currentRangeProperties);
            }
            if (fh.Options != null)
            {
                foreach (HOptionAutomaticCurrentRanging arOption in fh.Options.Find<HOptionAutomaticCurrentRanging>())
                {
                    // All ranges between each option's highest and lowest range are resolved, and
                    // Contains keeps a range that is already listed, including the fixed one, from
                    // appearing twice.
                    var ranges = CurrentRangeConverter.CreateRange(arOption.HighestCurrentRange, arOption.LowestCurrentRange);

                    foreach (CurrentRange range in ranges)
                    {
                        var properties = signalModuleProperties.FindCurrentRangeProperties(range);
                        if (properties != null &&
                            !list.Contains(properties))
                            list.Add(properties);

                    }
                }
            }
            return list;
        }

        // Validate underload only if the measurement ends at the end of the experiment
        // (i.e. excludes OCP)
        protected virtual void ValidateUnderload(SimulatedData simulatorData, double maxTime)
        {
            // Only raw ADC164 properties are analysed, over a window of maxTime minus the sampler
            // duration divided by 1,000,000; the worst status is the lowest enum value seen, and
            // null means no such property was found.
            Renteria.Simulation.Analyzers.UnderloadAnalyzer.UnderloadStatus? worstCase;
            worstCase = null;
            foreach (var propertyBufferContainer in PulseMeasurement.PropertyBufferContainers)
            {
                foreach (HProperty key in propertyBufferContainer.PropertyCommandParameterDictionary.Keys)
                {
                    if (!(key is HRawPropertyAdc164GetValue))
                        continue;

                    ICommandParameter cmdParameter = propertyBufferContainer.PropertyCommandParameterDictionary[key];

                    Analyzers.UnderloadAnalyzer analyzer = new Analyzers.UnderloadAnalyzer(
                        maxTime - Convert.ToDouble(PulseMeasurement.Sampler.Duration) / 1000000d,
                        PulseMeasurement.HEI);

                    Analyzers.UnderloadAnalyzer.UnderloadStatus sts =
                        analyzer.Analyze(cmdParameter.Value as IList<Adc164RawCrSample>);

                    if (worstCase == null ||
                        sts < worstCase.Value)
                    {
                        worstCase = sts;
                    }
                }
            }

            // Only UnderloadImproveCr produces a message, and that message is informational.
            if (worstCase != null && worstCase.Value == Analyzers.UnderloadAnalyzer.UnderloadStatus.UnderloadImproveCr)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(
                                                     ResultInfo.ResultLevel.Information,
                                                     Properties.Resource.ValidationStringUnderload_ImproveCR,
                                                     PulseMeasurement));
            }
        }

        public override int GetInstrumentMemoryUsage(ProcessorType processor = ProcessorType.USB_IF030)
        {
            // Multiplies buffer counts by the calculated point count: each voltammetric pulse adds
            // one buffer for setpoints, and every pulse adds one per property buffer. Two
            // voltammetric pulses with three property buffers each and a size of 100 give 2 × (100
            // + 300) = 800.
            int usage = 0;
            int globalBufferSize = PulseMeasurement.CalculatedNrOfPointsInDatabuffer;

            foreach (HPulseBase pulse in PulseMeasurement.Pulses)
            {
                if (pulse is HVAPulseBase)
                {
                    usage += globalBufferSize;
                }

                usage += pulse.PropertyBufferContainer.HPropertyBufferCollection.Count * globalBufferSize;
            }

            return usage;
        }

        // Memory foot print in host.
        protected override ulong GetMemoryFootPrint()
        {
            // Host arrays are sized by the largest GlobalBufferSize among the containers, and Max
            // throws on an empty sequence, so at least one container is required; 1000 samples and
            // 3 pulses add 4000 + 6000 + 24000 = 34000 bytes.
            ulong memoryUsage = base.GetMemoryFootPrint();

            ulong nrPulses = (ulong)PulseMeasurement.Pulses.Count;

            ulong nrSamples = (ulong)PulseMeasurement
                                        .PropertyBufferContainers
                                        .Max(pbc => pbc.GlobalBufferSize);

            memoryUsage
                +=  4ul * nrSamples // setpoint inner loop 2 (ushort)
                 +  2ul * nrSamples * nrPulses // setpoint inner loop 1 (byte)
                 +  8ul * nrSamples * nrPulses // data inner loop (VT16 is double)
                 ;
            return memoryUsage;
        }
    }
}
