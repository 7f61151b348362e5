/*
 * Turns a requested generator frequency and an integration time into acquisition settings for the
 * Fra2 hardware. Each CalculateSettings overload derives an integration time and hands it to
 * FRA2_ConfigureAdcSettings. That method uses GetConfIndex to pick a frequency band, reads adds,
 * points, dividers and a period count from arrayConfSampling, and estimates the time of one pass.
 * At or above 31250 Hz the undersampling helper sets the average count. Below it, the oversampling
 * helper may also trade adds per point for a larger divider to reach a minimum cycle count. Times
 * are then recomputed from the VCO frequency and the final dividers, and written into a new
 * FIASettingsFra2 that is returned.
 */
using System;
using LanvaVan.Utils;

namespace LanvaVan.Renteria.FIA.Fra2
{
    /// <summary>
    /// Holds one calculation's results. Overlays, SampleFrequency, UnderSampling and AddsPerPoint
    /// are set only inside FRA2_ConfigureAdcSettings, so instances made any other way keep their
    /// defaults.
    /// </summary>
    [Serializable]
    public class FIASettingsFra2 : FIASettings
    {

        #region Public methods

        // Constants

        private const int MAX_CONF_INDEX = 40;
        /// <summary>
        /// Matches the ten columns of each arrayConfSampling row, while MAX_CONF_INDEX matches the
        /// forty entries of ArrayDsgFreq and the forty rows of the table.
        /// </summary>
        private const int NR_CONF_PARAMS = 10;

        private const double VCO_REF_DIV = 65536.0;     // Internal reference divider (2^16)
        /// <summary>
        /// Compared with &gt;=, so exactly 31250 Hz takes the undersampling branch; this value is
        /// also entry 7 of ArrayDsgFreq.
        /// </summary>
        private const double UNDER_OVERSAMPLING_BOUNDARY_FREQ = 31250.0;    // Over/under sampling boundary
        private const double MAX_VCO_FREQ = 32000000.0;                         // ADC 1.0 Hardware Maximum VCO Frequency
        
        /// <summary>
        /// calculate the fia settings
        /// </summary>
        /// <param name="frequencyApplied"></param>
        /// <param name="acquisitionTime"></param>
        /// <param name="minimumCyclesOfAppliedFrequency"></param>
        /// <param name="additionsPerPoint"></param>
        /// <returns></returns>
        private FIASettingsFra2 CalculateSettingsStatic(double frequencyApplied, double acquisitionTime, int minimumCyclesOfAppliedFrequency, int additionsPerPoint)
        {
            // Goes straight to the table-driven calculation. The minimum cycle count only matters
            // in the oversampling branch, where it is a floor for the average count.
            return FRA2_ConfigureAdcSettings(frequencyApplied, acquisitionTime, minimumCyclesOfAppliedFrequency);
        }
  
  
        /// <summary>
        /// переопределяем метод ToString()
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Appends the adds-per-point value left after any halving during the calculation.
            return string.Format("{0}, adds={1}", base.ToString(), this.AddsPerPoint);
        }
        #endregion Public methods

        #region Protected methods

        private int AddsPerPoint 
        { 
            get; 
            set; 
        }

        [Obsolete("Calculation (1) old fashion, with prime problem")]
        internal override FIASettings CalculateSettings(double frequencyApplied, int cyclesOfAppliedFrequency, int pointsInAveragedData, double minPointsPerCycleInAverageData)
        {
            // Only the frequency and cycle count reach the calculation; the two point-related
            // arguments do not affect the result.
            double integrationTime = Impedance.Calculate_AcquisitionTime( frequencyApplied, cyclesOfAppliedFrequency);

            return CalculateSettingsStatic(frequencyApplied, integrationTime, cyclesOfAppliedFrequency, 0);
        }

