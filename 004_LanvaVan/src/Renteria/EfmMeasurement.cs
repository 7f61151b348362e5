/*
 * Runs an electrochemical frequency modulation measurement. The signal generator drives a custom
 * multisine at the base frequency times two integer multipliers. The base measurement collects the
 * raw frequency, X and Y spectra, and corrosion results are derived from the response lines. All
 * inputs and results live in CommandParameters13, so each property reads and writes there. OnStart
 * pushes the multipliers to the impedance analyzer, sets integration cycles, runs the base
 * measurement with the generator connected, trims the spectra and then calls PerformCalculations,
 * which fills the result parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using LanvaVan.Renteria.FIA.IA;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Maths;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Serializable so the parameter collection travels with the object; OnDeserialized below adds
    /// the Jcorrosion parameter to instances stored without it.
    /// </summary>
    [Serializable]
    public class EfmMeasurement : FIAMeasurement
    {
        /// <summary>Names of specific parameters.</summary>
        public const string Multiplier1Parameter = "Multiplier1";

        /// <summary>
        /// These names are the keys into CommandParameters13, and each property below reads or
        /// writes the entry under its key, so changing a string changes the key looked up and
        /// stored.
        /// </summary>
        public const string Multiplier2Parameter = "Multiplier2";
        public const string NumberOfCyclesParameter = "NumberOfCycles";
        public const string CorrosionProcessParameter = "CorrosionProcess";
        public const string DensityParameter = "Density";
        public const string EquivalentWeightParameter = "EquivalentWeight";
        public const string SurfaceAreaParameter = "SurfaceArea";
        public const string CurrentDensityParameter = "CurrentDensity";
        public const string JcorrosionParameter = "jCorrosion";
        public const string IcorrosionParameter = "iCorrosion";
        public const string SlopeAnodicParameter = "SlopeAnodic";
        public const string SlopeCathodicParameter = "SlopeCathodic";
        public const string CausalityFactor2Parameter = "CausalityFactor2";
        public const string CausalityFactor3Parameter = "CausalityFactor3";
        public const string CorrosionRateParameter = "CorrosionRate";
        public const string PolarizationResistanceParameter = "PolarizationResistance";

        /// <summary>Conversion factor from corrosion current density to corrosion rate (mm/year).</summary>
        private const double CorrosionRateFactor = 3270.6446388643085;

        /// <summary>
        /// Constructor. Create and intialize a new instance.
        /// </summary>
        public EfmMeasurement()
        {
            // Chained assignment gives the localized text, name and view data id the same string.
            LocalizedText =
            Name =
            ViewDataID = "EfmMeasurement";
            IsGlobalOption = false;
            // DSG Parameters for EFM
            DsgWaveShape = Fra2.WaveType.CustomMultiSine;
            DsgFrequency = 0.1;
            DsgAmplitude = 0.01;
            AmplitudeRms = false;

            FIASampler.SampleTimeDomainX = FIASampler.SampleTimeDomainY = true;
            FIASampler.SampleFrequencyDomainX = FIASampler.SampleFrequencyDomainY = true;

            FIASampler = FIASampler;

            // Remove non-EIS command parameters
            CommandParameters13["CurrentRangeError"].ParameterType = ParameterType.None;

            // Remove 'old' conflicting Fra2 time and frequency command parameters
            CommandParameters13["Time"].ParameterType = ParameterType.None;
            CommandParameters13["Frequency"].ParameterType = ParameterType.None;
            CommandParameters13["H_Argument"].ParameterType = ParameterType.None;
            CommandParameters13["H_Imaginary"].ParameterType = ParameterType.None;
            CommandParameters13["H_Modulus"].ParameterType = ParameterType.None;
            CommandParameters13["H_Phase"].ParameterType = ParameterType.None;
            CommandParameters13["H_Real"].ParameterType = ParameterType.None;

            // User inputs with their defaults: multipliers 2 and 5 give lines at 0.2 and 0.5 from
            // the 0.1 base frequency. Density, equivalent weight and area feed CorrosionRate and
            // Icorrosion.
            CommandParameters13.Add(new CommandParameter(Multiplier1Parameter, Multiplier1Parameter, new ParameterObject(2)));
            CommandParameters13.Add(new CommandParameter(Multiplier2Parameter, Multiplier2Parameter, new ParameterObject(5)));
            CommandParameters13.Add(new CommandParameter(NumberOfCyclesParameter, NumberOfCyclesParameter, new ParameterObject(4)));
            CommandParameters13.Add(new CommandParameter(DensityParameter, DensityParameter, new ParameterObject(7.87), IParameterDirection.In, "g/cm³"));
            CommandParameters13.Add(new CommandParameter(EquivalentWeightParameter, EquivalentWeightParameter, new ParameterObject(27.92), IParameterDirection.In, "g/mol"));
            CommandParameters13.Add(new CommandParameter(SurfaceAreaParameter, SurfaceAreaParameter, new ParameterObject(1d), IParameterDirection.In, "cm²"));
            // Output signal, replaced with a new list on each PerformCalculations call.
            CommandParameters13.Add(new CommandParameter(CurrentDensityParameter, CurrentDensityParameter, new ParameterObject(new List<double>()), IParameterDirection.Out, "A/cm²", ParameterType.Signal));
            // Selects which set of corrosion formulas PerformCalculations applies.
            CommandParameters13.Add(new CommandParameter(CorrosionProcessParameter, CorrosionProcessParameter, new ParameterObject(CorrosionProcessType.Active)));

            // Result parameters start with empty values and are written only by
            // PerformCalculations through the private setters.
            CommandParameters13.Add(new CommandParameter(SlopeAnodicParameter, SlopeAnodicParameter, new ParameterObject(),
                IParameterDirection.Out, "V/dec", ParameterType.Result));
            CommandParameters13.Add(new CommandParameter(SlopeCathodicParameter, SlopeCathodicParameter, new ParameterObject(),
                IParameterDirection.Out, "V/dec", ParameterType.Result));
            CommandParameters13.Add(new CommandParameter(JcorrosionParameter, "Jcorrosion", new ParameterObject(),
                IParameterDirection.Out, "A/cm²", ParameterType.Result));
            CommandParameters13.Add(new CommandParameter(IcorrosionParameter, "Icorrosion", new ParameterObject(),
                IParameterDirection.Out, "A", ParameterType.Result));
            CommandParameters13.Add(new CommandParameter(CorrosionRateParameter, CorrosionRateParameter, new ParameterObject(),
                IParameterDirection.Out, "mm/year", ParameterType.Result));
            CommandParameters13.Add(new CommandParameter(PolarizationResistanceParameter, PolarizationResistanceParameter, new ParameterObject(),
                IParameterDirection.Out, Symbols.Ohm, ParameterType.Result));
            CommandParameters13.Add(new CommandParameter(CausalityFactor2Parameter, CausalityFactor2Parameter, new ParameterObject(),
                IParameterDirection.Out, ParameterType.Result));
            CommandParameters13.Add(new CommandParameter(CausalityFactor3Parameter, CausalityFactor3Parameter, new ParameterObject(),
                IParameterDirection.Out, ParameterType.Result));

            // Called after all the Adds so the parameters added above are parented to this
            // measurement.
            CommandParameters13.SetParent(this);
        }

        /// <summary>
        /// Multiplier of the <see cref="DsgFrequency">base frequency</see> for the first frequency.
        /// <para>Default value = 2.</para>
        /// </summary>
        public int Multiplier1
        {
            get { return CommandParameters13[Multiplier1Parameter].ValueAsInt; }
            set { CommandParameters13[Multiplier1Parameter].Value = value; }
        }

        /// <summary>
        /// Multiplier of the <see cref="DsgFrequency">base frequency</see> for the second frequency.
        /// <para>Default value = 5.</para>
        /// </summary>
        public int Multiplier2
        {
            get { return CommandParameters13[Multiplier2Parameter].ValueAsInt; }
            set { CommandParameters13[Multiplier2Parameter].Value = value; }
        }

        /// <summary>
        /// Number of periods to be measured.
        /// <para>Default value = 4.</para>
        /// </summary>
        public int NumberOfCycles
        {
            get { return CommandParameters13[NumberOfCyclesParameter].ValueAsInt; }
            set { CommandParameters13[NumberOfCyclesParameter].Value = value; }
        }

        /// <summary>
        /// Type of corrosion process the sample is undergoing.
        /// <para>Default value = Active.</para>
        /// </summary>
        public CorrosionProcessType CorrosionProcess
        {
            // Unboxing cast of the stored object; it throws if the parameter holds anything other
            // than this enum.
            get { return (CorrosionProcessType)CommandParameters13[CorrosionProcessParameter].Value; }
            set { CommandParameters13[CorrosionProcessParameter].Value = value; }
        }

        /// <summary>
        /// Equals to <see cref="DsgFrequency"/> times <see cref="Multiplier1">first multiplier</see>.
        /// </summary>
        public double Frequency1
        {
            // Example: DsgFrequency 0.1 and Multiplier1 2 give 0.2. PerformCalculations looks this
            // value up exactly in RawFrequencies, so it must match a listed frequency.
            get { return DsgFrequency * Multiplier1; }
        }

        /// <summary>
        /// Equals to <see cref="DsgFrequency"/> times <see cref="Multiplier2">second multiplier</see>.
        /// </summary>
        public double Frequency2
        {
            // With the defaults, 0.1 × 5 = 0.5; OnStart keeps frequencies up to 3 × this value,
            // which is 1.5.
            get { return DsgFrequency * Multiplier2; }
        }

        /// <summary>
        /// Density of the investigated metal (g/cm3).
        /// <para>Default: 7.87 (iron).</para>
        /// </summary>
        public double Density
        {
            get { return CommandParameters13[DensityParameter].ValueAsDouble; }
            set { CommandParameters13[DensityParameter].Value = value; }
        }

        /// <summary>
        /// Equivalent weight (mass) of the investigated metal (g/mol).
        /// <para>Default: 27.92 (iron).</para>
        /// </summary>
        public double EquivalentWeight
        {
            get { return CommandParameters13[EquivalentWeightParameter].ValueAsDouble; }
            set { CommandParameters13[EquivalentWeightParameter].Value = value; }
        }

        /// <summary>
        /// Geometrical surface area of the investigated sample (cm2).
        /// <para>Default: 1 cm2.</para>
        /// </summary>
        public double SurfaceArea
        {
            get { return CommandParameters13[SurfaceAreaParameter].ValueAsDouble; }
            set { CommandParameters13[SurfaceAreaParameter].Value = value; }
        }

        /// <summary>
        /// Current density spectrum.
        /// </summary>
        public List<double> CurrentDensity
        {
            get { return (List<double>)CommandParameters13[CurrentDensityParameter].Value; }
            set { CommandParameters13[CurrentDensityParameter].Value = value; }
        }

        /// <summary>
        /// Average corrosion current density.
        /// </summary>
        public double Jcorrosion
        {
            get { return CommandParameters13[JcorrosionParameter].ValueAsDouble; }
            private set { CommandParameters13[JcorrosionParameter].Value = value; }
        }

        /// <summary>
        /// Corrosion current.
        /// </summary>
        public double Icorrosion
        {
            get { return CommandParameters13[IcorrosionParameter].ValueAsDouble; }
            private set { CommandParameters13[IcorrosionParameter].Value = value; }
        }

        /// <summary>
        /// Anodic Tafel coefficient.
        /// </summary>
        public double SlopeAnodic
        {
            get { return CommandParameters13[SlopeAnodicParameter].ValueAsDouble; }
            private set { CommandParameters13[SlopeAnodicParameter].Value = value; }
        }

        /// <summary>
        /// Cathodic Tafel coefficient.
        /// </summary>
        public double SlopeCathodic
        {
            get { return CommandParameters13[SlopeCathodicParameter].ValueAsDouble; }
            private set { CommandParameters13[SlopeCathodicParameter].Value = value; }
        }

        /// <summary>
        /// Causality factor (harmonic 2).
        /// </summary>
        public double CausalityFactor2
        {
            get { return CommandParameters13[CausalityFactor2Parameter].ValueAsDouble; }
            private set { CommandParameters13[CausalityFactor2Parameter].Value = value; }
        }

        /// <summary>
        /// Causality factor (harmonic 3).
        /// </summary>
        public double CausalityFactor3
        {
            get { return CommandParameters13[CausalityFactor3Parameter].ValueAsDouble; }
            private set { CommandParameters13[CausalityFactor3Parameter].Value = value; }
        }

        /// <summary>
        /// Corrosion rate.
        /// </summary>
        public double CorrosionRate
        {
            get { return CommandParameters13[CorrosionRateParameter].ValueAsDouble; }
            private set { CommandParameters13[CorrosionRateParameter].Value = value; }
        }

        /// <summary>
        /// Polarization resistance.
        /// </summary>
        public double PolarizationResistance
        {
            get { return CommandParameters13[PolarizationResistanceParameter].ValueAsDouble; }
            private set { CommandParameters13[PolarizationResistanceParameter].Value = value; }
        }

        public override double GetEstimatedDuration()
        {
            // Mirrors the settings OnStart applies, so the base estimate sees the same integration
            // settings the run will use.
            Smpl_IntegrationTime = 0;
            // Integer division: 4 cycles with Multiplier1 2 gives 2 integration cycles, while 4
            // with Multiplier1 5 gives 0, raised to 1 by Math.Max. A Multiplier1 of zero throws
            // DivideByZeroException; SimEfmMeasurement.Validate flags that case.
            Smpl_IntegrationCycles = Math.Max(1, NumberOfCycles / Multiplier1);
            return base.GetEstimatedDuration();
        }

        public override SimulatorBase GetSimulator()
        {
            return new SimEfmMeasurement(this);
        }

        /// <summary>
        /// Reads RawFrequencies, RawFFTX and RawFFTY as position-aligned lists, so it must run
        /// after OnStart trims them. It writes every result parameter. Jcorrosion and the Tafel
        /// slopes are set first because CorrosionRate, Icorrosion and PolarizationResistance are
        /// derived from them.
        /// </summary>
        public void PerformCalculations()
        {
            // calculates:
            // current density
            CurrentDensity = RawFFTY.Select(current => current.ToDouble(System.Globalization.CultureInfo.CurrentCulture) / SurfaceArea).ToList();

            // Mean X-spectrum modulus at the two driving lines, used as the amplitude term in the
            // slope formulas. IndexOf needs an exact double match; for an absent frequency it
            // returns -1 and the indexer throws.
            double fft = (RawFFTX[RawFrequencies.IndexOf(Frequency1)].Modulus + RawFFTX[RawFrequencies.IndexOf(Frequency2)].Modulus) / 2.0;

            // Frequencies become decimal keys because Convert.ToDecimal rounds a double to 15
            // significant digits. That lets sums such as base2 - base1 (0.5 - 0.2 = 0.3) compare
            // equal to the listed 0.3 even where double arithmetic would differ in the last bit.
            var base1 = Convert.ToDecimal(Frequency1);
            var base2 = Convert.ToDecimal(Frequency2);
            // Pairs each frequency with its current density. Zip stops at the shorter list, and
            // ToDictionary throws if two frequencies round to the same decimal.
            var dict = RawFrequencies.Zip(CurrentDensity, (f, c) => new { Key = Convert.ToDecimal(f), Value = c })
                                     .ToDictionary(kv => kv.Key, kv => kv.Value);
            var harmonics = new List<double>
            {
                (dict[base1] + dict[base2]) / 2, // HR1
                (dict[base2 - base1] + dict[base2 + base1]) / 2, // HR2
                (dict[base2 - 2 * base1] + dict[2 * base2 - base1] + dict[base2 + 2 * base1] + dict[2 * base2 + base1]) / 4, // HR3
                dict[2 * base1], // AC1
                dict[2 * base2], // AC2
                dict[3 * base1], // AC3
                dict[3 * base2]  // AC4
            };

            // corrosion current
            switch (CorrosionProcess)
            {
                // Active: both Tafel slopes come from HR1, HR2 and HR3 through g. If 8·HR1·HR3 is
                // smaller than 3·HR2², the square root is NaN and so are all results.
                case CorrosionProcessType.Active:
                    {
                        double g = Math.Sqrt(8 * harmonics[0] * harmonics[2] - 3 * Math.Pow(harmonics[1], 2));
                        Jcorrosion = Math.Pow(harmonics[0], 2) / (2 * g);
                        SlopeAnodic = Math.Log(10) * harmonics[0] * fft / (harmonics[1] + g);
                        // The denominator is g − HR2, so when g equals HR2 the cathodic slope
                        // becomes infinite.
                        SlopeCathodic = Math.Log(10) * harmonics[0] * fft / (-harmonics[1] + g);
                        break;
                    }
                // Diffusion: the cathodic slope is taken as infinite, so only HR1 and HR2 are
                // used.
                case CorrosionProcessType.Diffusion:
                    {
                        Jcorrosion = Math.Pow(harmonics[0], 2) / (2 * harmonics[1]);
                        SlopeAnodic = Math.Log(10) * harmonics[0] * fft / (2 * harmonics[1]);
                        SlopeCathodic = double.PositiveInfinity;
                        break;
                    }
                // Passive, and any other enum value, mirrors the diffusion case with the anodic
                // slope infinite instead of the cathodic one.
                default:
                    {
                        Jcorrosion = Math.Pow(harmonics[0], 2) / (2 * harmonics[1]);
                        SlopeAnodic = double.PositiveInfinity; // Infinity
                        SlopeCathodic = Math.Log(10) * harmonics[0] * fft / (2 * harmonics[1]);
                        break;
                    }
            }

            // Causality factors
            CausalityFactor2 = 2 * harmonics[1] / (harmonics[3] + harmonics[4]);
            // Pairs HR3 (index 2) with the third-order harmonics AC3 and AC4 (indexes 5 and 6), as
            // the line above pairs HR2 with AC1 and AC2.
            CausalityFactor3 = 2 * harmonics[2] / (harmonics[5] + harmonics[6]);

            // Corrosion rate
            CorrosionRate = Jcorrosion * CorrosionRateFactor * EquivalentWeight / Density;

            // Corrosion current
            Icorrosion = Jcorrosion * SurfaceArea;

            // polarization resistance
            double resemTafel = 1.0 / (Math.Log(10) * (1.0 / SlopeAnodic + 1.0 / SlopeCathodic));
            // resemTafel is the Stern-Geary coefficient B = ba·bc / (ln10·(ba + bc)). An infinite
            // slope makes its reciprocal zero, so B reduces to the finite slope over ln10.
            // Dividing by Icorrosion gives the resistance, and a zero current gives infinity.
            PolarizationResistance = resemTafel / Icorrosion;
        }

        /// <summary>
        /// Start the measurement sequence.
        /// </summary>
        /// <param name="args">Measurement arguments.</param>
        protected override void OnStart(object[] args)
        {
            // The cast throws InvalidCastException if the analyzer is not an ImpedanceAnalyzerIA.
            // The multipliers are set before base.OnStart runs the measurement.
            var ima = (ImpedanceAnalyzerIA)ImpedanceAnalyzer;

            ima.CustomFrequencyMultiplier1 = Multiplier1;
            ima.CustomFrequencyMultiplier2 = Multiplier2;

            // Same integration settings as GetEstimatedDuration, so the estimate matches the run.
            Smpl_IntegrationTime = 0;
            Smpl_IntegrationCycles = Math.Max(1, NumberOfCycles / Multiplier1);

            // connect to DSG
            ima.Dsg = true;

            // Runs the base measurement while the DSG is connected; afterwards the raw frequency
            // and spectrum lists are trimmed below.
            base.OnStart(args);

            // disconnect from DSG
            ima.Dsg = false;

            // truncate to [BaseFrequency, 3 * HighFrequency]
            var indexes = RawFrequencies.Where(f => f >= DsgFrequency && f <= 3.0 * Frequency2).Select(f => RawFrequencies.IndexOf(f)).ToList();
            // The three lists are filtered with one index set so entries stay aligned by position.
            // Because Validate requires Multiplier2 > 2·Multiplier1, f2 − 2·f1 is at least the
            // base frequency, so the lowest HR3 line stays in the window. IndexOf returns the
            // first match, so a repeated frequency keeps only its first position.
            RawFrequencies = RawFrequencies.Where((f, i) => indexes.Contains(i)).ToList();
            RawFFTX = RawFFTX.Where((f, i) => indexes.Contains(i)).ToList();
            RawFFTY = RawFFTY.Where((f, i) => indexes.Contains(i)).ToList();

            // Works on the trimmed spectra; any lookup exception from the calculations propagates
            // out of OnStart.
            PerformCalculations();
        }

        /// <summary>
        /// Runs after deserialization. An object stored without the Jcorrosion parameter gets it
        /// added, with Parent set directly since it is added outside the constructor. Only this
        /// parameter is checked, and its value stays empty until PerformCalculations runs.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (!CommandParameters13.Contains(JcorrosionParameter))
            {
                var param = new CommandParameter(JcorrosionParameter, "Jcorrosion", new ParameterObject(),
                    IParameterDirection.Out, "A/cm²", ParameterType.Result)
                {
                    Parent = this
                };
                CommandParameters13.Add(param);
            }
        }

        /// <summary>
        /// Selects the PerformCalculations branch; Passive has no case of its own and is handled by
        /// the default branch.
        /// </summary>
        public enum CorrosionProcessType
        {
            Active,
            Diffusion,
            Passive,
        }
    }
}
