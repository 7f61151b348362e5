/*
 * Validates an FIAMeasurement against the simulated instrument state and estimates its memory use.
 * Validate reads the electrochemical interface and the FRA module from the InstrumentSimulator,
 * then checks switches, current range, mode, bandwidth and drive amplitude, with different checks
 * for External and internal input selection. Each problem is appended to
 * simulatorData.ResultInfoList without stopping. When fix is set, unsupported lowest or highest
 * bandwidth selections on the measurement are replaced. Helpers give the control-amplifier
 * bandwidth per module, convert RMS to peak amplitude and check the DC value against the FRA2
 * offset range, while GetMemoryFootPrint adds buffer sizes to the base estimate.
 */
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Renteria.Options;
using System;
using System.Linq;
using LanvaVan.Maths.Functions;
using LanvaVan.Maths.Generators;
using LanvaVan.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.Simulation
{
    public class SimFIAMeasurement : SimFHSimulatorBase
    {
        public SimFIAMeasurement(FIAMeasurement measurement)
            : base(measurement)
        {}

        private FIAMeasurement FIAMeasurement
        { get { return ExecCommand as FIAMeasurement; } }

        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            // Get instrument simulator
            InstrumentSimulator instr = GetInstrumentSimulator(simulatorData);
            
            // Get HEI and FRA modules
            HEI hei = instr.Instrument.ElectrochemicalInterface;
            // The as-cast gives null when no module has the Fra role or it is not an
            // HImpedanceAnalyzer; that case is reported just below, and every later use of fra is
            // guarded by a null check.
            HImpedanceAnalyzer fra = instr.Instrument.FindModuleWithRole(ModuleRole.Fra) as HImpedanceAnalyzer;

            if (fra == null)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.Check_FraNotSpecified, ExecCommand));
                            }

            // Determine EXT signal
            if (!instr.GetSetValue_Check(hei, "E_Extern", OnOff.Off))
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.Check_EExternIsOn, ExecCommand));
                            }

            // Determine EDC signal
            if (!instr.GetSetValue_Check(hei, "E_Scangen", OnOff.Off))
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.Check_EScangenIsOn, ExecCommand));
                            }

            // Determine ECD signal
            if (!instr.GetSetValue_Check(hei, "OperationMode", OperationMode.Mode_Normal))
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.Check_EcdIsOnFra, ExecCommand));
                            }

            // Dependent on selected input source change check
            if (FIAMeasurement.InputSelectionEx == InputSelection.External)
            {
                // Determine DSG signal
                if (!instr.GetSetValue_Check(hei, "E_Dsg", OnOff.Off))
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.Check_EDsgIsOn, ExecCommand));
                                    }

                // Determine if amplitude can be set on the FRA when using EXT as input
                // Find all DSG amplitude calculators and check versus maximum calulated modulation amplitude that can be achieved
                if (fra != null)
                {
                    // The peak amplitude is the requested amplitude, converted from RMS when
                    // AmplitudeRms is set, then passed through each External DSG amplitude
                    // calculator's Value in dictionary order.
                    double maxAmplitudeTopExt = DetermineDsgAmplitudeTop(FIAMeasurement.DsgAmplitude, 
                                                                        fra.GetWaveType(FIAMeasurement.DsgFrequency, FIAMeasurement.DsgWaveShape), 
                                                                        FIAMeasurement.AmplitudeRms); 
                    foreach (var fct in FIAMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.External].DsgAmplitudeCalculators.Values)
                    {
                        maxAmplitudeTopExt = ((IFunction<double, double>) fct).Value(maxAmplitudeTopExt);
                    }
                    // The limit is 5 by default and 1.4 above 10e6; for example, a 20e6 frequency
                    // whose transformed peak is 2 exceeds 1.4 and produces an error.
                    double amplitudeTopCompare = 5;
                    if (FIAMeasurement.DsgFrequency > 10e6)
                    {
                        amplitudeTopCompare = 1.4;
                                    }
                    if (maxAmplitudeTopExt > amplitudeTopCompare)
                    {
                        // On failure the limit is passed through the calculators' Reverse
                        // functions, so the message states the largest allowed amplitude in the
                        // selected input's DsgAmplitudeUnit.
                        foreach (var fct in FIAMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.External].DsgAmplitudeCalculators.Values)
                        {
                            amplitudeTopCompare = ((IFunction<double, double>)fct).Reverse(amplitudeTopCompare);
                                            }
                        var valstring = string.Format(Resource.ValidationStringFRA_CannotApplyAmplitude, SI.GetSIString(amplitudeTopCompare, FIAMeasurement.FIASampler.FIAInputSelectionProperties[FIAMeasurement.InputSelectionEx].DsgAmplitudeUnit));
                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, valstring, FIAMeasurement));
                                            }
                                    }
                            }
            else // internal configuration
            {
                // Determine DSG signal
                if (!instr.GetSetValue_Check(hei, "E_Dsg", OnOff.On))
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.Check_EDsgIsOff, ExecCommand));
                                    }

                // Determine cell
                if (!instr.GetSetValue_Check(hei, "Cell", OnOff.On))
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.Check_CellIsOff, ExecCommand));
                                    }

                // Determine external cell switch
                if (!instr.GetSetValue_Check(hei, "ManualCellswitch", OnOff.On))
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.Check_ManualCellswitchIsOff, ExecCommand));
                                    }

                // Determine booster setting 
                if (hei != null)
                {
                    // Every result returned by the booster manual-cellswitch check is appended at
                    // once; this is only reached when hei is not null.
                    simulatorData.ResultInfoList.AddRange(ValidateBoosterManualCellswitch(hei.HBooster)); 
                            }

                // Determine whether HEI supports Automatic CR
                var optionAcr = HOptionAutomaticCurrentRanging.Find(FIAMeasurement.Options, hei);

                // First check values determined by HEI: Mode and CR
                var modeGetSetValue = instr.GetSetValue_Get<Mode>(hei, "Mode"); 
                // Automatic current ranging, meaning the option was found, together with any mode
                // other than Potentiostatic is an error; without the option the mode is not
                // restricted here.
                if (modeGetSetValue.ValueT != Mode.Potentiostatic && optionAcr != null)
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.Check_AcrOnlyAllowedInPotentiostaticMode, ExecCommand));
                                    }
                var currentRangeGetSetValue = instr.GetSetValue_Get<CurrentRange>(hei, "CurrentRange"); 

                // bandwidth check
                if (optionAcr == null)
                {
                    // First check predetermined CR
                    var cr = instr.GetSetValue_Get<CurrentRange>(hei, "CurrentRange").ValueT;
                    var crstr = EcoConvert.ConvertToString(cr);
                    // The selected range is looked up first in the signal module properties and
                    // then in the booster module properties; null from both means the range is
                    // unsupported, which is reported as an error that names the HEI.
                    var getCurrentRangePropertyForGivenRange = hei?.GetSignalModuleProperties().FindCurrentRangeProperties(cr);
                    if (getCurrentRangePropertyForGivenRange == null)
                        getCurrentRangePropertyForGivenRange = hei?.GetBoosterModuleProperties()?.FindCurrentRangeProperties(cr);

                    if (getCurrentRangePropertyForGivenRange == null)
                    {
                        // Not supported CR
                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, 
                            string.Format(Resource.ValidationStringCR_CurrentRangeNotSupportedByModule, 
                                    crstr, hei.GetDisplayName()), ExecCommand));

                    }
                    else
                    {
                        // Supported CR, hence check ranging parameters
                        if (currentRangeGetSetValue.ValueT > 0) // Booster active
                        {
                            // Booster ranges have fixed frequency ceilings per mode: CR06_10A
                            // warns above 4000 potentiostatic or 2500 galvanostatic, and CR05_20A
                            // warns above 18000 or 40000. For example, CR06_10A in Galvanostatic
                            // at 3000 gives the Booster10GStat warning.
                            if (currentRangeGetSetValue.ValueT == CurrentRange.CR06_10A)
                            {
                                if (modeGetSetValue.ValueT == Mode.Potentiostatic && FIAMeasurement.DsgFrequency > 4000)
                                {
                                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning,
                                        Resource.ValidationStringCR_Booster10PStatBandwidthNotSupported, ExecCommand));
                                }

                                if (modeGetSetValue.ValueT == Mode.Galvanostatic && FIAMeasurement.DsgFrequency > 2500)
                                {
                                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning,
                                        Resource.ValidationStringCR_Booster10GStatBandwidthNotSupported, ExecCommand));
                                }
                            }

                            if (currentRangeGetSetValue.ValueT == CurrentRange.CR05_20A)
                            {
                                if (modeGetSetValue.ValueT == Mode.Potentiostatic && FIAMeasurement.DsgFrequency > 18000)
                                {
                                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning,
                                        Resource.ValidationStringCR_Booster20PStatBandwidthNotSupported, ExecCommand));
                                }

                                if (modeGetSetValue.ValueT == Mode.Galvanostatic && FIAMeasurement.DsgFrequency > 40000)
                                {
                                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning,
                                        Resource.ValidationStringCR_Booster20GStatBandwidthNotSupported, ExecCommand));
                                }
                            }
                        }
                        else // Booster not active
                        {
                            // Without the booster, the ceiling is the range's BandWidth times
                            // FIAAutomaticCurrentRanging.FraBandWidthFactor, and the message shows
                            // the range text and the frequency with " Hz".
                            if (FIAMeasurement.DsgFrequency > getCurrentRangePropertyForGivenRange.BandWidth.DblValue * FIAAutomaticCurrentRanging.FraBandWidthFactor)
                            {
                                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning,
                                        string.Format(Resource.ValidationStringCR_CurrentRangeBandwidthTooSmallFra, crstr, FIAMeasurement.DsgFrequency.ToString() + " Hz"),
                                        ExecCommand));
                            }
                        }

                        // Control amplifier BW check
                        CheckControlAmplifierBandwidth(simulatorData, hei); 
                    }
                }
                else
                {
                    // Ranging automatic is on
                    if (currentRangeGetSetValue.ValueT == CurrentRange.CR06_10A && FIAMeasurement.DsgFrequency > 4000)
                    {
                        // With automatic ranging only the potentiostatic booster ceilings of 4000
                        // and 18000 are checked; a non-potentiostatic mode has already produced an
                        // error above.
                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning,
                            Resource.ValidationStringCR_Booster10PStatBandwidthNotSupported, ExecCommand));
                    }

                    if (currentRangeGetSetValue.ValueT == CurrentRange.CR05_20A && FIAMeasurement.DsgFrequency > 18000)
                    {
                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning,
                            Resource.ValidationStringCR_Booster20PStatBandwidthNotSupported, ExecCommand));
                    }

                    // Control amplifier BW check
                    CheckControlAmplifierBandwidth(simulatorData, hei);
                }

                if (currentRangeGetSetValue.ValueT > 0) // Booster active
                {
                    // In booster ranges, a LowestBandwidth of High_Stability gives a warning
                    // unless the HEI's Bandwidth get/set value is also High_Stability.
                    if (FIAMeasurement.LowestBandwidth == Bandwidth.High_Stability && !instr.GetSetValue_Check(hei, "Bandwidth", Bandwidth.High_Stability))
                    {
                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning,
                            Resource.Check_NotHStabInBoosterMode, ExecCommand));
                    }
                }

                var bandwidthValue = (instr.GetSetValue_Get(hei, "Bandwidth") as HEIGetSetValueBandwidth);
                // Supported values come from the Bandwidth get/set value limits; with fix set, the
                // first and last entries of SupportedValuesT replace an unsupported lowest or
                // highest selection.
                var bandwidthLimits = bandwidthValue.GetValueLimits() as ValueLimits<Bandwidth>;

                // Predetermine lower and higher bandwith settings
                if (!bandwidthLimits.SupportsValue(FIAMeasurement.FIABandwidthSelector.LowestBandwidth) & fix)
                    FIAMeasurement.FIABandwidthSelector.LowestBandwidth = bandwidthLimits.SupportedValuesT.First();
                if (!bandwidthLimits.SupportsValue(FIAMeasurement.FIABandwidthSelector.HighestBandwidth) & fix)
                    FIAMeasurement.FIABandwidthSelector.HighestBandwidth = bandwidthLimits.SupportedValuesT.Last();

                // Report errors if any
                if (!bandwidthLimits.SupportsValue(FIAMeasurement.FIABandwidthSelector.LowestBandwidth) &&
                    !bandwidthLimits.SupportsValue(FIAMeasurement.FIABandwidthSelector.HighestBandwidth))
                {
                    // These checks run after any fix: if both selections are unsupported the
                    // result is an error, and if only one is unsupported the result is a warning
                    // naming which one.
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                        Resource.ValidationString_BandwidthsNotSupported, ExecCommand));
                    }
                else if (!bandwidthLimits.SupportsValue(FIAMeasurement.FIABandwidthSelector.LowestBandwidth))
                    {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning,
                        Resource.ValidationString_LowestBandwidthNotSupported, ExecCommand));
                    }
                else if (!bandwidthLimits.SupportsValue(FIAMeasurement.FIABandwidthSelector.HighestBandwidth))
                    {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning,
                        Resource.ValidationString_HighestBandwidthNotSupported, ExecCommand));
                }

                // Validate whether Booster is active when needed
                simulatorData.ResultInfoList.AddRange(ValidateBoosterActiveWhenAutoCR(instr.Instrument)); 

                // Determine if amplitude can be set on the FRA
                // Find all RMS calculators and validate whether resulting current can be modulated
                if (fra != null)
                {
                    // For internal input the peak amplitude is computed the same way; in
                    // galvanostatic mode it is then divided by the multiplier of the selected
                    // current range before the calculators are applied.
                    double maxAmplitudeTop = DetermineDsgAmplitudeTop(FIAMeasurement.DsgAmplitude, 
                                                                        fra.GetWaveType(FIAMeasurement.DsgFrequency, FIAMeasurement.DsgWaveShape), 
                                                                        FIAMeasurement.AmplitudeRms);
                    if (modeGetSetValue.ValueT == Mode.Galvanostatic)
                    {
                        maxAmplitudeTop /= CurrentRangeConverter.ConvertToMultiplierApplied(currentRangeGetSetValue.ValueT);
                    }


                    // Back tracking
                    foreach (var fct in FIAMeasurement.FIASampler.FIAInputSelectionProperties[FIAMeasurement.InputSelectionEx].DsgAmplitudeCalculators)
                    {
                        // The calculator keyed "CURRENT" is skipped here and in the reverse pass,
                        // so it never affects this comparison.
                        if (fct.Key.Equals("CURRENT"))
                            continue;

                        maxAmplitudeTop = ((IFunction<double, double>)fct.Value).Value(maxAmplitudeTop);
                    }

                    var amplitudeTopCompare = FIAMeasurement.DsgFrequency > 10e6 ? 1.4 : 5; // 1.4V is the maximum for the FRA, 5V can be achieved with external signal
                    if (maxAmplitudeTop > amplitudeTopCompare)
                    {
                        if (modeGetSetValue.ValueT == Mode.Galvanostatic)
                        {
                            // On failure the limit is scaled back by the same range multiplier and
                            // passed through the Reverse functions, so the reported maximum is in
                            // the unit that ModeTypeConverter.ToUnit gives for the mode.
                            amplitudeTopCompare *= CurrentRangeConverter.ConvertToMultiplierApplied(currentRangeGetSetValue.ValueT);
                        }
                        // Forward tracking
                        foreach (var fct in FIAMeasurement.FIASampler.FIAInputSelectionProperties[FIAMeasurement.InputSelectionEx].DsgAmplitudeCalculators)
                        {
                            if (fct.Key.Equals("CURRENT"))
                                continue;
                            amplitudeTopCompare = ((IFunction<double, double>)fct.Value).Reverse(amplitudeTopCompare);
                                    }
                        var valstring = string.Format(Resource.ValidationStringFRA_CannotApplyAmplitude, SI.GetSIString(amplitudeTopCompare, ModeTypeConverter.ToUnit(modeGetSetValue.ValueT)));
                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, valstring, FIAMeasurement));
                                    }
                            }
            }

            // General validations - condirmed with HEI validation
            ValidateDcExceedsFra2(simulatorData, instr, fra, hei); // Validate DC exceeds FRA2 (only for a PGSTATXXN)

            // Base validation runs last, after every FIA-specific result has been added.
            base.Validate(simulatorData, fix);
        }

        /// <summary>
        /// Warns when the DSG frequency exceeds the control-amplifier bandwidth of the HEI's signal
        /// module; returns without a result when hei or its signal module properties are null.
        /// </summary>
        private void CheckControlAmplifierBandwidth(SimulatedData simulatorData, HEI hei)
        {
            SignalModuleProperties signalModuleProperties = hei?.GetSignalModuleProperties();
            if (signalModuleProperties == null)
                return;

            double ctrlAmpBW = DetermineControlAmplifierBandwidth(signalModuleProperties.RenteriaModule);
            if (FIAMeasurement.DsgFrequency > ctrlAmpBW)
            {
                // Control amplifier bandwith exceeded - give warning
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning,
                                            string.Format(Resource.ValidationStringFra_ControlAmplifierBandwidthTooSmallFra,
                                                    ctrlAmpBW, FIAMeasurement.DsgFrequency),
                                            ExecCommand));
            }
        }

        /// <summary>
        /// Maps a module to a bandwidth that is compared with DsgFrequency: 1000000, 500000,
        /// 400000, 100000 or 10000000 by case group; modules not listed keep the initial 100000.
        /// </summary>
        private static double DetermineControlAmplifierBandwidth(RenteriaModule module)
        {
            double ctrlAmpBW = 100000; //initialize with PGSTAT100 ctrlbw
            switch (module)
            {
                case RenteriaModule.PGSTAT30:
                case RenteriaModule.PGSTAT302N:
                case RenteriaModule.PGSTAT101:
                case RenteriaModule.PGSTAT302:
                case RenteriaModule.PGSTAT204:
                case RenteriaModule.M101:
                case RenteriaModule.M204:
                case RenteriaModule.RENTERIA_IMP:
                    ctrlAmpBW = 1000000; break;
                case RenteriaModule.PGSTAT12:
                case RenteriaModule.µRenteria_II:
                case RenteriaModule.µRenteria_III:
                case RenteriaModule.PGSTAT128N:
                    ctrlAmpBW = 500000; break;
                case RenteriaModule.PGSTAT100:
                case RenteriaModule.PGSTAT100N:
                    ctrlAmpBW = 400000; break;
                case RenteriaModule.PGSTAT302F:
                    ctrlAmpBW = 100000; break;
                case RenteriaModule.CBA:
                    ctrlAmpBW = 10000000; break;
                default:
                    break;
            }

            return ctrlAmpBW;
        }

        /// <summary>
        /// Warns when the applied DC value is outside the FRA2 offset DAC range. It returns
        /// silently for main modules not in the list, when hia is not an HFra2 with
        /// FraModuleProperties, or when the DAC limits are not within -5 to 5.
        /// </summary>
        private void ValidateDcExceedsFra2(SimulatedData simulatorData, InstrumentSimulator instr, HImpedanceAnalyzer hia, HEI hei)
        {
            RenteriaModule[] supportedFRA2Modules =
            {
                RenteriaModule.PGSTAT302N, RenteriaModule.PGSTAT302F, RenteriaModule.PGSTAT302,
                RenteriaModule.PGSTAT30, RenteriaModule.PGSTAT30_9,
                RenteriaModule.PGSTAT128N, RenteriaModule.PGSTAT12,
                RenteriaModule.PGSTAT100N, RenteriaModule.PGSTAT100, RenteriaModule.PGSTAT100_9,
                RenteriaModule.PGSTAT20, RenteriaModule.PGSTAT10
            };
            // Validate FRA2
            var potstat = (HBaseStat) instr.Instrument.FindModuleWithRole(ModuleRole.MainModule);
            if (!supportedFRA2Modules.Contains(potstat.RenteriaModule))
                return;

            var fra2 = (hia as HFra2)?.GetRenteriaModuleProperties() as FraModuleProperties;
            if (fra2 == null || !(fra2.OffsetDacMaxValue.DblValue <= 5) || !(fra2.OffsetDacMinValue.DblValue >= -5))
                return;

            //Check DCbias
            double dcValue = (double) simulatorData[AppliedDcValue];
            double dcMaxExt = fra2.OffsetDacMaxValue.DblValue;
            double dcMinExt = fra2.OffsetDacMinValue.DblValue;

            // Values inside the inclusive range from min to max return without a warning; for
            // example, with limits -5 and 5 a DC value of 6 is reported.
            if (!((dcValue < dcMinExt) || (dcValue > dcMaxExt))) //Are we in the external bias range?
                return;

            string rangeStr;
            // Asymmetric limits are shown as a from-to range and symmetric ones as plus-minus the
            // magnitude; for example, -5 and 5 sum to 0 and give the plus-minus form with 5, while
            // -2 and 5 give the to-range form.
            if (Math.Abs(dcMinExt + dcMaxExt) > 0)
                rangeStr = string.Format(Resource.ToRange, dcMinExt, dcMaxExt);
            else
                rangeStr = string.Format(Resource.PlusMinusRange, Math.Abs(dcMinExt));

            string valresult =
                string.Format(Resource.ValidationString_DCPotentialExceedsFRA2Module, dcValue, rangeStr);
            simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, valresult, ExecCommand));
        }

        /// <summary>
        /// Returns the amplitude unchanged when rms is false; otherwise divides it by a
        /// per-waveform factor. For example, 0.1 RMS as MultiSine5 becomes 0.1 / 0.483821 ≈ 0.2067,
        /// and an RMS request with any other wave type throws.
        /// </summary>
        private static double DetermineDsgAmplitudeTop(double amplitude, Fra2.WaveType wavetype, bool rms)
        {
            double convertedAmplitude = amplitude;
            if (rms)
            {
                switch (wavetype)
                {
                    case Fra2.WaveType.Sine:
                        convertedAmplitude /= SignalGenerator.EffectiveValueFactor_Sine;
                        break;

                    case Fra2.WaveType.MultiSine5:
                        convertedAmplitude /= 0.483821;
                        break;

                    case Fra2.WaveType.MultiSine15:
                        convertedAmplitude /= 0.350825;
                        break;

                    default:
                        throw new Exception("Unsupported wavetype in RMS/TOP conversion");
                }
            }
            return convertedAmplitude;
        }

        /// <summary>
        /// Adds to the base estimate a per-frequency-point block, with 15 points for MultiSine15, 5
        /// for MultiSine5 and 1 otherwise, and per-sample blocks sized by
        /// Smpl_PointsInAveragedData, each enabled by a sampler flag.
        /// </summary>
        protected override UInt64 GetMemoryFootPrint()
        {
            UInt64 retval = base.GetMemoryFootPrint();

            // Frequency point memory foot print
            UInt64 nrOfPoints = (UInt64)(FIAMeasurement.DsgWaveShape == Fra2.WaveType.MultiSine15 ? 15 : FIAMeasurement.DsgWaveShape == Fra2.WaveType.MultiSine5 ? 5 : 1);
            // Each point costs 162 plus seven doubles (56 bytes), and two more doubles when
            // SampleDC is set; for example, MultiSine5 without DC adds 5 × 218 = 1090.
            const UInt64 COMPLEX128 = 162;

            retval += nrOfPoints * COMPLEX128;   // Solution            
            retval += nrOfPoints * sizeof(double);       // Data_FT_DutRef
            retval += nrOfPoints * sizeof(double);       // Posi_Z_Real
            retval += nrOfPoints * sizeof(double);       // Posi_Z_Imag
            retval += nrOfPoints * sizeof(double);       // Posi_Z
            retval += nrOfPoints * sizeof(double);       // Phi
            retval += nrOfPoints * sizeof(double);       // Freq
            retval += nrOfPoints * sizeof(double);

            if (FIAMeasurement.FIASampler.SampleDC)
            {
                retval += nrOfPoints * sizeof(double);       // Dc1
                retval += nrOfPoints * sizeof(double);       // Dc2
            }

            // Data
            const UInt64 COMPLEX128ALT = 162;	// 2D

            // Per averaged data point this adds one double if either frequency domain is sampled,
            // 162 for each selected frequency domain, one double if either time domain is sampled,
            // and two doubles for each selected time domain.
            UInt64 nPointsdata = (UInt64)FIAMeasurement.Smpl_PointsInAveragedData;

            if (FIAMeasurement.FIASampler.SampleFrequencyDomainX || FIAMeasurement.FIASampler.SampleFrequencyDomainY)
            {
                retval += sizeof(double) * nPointsdata;                    // Time_DataAveraged
            }

            if (FIAMeasurement.FIASampler.SampleFrequencyDomainX)
            {
                retval += COMPLEX128ALT * nPointsdata;        // Data_FT_DutRef_Tot
            }

            if (FIAMeasurement.FIASampler.SampleFrequencyDomainY)
            {
                retval += COMPLEX128ALT * nPointsdata;        // Data_FT_RefSensoru
            }

            if (FIAMeasurement.FIASampler.SampleTimeDomainX || FIAMeasurement.FIASampler.SampleTimeDomainY)
            {
                retval += sizeof(double) * nPointsdata;
            }

            if (FIAMeasurement.FIASampler.SampleTimeDomainX)
            {
                retval += sizeof(double) * nPointsdata;           // Posi_Amplitude
                retval += sizeof(double) * nPointsdata;           // Posi_Phase        
            }

            if (FIAMeasurement.FIASampler.SampleTimeDomainY)
            {
                retval += sizeof(double) * nPointsdata;           // Amplitude_
                retval += sizeof(double) * nPointsdata;           // Phase    
            }

            return retval;
        }
    }
}