        public override FIASettings CalculateSettings(
            double frequencyApplied, 
            int cyclesOfAppliedFrequency, 
            int cyclesInAveragedData, 
            int pointsInAveragedData, 
            int additionsPerPoint)
        {
            double integrationTime = Impedance.Calculate_AcquisitionTime(frequencyApplied, cyclesOfAppliedFrequency);

            return CalculateSettingsStatic(frequencyApplied, integrationTime, cyclesOfAppliedFrequency, additionsPerPoint);
        }

        public override FIASettings CalculateSettings(
            double frequencyApplied, 
            int cyclesOfAppliedFrequency, 
            int cyclesInAveragedData, 
            int pointsInAveragedData)
        {
            double integrationTime = Impedance.Calculate_AcquisitionTime(frequencyApplied, cyclesOfAppliedFrequency);

            // Unlike the five-argument overload, this one passes cyclesInAveragedData as the
            // minimum integration cycle count.
            return CalculateSettingsStatic(frequencyApplied, integrationTime, cyclesInAveragedData, 0);
        }

        private static FIASettingsFra2 FRA2_ConfigureAdcSettings(double dsgFrequency, double integrationTime,
            int minIntegrationCycles)
        {


            // --- Check Index to Configuration table --- //

            int index = GetConfIndex(dsgFrequency);
            // GetConfIndex gives -1 only when the frequency is above the first entry of 4000000 or
            // is NaN, so those requests throw here.
            if (index == -1)
            {
                throw new ArgumentException(String.Format("FRA2_ConfigureAdcSettings, f={0}", dsgFrequency));
            }

            FIASettingsFra2 fia = new FIASettingsFra2();
            
            // --- Read Configuration Parameters --- //

            UInt16 waSubFactor = Convert.ToUInt16(arrayConfSampling[index, 0]);                 //Adds per point
            // Columns read from the row: 0 adds per point, 1 averages, 2 points, 7 and 8 the two
            // dividers, 9 the period count; columns 3 to 6 are used only for the final frequency.
            UInt16 waPoints = Convert.ToUInt16(arrayConfSampling[index, 2]);                    //Sine value count (pt num)
            UInt16 waAverages = Convert.ToUInt16(arrayConfSampling[index, 1]);                  //Averages

            byte ciDiv0 = Convert.ToByte(arrayConfSampling[index, 7]);                          // Cic Divider 0
            int iDiv1 = arrayConfSampling[index, 8];                                            // Decimator Divider 1
            int nrOfPeriods = arrayConfSampling[index, 9];                                      // calculated Nr of Periods

            // --- Calculate Nominal Hardware ADCConversion Speed --- //

            // (1) Convert dsgFrequency to real hardware frequency
            int dwWord = System.Convert.ToInt32(((dsgFrequency * VCO_REF_DIV / ArrayDsgFreq[index]) + 0.5));

            // (2) Calculate ADC sampling frequency
            double Freq = (double)dwWord / VCO_REF_DIV;
            // For index 11 the dividers are 4 and 16, so Freq0 = 32000000 / 64 = 500000.
            double Freq0 = MAX_VCO_FREQ / ((ciDiv0) * (iDiv1));
            // Time of one pass before averaging. With 1 add and 1024 points it is 1024 / (0.512 *
            // 500000) ≈ 0.004 s. It only sizes the average count; the stored times are recomputed
            // afterwards.
            double sampleTime = (waSubFactor * waPoints) / (Freq * Freq0);

            // --- Check for Undersampling --- //

            if (dsgFrequency >= UNDER_OVERSAMPLING_BOUNDARY_FREQ)
            {		// Undersampling
                // Only the average count changes on this path; the dividers keep their table
                // values.
                waAverages = ChangeIntegrationParamsUnderSampling
                                                    (sampleTime,            // sampling time [s]
                                                    ref waSubFactor,        // reference to waSubFactor (can change)
                                                    integrationTime);       // Integration time [s]

                fia.UnderSampling = true;
                fia.CyclesInAveragedData = nrOfPeriods;
            }
            else			// Oversampling
            {
                // May halve waSubFactor and double iDiv1 together, which is why both go by ref;
                // the recomputation after the branch uses the updated values.
                waAverages = ChangeIntegrationParamsOverSampling
                    (sampleTime,            // sampling time [s]
                    ref waSubFactor,        // reference to waSubFactor (can change)
                    ref iDiv1,              // reference iDiv1 (can change)
                    integrationTime,        // Integration time [s]
                    minIntegrationCycles);      // MinIntegrationCycles

                fia.CyclesInAveragedData = nrOfPeriods;
                // This value is replaced by sampleTime * dsgFrequency once the final sample time
                // is known.
                fia.CyclesOfAppliedFrequency = fia.CyclesInRawData;
                fia.UnderSampling = false;
            }

            // Recomputes the sampling frequency from the VCO word and the possibly enlarged iDiv1.
            // AcquisitionTime therefore becomes adds × points / Freq0 × the chosen average count.
            double VcoFreq = FraVco.CalculateFrequency(dwWord);
            Freq0 = FraConvSpeed.CalcADCSamplingFrequency(VcoFreq, ciDiv0, iDiv1);
            sampleTime = (double)(waSubFactor * waPoints) / Freq0;
            sampleTime *= Convert.ToDouble(waAverages);
            fia.AcquisitionTime = sampleTime;
            fia.CyclesInRawData = System.Convert.ToInt32(waAverages) * nrOfPeriods;
            fia.CyclesOfAppliedFrequency = sampleTime * dsgFrequency;
            // CyclesInRawData is averages × nrOfPeriods and CyclesInAveragedData is nrOfPeriods,
            // so this ratio equals the average count: 25 averages give 25 overlays.
            fia.Overlays = fia.CyclesInRawData / fia.CyclesInAveragedData;
            fia.SampleFrequency = Freq0;

            // --- Return calculated DSG Frequency --- //

            int waN = arrayConfSampling[index, 5];
            int waM = arrayConfSampling[index, 6];
            int waFactor = arrayConfSampling[index, 3];
            int waRoundFactor = arrayConfSampling[index, 4];

            // From here on, dsgFrequency is the value derived from the VCO frequency and table
            // columns 3 to 6, not the request, and the period computed next uses it.
            dsgFrequency = LanvaVan.Renteria.Fra2.CalcDsgFrequency(VcoFreq, waN, waM, waFactor, waRoundFactor);

            fia.PointsInAveragedData = Convert.ToInt32(waPoints);      // точек в усредненном буфере
            fia.IntegrationTime = integrationTime;                     // время интегрирования
            fia.IntegrationCycles = minIntegrationCycles;              // количество циклов интегрирования

            // calculate subtime of the round generation
            double onebyDsgFrequency = 1 / dsgFrequency;
            // Evaluates left to right as waSubFactor / SampleFrequency, the time between points of
            // the raw data.
            double onebyAdcSampleFrequency = 1 / fia.SampleFrequency * waSubFactor;
            // Removes whole generator periods until the step is at most one period, leaving a
            // value in (0, period]. A 2.5 µs step against a 1 µs period leaves 0.5 µs, while a
            // step already shorter than a period is kept as is.
            while (onebyAdcSampleFrequency > onebyDsgFrequency)
            {
                onebyAdcSampleFrequency -= onebyDsgFrequency;
            }
            fia.dTBasis = onebyAdcSampleFrequency;
            // Stores the adds value after any halving by the oversampling helper.
            fia.AddsPerPoint = waSubFactor;

            return fia;
        }

