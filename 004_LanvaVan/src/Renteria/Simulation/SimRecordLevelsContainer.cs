/*
 * Validates a level-recording command and estimates its memory, taking a separate path when the
 * command is a HighspeedLevelsContainer driven by a high-speed ADC. Validate checks the ADC
 * assignment, the E_Dsg, E_Extern and E_Scangen settings of the main electrochemical interface,
 * the booster, module settings and buffer parameters. On a connected instrument that is not
 * measuring, it also checks whether level and buffer memory fit the host. PostValidate analyses
 * the simulated channel values or raw ADC samples for overload and underload.
 * GetInstrumentMemoryUsage and GetMemoryFootPrint count only a root container, and all findings go
 * to the SimulatedData ResultInfoList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Renteria.Levels;
using LanvaVan.Renteria.PulseMeasurement;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.Simulation
{
    public class SimRecordLevelsContainer : SimFHSimulatorBase
    {

        public SimRecordLevelsContainer(RecordLevelsContainer fh)
            : base(fh)
        {
        }

        private RecordLevelsContainer RecordLevelsContainer
        {
            get
            {
                // Yields null when ExecCommand is not a RecordLevelsContainer; the members below
                // rely on the constructor having received one.
                return ExecCommand as RecordLevelsContainer;
            }
        }

        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            InstrumentSimulator simulator = GetInstrumentSimulator(simulatorData);
            // The interface checked is the instrument's main electrochemical interface, not one
            // taken from the command.
            TheRenteria renteria = TheRenteria.FindInstance(simulator.Instrument);
            if (renteria == null)
            {
                throw new InvalidOperationException("Couldn't find TheRenteria object for Instrument of simulator");
            }
            HEI hei = renteria.GetMainElectrochemicalInterface();

            // The ADC check runs first because, with fix set, it may assign the high-speed ADC
            // that the memory checks further down read.
            if (RecordLevelsContainer is Levels.HighspeedLevelsContainer)
            {
                ValidateHighSpeedAdc(simulatorData, simulator, fix);
            }
            
            simulatorData.ResultInfoList.AddRange(CheckEcnCellOnOff(simulator, hei, RecordLevelsContainer.Sampler));

            // Each of E_Dsg, E_Extern and E_Scangen left on adds its own warning.
            if (!simulator.GetSetValue_Check<OnOff>(hei, "E_Dsg", OnOff.Off))
            {
                simulatorData.ResultInfoList.Add(
                    new ResultInfo(
                        ResultInfo.ResultLevel.Warning,
                        Properties.Resource.Check_EDsgIsOn, ExecCommand)
                    );
            }
            if (!simulator.GetSetValue_Check<OnOff>(hei, "E_Extern", OnOff.Off))
            {
                simulatorData.ResultInfoList.Add(
                    new ResultInfo(
                        ResultInfo.ResultLevel.Warning,
                        Properties.Resource.Check_EExternIsOn, ExecCommand)
                    );
            }
            if (!simulator.GetSetValue_Check<OnOff>(hei, "E_Scangen", OnOff.Off))
            {
                simulatorData.ResultInfoList.Add(
                    new ResultInfo(
                        ResultInfo.ResultLevel.Warning,
                        Properties.Resource.Check_EScangenIsOn, ExecCommand)
                    );
            }

            if (hei != null)
                simulatorData.ResultInfoList.AddRange(ValidateBoosterManualCellswitch(hei.HBooster));


            long memoryUsage = 0;
            long levelBufferUsage = 0;
            long maxSampleSize = 0;

            if (RecordLevelsContainer is Levels.HighspeedLevelsContainer)
            {
                // Exceeding the ADC's point memory is an error unless ScangenControl is set;
                // otherwise more than 500000 points only warns, so with ScangenControl on,
                // 2,000,000 points on an ADC holding 1,000,000 points give just the warning.
                HAdc750 adc = ((HighspeedLevelsContainer)RecordLevelsContainer).HighSpeedAdc;
                if (adc != null)
                {
                    simulatorData.ResultInfoList.AddRange(ValidateModuleInteroperability(hei, adc));
                    if (RecordLevelsContainer.CalculatedNrOfPoints > adc.MaxPointsMemory &&
                        !((HighspeedLevelsContainer)RecordLevelsContainer).HighSpeedAdcSettings.ScangenControl)
                    {
                        simulatorData.ResultInfoList.Add(new ResultInfo(
                            ResultInfo.ResultLevel.Error,
                            string.Format(Properties.Resource.Check_TooManyDatapoints, adc.MaxPointsMemory),
                            ExecCommand));
                    }
                    else if (RecordLevelsContainer.CalculatedNrOfPoints > 500000)
                    {
                        simulatorData.ResultInfoList.Add(new ResultInfo(
                            ResultInfo.ResultLevel.Warning,
                            Properties.Resource.Check_WarningManyDatapoints,
                            ExecCommand));
                    }
                }
            }
            else
            {

                // Unless overridden, the global buffer size follows the calculated point count,
                // and it is the size each buffer parameter is checked against.
                if (!RecordLevelsContainer.GlobalBufferSizeOverride)
                    RecordLevelsContainer.GlobalBufferSize = RecordLevelsContainer.CalculatedNrOfPoints;

                int gblBufferSize = RecordLevelsContainer.GlobalBufferSize;
                int maxElementsPerFrame = RecordLevelsContainer.HPropertybuffer.CalculateMaxNrOfElements(0, ProcessorType.USB_IF030);

                foreach (var propertyBuffer in RecordLevelsContainer.HPropertybuffer.HPropertyBufferCollection)
                {
                    var bufferParameter = propertyBuffer.BufferParameter;
                    simulatorData.ResultInfoList.AddRange(ValidateBufferParameter(bufferParameter, gblBufferSize, maxElementsPerFrame));
                }

                // levelBufferUsage sums the bytes of each buffer (element size times required
                // elements), while maxSampleSize sums one element of each buffer, giving the bytes
                // per sample; the high-speed path leaves both at 0.
                foreach (var propertyBuffer in RecordLevelsContainer.HPropertybuffer.HPropertyBufferCollection)
                {
                    levelBufferUsage += propertyBuffer.BufferParameter.SizeOfElement * propertyBuffer.BufferParameter.SizeRequired;
                    maxSampleSize += propertyBuffer.BufferParameter.SizeOfElement;
                }
            }
            
            // Each level counts as 8 bytes of host memory, the same 8 bytes per level used in
            // GetMemoryFootPrint.
            int levelCount = RecordLevelsContainer.GetTotalNrOfLevels(1);
            memoryUsage += levelCount * 8;

            if (!renteria.IsMeasuring && renteria.Connection != null && renteria.Connection.IsConnected)
            {
                // Memory requirement can be larger due to dynamic host buffers.
                // However, those buffers will be reduced based on the actual amount of available host memory. Accordingly,
                // memory usage shown in scanning strategy view is based on maximal allocatable host memory.
                int diff = Convert.ToInt32(memoryUsage - renteria.Connection.Ast.GetMaxAllocatable()) / 8;
                // diff is the number of 8-byte level entries that exceed the largest allocatable
                // block: 1000 levels use 8000 bytes, so with 6000 allocatable diff is 250 and the
                // message reports 750 of 1000. memoryUsage is then cleared, so the check below
                // counts only buffer bytes.
                if (diff > 0)
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(
                        ResultInfo.ResultLevel.Error,
                        String.Format(Properties.Resource.ValidationStringGeneral_EmbeddedMemoryOverflow, levelCount - diff, levelCount),
                        ExecCommand));
                    memoryUsage = 0;
                }

                // Memory for buffers is the larger of 80% of free memory and the largest
                // allocatable block.
                long availableMemory = Convert.ToInt32(Math.Max(renteria.Connection.Ast.GetFreeMemory() * 0.8,
                                               (double)renteria.Connection.Ast.GetMaxAllocatable()));

                if (availableMemory - (levelBufferUsage + memoryUsage) < 0)
                {
                    // The byte shortfall divided by the bytes per sample gives the samples that do
                    // not fit: 2000 bytes short at 8 bytes per sample is 250, so the message
                    // offers GlobalBufferSize - 250 of GlobalBufferSize.
                    long overrun = -(availableMemory - (levelBufferUsage + memoryUsage)) / (maxSampleSize);
                    simulatorData.ResultInfoList.Add(new ResultInfo(
                        ResultInfo.ResultLevel.Error,
                        String.Format(Properties.Resource.ValidationStringGeneral_EmbeddedMemoryOverflow2,
                                      RecordLevelsContainer.GlobalBufferSize - overrun,
                                      RecordLevelsContainer.GlobalBufferSize),
                        ExecCommand));
                }
            }

            // Each BA and bipotentiostat module involved in the sampler and every FRA module on
            // the instrument is checked; CheckModuleSettings then gets no options and zero
            // interval and idle times.
            foreach (var module in CollectInvolvedModule<HBAModule>(RecordLevelsContainer.Sampler))
            {
                simulatorData.ResultInfoList.AddRange(ValidateBaModuleEcn(simulator, module, RecordLevelsContainer.Sampler));
            }
            foreach (var module in CollectInvolvedModule<HBipotArray>(RecordLevelsContainer.Sampler))
            {
                simulatorData.ResultInfoList.AddRange(ValidateBipotModuleEcn(simulator, module, RecordLevelsContainer.Sampler));
            }
            foreach (var module in renteria.CollectModules<HFra2>())
            {
                simulatorData.ResultInfoList.AddRange(ValidateFraOff(simulator, module));
            }

            simulatorData.ResultInfoList.AddRange(CheckModuleSettings(simulator, RecordLevelsContainer.Sampler, null, 0, 0));

            base.Validate(simulatorData, fix);
        }

        protected void ValidateHighSpeedAdc(SimulatedData simulatorData, InstrumentSimulator instr, bool fix)
        {
            // Casts without a type test, so it is meant only for a HighspeedLevelsContainer. A
            // missing or surrogate ADC is replaced by the instrument's real high-speed ADC only
            // when fix is set; without fix, or when no real module exists, an error is reported.
            HAdc750 adc = ((HighspeedLevelsContainer)this.RecordLevelsContainer).HighSpeedAdc;
            if (adc == null || adc.IsSurrogate)
            {
                HAdc750 hAdc = instr.Instrument.FindModuleWithRole(ModuleRole.HighSpeedAdc) as HAdc750;
                if (fix && hAdc != null && !hAdc.IsSurrogate)
                {
                    ((HighspeedLevelsContainer) this.RecordLevelsContainer).HighSpeedAdc = hAdc;
                }
                else
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(
                                                         ResultInfo.ResultLevel.Error,
                                                         Properties.Resource.Check_AdcHsNotSpecified,
                                                         ExecCommand)
                        );
                }
            }
        }

        public override void PostValidate(SimulatedData simulatorData)
        {
            InstrumentSimulator instr = GetInstrumentSimulator(simulatorData);
            TheRenteria renteria = TheRenteria.FindInstance(instr.Instrument);
            if (renteria == null)
            {
                throw new InvalidOperationException("Couldn't find TheRenteria object for Instrument of simulator");
            }
            // Reads simulated sample lists from CommandParameters13, so it expects the simulation
            // to have filled them.
            HEI hei = renteria.GetMainElectrochemicalInterface();

            if (RecordLevelsContainer is Levels.HighspeedLevelsContainer)
            {
                HighspeedLevelsContainer fh = (HighspeedLevelsContainer)RecordLevelsContainer;
            
                // Channel 1 is analysed only when its user channel is Internal; each value is
                // mapped back as (value - offset) / multiplier from the first calc property, so
                // 1.1 with offset 0.1 and multiplier 2 becomes 0.5.
                if (fh.HighSpeedAdcSettings.GetGainChannel1Selector().UserChannel == GainChannelSelector.Channel1SelectUser.Internal)
                {
                    ICommandParameter currentValues = fh.CommandParameters13["Channel1"];
                    GainChannelSelector.GainSelectUser gain = fh.HighSpeedAdcSettings.GetGainChannel1Selector().UserGain;
                    HighSpeedVoltageConverter channelConverter = fh.HighSpeedAdc.GetSettingsConverter().HighSpeedVoltageConverter_Channel1(
                        fh.HighSpeedAdcSettings.Channel1Gain, fh.HighSpeedAdcSettings.Channel1Selection
                        );
                    HCalcProperty[] calcProps = fh.HighSpeedAdc.FindCalcProperties(hei, fh.HighSpeedAdcSettings, null);

                    // Copying the list keeps the rescaling from changing the command's stored
                    // values.
                    List<double> values = new List<double>((List<double>)currentValues.Value);
                    double offset = calcProps[0].Offset;
                    double m = calcProps[0].Multiplier;
                    for (int i = 0; i < values.Count; i++)
                    {
                        values[i] = (values[i] - offset) / m;
                    }

                    var overloadAnalyzer = new Renteria.Simulation.Analyzers.OverloadAnalyzer(hei, 1, fh);
                    simulatorData.ResultInfoList.AddRange(overloadAnalyzer.Analyze(values, channelConverter, gain, fh.HighSpeedAdc.MaxAdWord));
                }

                // Channel 2 is checked for overload at the current range the measurement used, and
                // underload on it adds the informational ImproveCR message.
                if (fh.HighSpeedAdcSettings.GetGainChannel2Selector().UserChannel == GainChannelSelector.Channel2SelectUser.Internal)
                {

                    ICommandParameter currentValues = fh.CommandParameters13["Channel2"];
                    GainChannelSelector.GainSelectUser gain = fh.HighSpeedAdcSettings.GetGainChannel2Selector().UserGain;
                    HighSpeedVoltageConverter ivconverter = fh.HighSpeedAdc.GetSettingsConverter().HighSpeedVoltageConverter_Channel2(
                       fh.HighSpeedAdcSettings.Channel2Gain, fh.HighSpeedAdcSettings.Channel2Selection
                       );

                    CurrentRange hw = fh.MeasuredAtCurrentRange;

                    var overloadAnalyzer = new Renteria.Simulation.Analyzers.OverloadAnalyzer(hei, 1, fh);
                    simulatorData.ResultInfoList.AddRange(overloadAnalyzer.Analyze(currentValues.Value as List<double>, ivconverter, hw, gain, fh.HighSpeedAdc.MaxAdWord));

                    var underloadAnalyzer = new Renteria.Simulation.Analyzers.UnderloadAnalyzer();
                    if (underloadAnalyzer.Analyze(currentValues.Value as IList<double>, hw) == Renteria.Simulation.Analyzers.UnderloadAnalyzer.UnderloadStatus.UnderloadImproveCr)
                    {
                        simulatorData.ResultInfoList.Add(new ResultInfo(
                                                             ResultInfo.ResultLevel.Information,
                                                             Properties.Resource.ValidationStringUnderload_ImproveCR,
                                                             fh));
                    }
                }
            }
            else
            {
                // Each raw ADC164 property is checked for underload over the shortest LevelItem
                // poll time minus the sampler duration divided by 1,000,000: poll times 0.5 and
                // 0.2 with a duration of 50000 give 0.2 - 0.05 = 0.15. Without LevelItem levels,
                // maxTime stays double.MaxValue.
                foreach (HProperty key in RecordLevelsContainer.HPropertybuffer.PropertyCommandParameterDictionary.Keys)
                {
                    if (!(key is HRawPropertyAdc164GetValue))
                        continue;

                    ICommandParameter cmdParameter = RecordLevelsContainer.HPropertybuffer.PropertyCommandParameterDictionary[key];

                    double maxTime = double.MaxValue;

                    foreach (var lvl in RecordLevelsContainer.Levels)
                    {
                        if (lvl is LevelItem && (lvl as LevelItem).Polltime < maxTime)
                            maxTime = (lvl as LevelItem).Polltime;

                    }

                    Analyzers.UnderloadAnalyzer analyzer = new Analyzers.UnderloadAnalyzer(
                        maxTime - Convert.ToDouble(RecordLevelsContainer.Sampler.Duration) / 1000000d,
                        hei);

                    Analyzers.UnderloadAnalyzer.UnderloadStatus sts = analyzer.Analyze(cmdParameter.Value as IList<Adc164RawCrSample>);

                    if (sts == Analyzers.UnderloadAnalyzer.UnderloadStatus.UnderloadImproveCr)
                    {
                        simulatorData.ResultInfoList.Add(new ResultInfo(
                                                             ResultInfo.ResultLevel.Information,
                                                             Properties.Resource.ValidationStringUnderload_ImproveCR,
                                                             RecordLevelsContainer));
                    }
                }
            }

            base.PostValidate(simulatorData);
        }

        public override int GetInstrumentMemoryUsage(ProcessorType processor = ProcessorType.USB_IF030)
        {
            // High-speed and nested containers report no instrument memory; a root container
            // counts each property buffer at the smaller of points and frame limit, plus one per
            // level, so 3 buffers, 10000 points, a limit of 4000 and 50 levels give 12050.
            if (RecordLevelsContainer is Levels.HighspeedLevelsContainer || !RecordLevelsContainer.IsRootLevel)
                return 0;

            return RecordLevelsContainer.HPropertybuffer.HPropertyBufferCollection.Count 
                   * Math.Min(RecordLevelsContainer.CalculatedNrOfPoints
                   , RecordLevelsContainer.HPropertybuffer.CalculateMaxNrOfElements(0, ProcessorType.USB_IF030))
                   + RecordLevelsContainer.GetTotalNrOfLevels(1);
        }

        // Memory foot print in host.
        protected override ulong GetMemoryFootPrint()
        {
            // Only a root container adds host memory; a high-speed root adds 40 bytes per sample
            // (4 + 4 + 8 + 8 + 8 + 8), so 100000 samples add 4,000,000 bytes.
            ulong memoryUsage = base.GetMemoryFootPrint();

            if (RecordLevelsContainer is Levels.HighspeedLevelsContainer && RecordLevelsContainer.IsRootLevel)
            {
                ulong nrSamples = (ulong)RecordLevelsContainer.CalculatedNrOfPoints;
                memoryUsage
                    += 4ul * nrSamples
                     + 4ul * nrSamples
                     + 8ul * nrSamples
                     + 8ul * nrSamples
                     + 8ul * nrSamples
                     + 8ul * nrSamples
                     ;
            }
            else if (RecordLevelsContainer.IsRootLevel)
            {   
                // A standard root sizes arrays by the largest GlobalBufferSize, so Max needs at
                // least one container; it adds 8 bytes per level and 16 per sample, so 100 levels
                // and 1000 samples add 800 + 16000 = 16800.
                ulong nrSamples = (ulong)RecordLevelsContainer
                                         .PropertyBufferContainers
                                         .Max(pbc => pbc.GlobalBufferSize);

                ulong nrLevels = (ulong)RecordLevelsContainer.GetTotalNrOfLevels(1);
                memoryUsage
                    += 8ul * nrLevels // level
                     + 4ul * nrSamples
                     + 4ul * nrSamples
                     + 8ul * nrSamples
                     ;
            }

            return memoryUsage;
        }

    }
}