        /// <summary>
        /// Number of (complete) rounds which represent a buf (fft) copy 
        /// </summary>
        public double Overlays
        {
            get;
            private set;
        }

        /// <summary>
        /// Set to the final ADC sampling frequency from the recomputation, not the first estimate.
        /// </summary>
        public double SampleFrequency
        {
            get;
            private set;
        }

        private bool UnderSampling
        {
            get;
            set;
        }

        /// <summary>
        /// Reports the flag chosen in FRA2_ConfigureAdcSettings; it is false for instances not
        /// built there.
        /// </summary>
        protected override bool IsUnderSampled() { return UnderSampling; }

        private static UInt16 ChangeIntegrationParamsUnderSampling(double sampleTime1Period, ref UInt16 wAddsPerPoint, double integrationTime)
        {
            long NrSame = 1;

            // Only a positive pass time shorter than the integration time raises the count;
            // otherwise one average is kept.
            if ((sampleTime1Period < integrationTime) && (sampleTime1Period > 0))
            {
                // Truncates, so 0.1 s over a 0.004 s pass gives 25; the result is then held within
                // 1 to 4096.
                NrSame = (long)(integrationTime / sampleTime1Period);
                if (NrSame > 4096)
                {
                    NrSame = 4096;
                }
                if (NrSame == 0)
                {
                    NrSame = 1;
                }
            }

            // Keeps adds × averages within 4096: with 8 adds and 1000 averages, the count becomes
            // (long)(512 + 0.5) = 512.
            if ((NrSame * wAddsPerPoint) > 4096)
            {
                NrSame = (long)((double)4096 / (double)wAddsPerPoint + 0.5);
            }

            return Convert.ToUInt16(NrSame);
        }

        private static UInt16 ChangeIntegrationParamsOverSampling(double sampleTime1Period, ref UInt16 wAddsPerPoint,
            ref int iConvDiv, double integrationTime, long minIntegrationCycles)
        {
            long NrSame = 1;

            if ((sampleTime1Period < integrationTime) && (sampleTime1Period > 0))
            {
                NrSame = (long)(integrationTime / sampleTime1Period);
                if (NrSame > 4096)
                {
                    NrSame = 4096;
                }
            }
            // The minimum is a floor at this point, but the 4096 product cap below can pull the
            // count back under it.
            if (NrSame < minIntegrationCycles)
            {
                NrSame = minIntegrationCycles;
            }

            if (NrSame == 0)
            {
                NrSame = 1;
            }

            if ((NrSame * wAddsPerPoint) > 4096)
            {
                NrSame = (long)((double)4096 / (double)wAddsPerPoint + 0.5);
            }
            // While the minimum is unmet, each round doubles the count, halves the adds and
            // doubles the divider, so the product is unchanged. With 4096 adds and a minimum of 8,
            // the count goes from 1 to 8, leaving 512 adds and a divider eight times larger. The
            // loop stops at one add or a divider of 65536.
            while ((NrSame < minIntegrationCycles) && (iConvDiv < 65536) && (wAddsPerPoint > 1))	//not < 1
            {
                NrSame <<= 1;
                wAddsPerPoint = (UInt16)(wAddsPerPoint >> 1);
                iConvDiv <<= 1;
            }

            return Convert.ToUInt16(NrSame);
        }

        private static short GetConfIndex(double frequency)
        {
            short tableindex = -1;

            // The table descends, so the loop stops at the last entry not below the frequency, the
            // narrowest band that still holds it. For example, 1000 Hz gives 11 (1953.1), not 12
            // (976.56), and zero runs to index 39.
            while ((tableindex < MAX_CONF_INDEX - 1) && (frequency <= ArrayDsgFreq[tableindex + 1]))
            {
                tableindex++;
            }
            return tableindex;
        }

        #endregion

        #region Arrays
        // 0-4MHz
        private static double[] ArrayDsgFreq = new double[]
        {	
            4000000, 2000000, 1000000, 500000, 250000, 125000, 62500, 
            UNDER_OVERSAMPLING_BOUNDARY_FREQ, 
            15625, 7812.5, 3906.3, 1953.1, 
            976.56, 488.28, 244.14, 122.07, 61.035, 30.518, 15.259, 
            7.6294, 3.8147, 1.9073, 0.95367, 0.47684, 0.23842, 0.11921,
            0.059605, 0.029802, 0.014901, 0.0074506, 0.0037253, 0.0018626,
            0.000931322, 0.000465661, 0.000232831, 0.000116415, 
            0.000058208, 0.000029104, 0.000014552, 0.000007276
         };

        /// <summary>
        /// Rows line up with ArrayDsgFreq by index, and FRA2_ConfigureAdcSettings reads each row by
        /// the column numbers listed there.
        /// </summary>
        private static int[,] arrayConfSampling = new int[,]
         {
          
          
            {1, 488, 1024,  12,		 0,   65536,  65536,	 7,   7,   128},
            {1, 488, 1024,  11,		 0,   65536,  65536,     9,   11,  192},
            {1, 488, 1024,  10,		 0,   65536,  65536,     7,   19,  160},
            {1, 488, 1024,  9,		 0,   65536,  65536,     5,   15,  176},
            {1, 488, 1024,  8,		 0,   65536,  65536,     5,   29,  136},
            {1, 488, 1024,  7,		 0,   65536,  65536,     5,   59,  156},
            {1, 488, 1024,  6,		 0,   65536,  65536,     7,   83,  138},
            {1, 488, 1024,  5,		 0,   65536,  65536,     4,   16,   64},
            {1, 488, 1024,  4,       0,   65536,  65536,     4,   16,   32},
            {1, 488, 1024,  3,       0,   65536,  65536,     4,   16,   16},
            {1, 488, 1024,  2,       0,   65536,  65536,     4,   16,    8},
            {1, 488, 1024,  1,       0,   65536,  65536,     4,   16,    4},
            {1, 488, 1024,  0,       0,   65536,  65536,     4,   16,    2},
            {1, 488, 1024,  0,       1,   65536,  65536,     4,   16,    1},

            {2, 244, 1024,  0,       2,   65536,  65536,     4,   16,    1},
            {4, 122, 1024,  0,       3,       2,  65536,     4,   16,    1},
            {8,  61, 1024,  0,       3,       4,  65536,     4,   16,    1},
            {16, 31, 1024,  0,       3,       8,  65536,     4,   16,    1},
            {32, 15, 1024,  0,       3,      16,  65536,     4,   16,    1},
            {64,  8, 1024,  0,       3,      32,  65536,     4,   16,    1},
            {128, 4, 1024,  0,       3,      64,  65536,     4,   16,    1},
            {256, 2, 1024,  0,       3,     128,  65536,     4,   16,    1},
            {512, 2, 1024,  0,       3,     256,  65536,     4,   16,    1},
            {1024,1, 1024,  0,       3,     512,  65536,     4,   16,    1},
            {2048,1, 1024,  0,       3,    1024,  65536,     4,   16,    1},
            {4096,1, 1024,  0,       3,    2048,  65536,     4,   16,    1},
            {4096,1, 2048,  0,       3,    4096,  65536,     4,   16,    1},
            {4096,1, 4096,  0,       3,    8192,  65536,     4,   16,    1},
            {4096,1, 4096,  0,       3,   16384,  65536,     4,   32,    1},
            {4096,1, 4096,  0,       3,   32768,  65536,     4,   64,    1},
            {4096,1, 4096,  0,       3,   65536,  65536,     4,  128,    1},
            {4096,1, 4096,  0,       4,       2,  65536,     4,  256,    1},
            {4096,1, 4096,  0,       4,       4,  65536,     4,  512,    1},
            {4096,1, 4096,  0,       4,       8,  65536,     4, 1024,    1},
            {4096,1, 4096,  0,       4,      16,  65536,     4, 2048,    1},
            {4096,1, 4096,  0,       4,      32,  65536,     4, 4096,    1},
            {4096,1, 4096,  0,       4,      64,  65536,     4, 8192,    1},
            {4096,1, 4096,  0,       4,     128,  65536,     4, 16384,   1},
            {4096,1, 4096,  0,       4,     256,  65536,     4, 32768,   1},
            {4096,1, 4096,  0,       4,     512,  65536,     4, 65536,   1}
         };


        #endregion Arrays


    }
}
