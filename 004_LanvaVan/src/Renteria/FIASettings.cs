/*
 * Base class holding the timing and sampling figures of an acquisition: the applied sine cycles as
 * input, and the derived raw-data cycles, averaged-data cycles and points, acquisition time and
 * point spacing. Subclasses implement the CalculateSettings overloads, which return a settings
 * object whose derived values are filled in through the protected setters. They also implement
 * IsUnderSampled, which ToString uses to tag the result. The Category and Description attributes
 * group and label the properties for component-model designers such as a property grid.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace LanvaVan.Renteria
{
    [Serializable]
    public abstract class FIASettings
    {
        protected const string Catagory_InputSettings = "Input settings";
        protected const string Catagory_InputSettingsAdd = "Input settings (additional)";
        protected const string Catagory_Settings = "Module settings";
        protected const string Catagory_Output = "Calculated settings";
        protected const string Catagory_Validation = "Validation";

        /// <summary>
        /// Decides whether ToString tags the result "u" or "o".
        /// </summary>
        protected abstract bool IsUnderSampled();

        /// <summary>
        /// This overload also takes the additions per point; the four-argument form below omits
        /// them.
        /// </summary>
        public abstract FIASettings CalculateSettings(double frequencyApplied, int cyclesOfAppliedFrequency, int cyclesInAveragedData, int pointsInAveragedData, int additionsPerPoint);

        /// <summary>
        /// The false flag makes callers of this overload get only a compiler warning, not an error.
        /// </summary>
        [Obsolete("Calculation (1) old fashion, with prime problem", false)]
        internal abstract FIASettings CalculateSettings(double frequencyApplied, int cyclesOfAppliedFrequency, int pointsInAveragedData, double minPointsPerCycleInAverageData);

        public abstract FIASettings CalculateSettings(double frequencyApplied, int cyclesOfAppliedFrequency, int cyclesInAveragedData, int pointsInAveragedData);

        #region - Input settings (additional) -
        [Category(Catagory_InputSettingsAdd)]
        [Description("Desired integration time")]
        public double IntegrationTime
        {
            get;
            set;
        }
        [Category(Catagory_InputSettingsAdd)]
        [Description("Desired integration cycles")]
        public int IntegrationCycles
        {
            get;
            set;
        }
        [Category(Catagory_Output)]
        [Description("Error (%) accumelated by periodic noise (line frequency) suppression")]
        public double PeriodicErrorAccumelation
        {
            get;
            set;
        }
        #endregion

        #region - Input settings -
        [Category(Catagory_InputSettings)]
        [Description("Sinus cycles of applied frequency")]
        public double CyclesOfAppliedFrequency 
        { 
            get; 
            protected set; 
        }
        #endregion

        #region - Calculated settings -
        [Category(Catagory_Output)]
        [Description("Sinus cycles in raw data memoery of the (alias) frequency")]
        public int CyclesInRawData 
        { 
            get;
            protected set;
        }

        /// <summary>
        /// Unlike most calculated values, this has a public setter, so it can be changed after
        /// calculation, and PointsPerCycleInAveragedData follows the change.
        /// </summary>
        [Category(Catagory_Output)]
        [Description("Total number of points in averaged data (i.e. fft-size)")]
        public int PointsInAveragedData 
        {
            get;
            set;
        }

        [Category(Catagory_Output)]
        [Description("Sinus cycles in averaged data of the (alias/applied) frequency")]
        public int CyclesInAveragedData
        {
            get; 
            protected set;
        }

        [Category(Catagory_Output)]
        [Description("Points per cycle in averaged data of the (alias/applied) frequency")]
        public int PointsPerCycleInAveragedData
        {
            get
            {
                // Integer division truncates: 1024 points over 10 cycles gives 102. Zero cycles,
                // the default before any calculation sets it, throws DivideByZeroException.
                return PointsInAveragedData / CyclesInAveragedData;
            }
        }

        [Category(Catagory_Output)]
        [Description("Time to acquire the sinus")]
        public virtual double AcquisitionTime
        {
            get;
            protected set;
        }

        [Category(Catagory_Output)]
        [Description("Time between each point in rawadcdata (ie. dt(+N*Tperiod) in caseof undersampling.")]
        public double dTBasis
        {
            get;
            protected set;
        }
        #endregion

        public override string ToString()
        {
            // Example: an undersampled result with 3 applied cycles, 5 averaged cycles and 1024
            // points prints "[u]#C:3->5, fft=1024"; otherwise the tag is "o".
            string s = "o";
            if(IsUnderSampled())
                s = "u";

            return string.Format("[{0}]#C:{1}->{2}, fft={3}", s, CyclesOfAppliedFrequency, CyclesInAveragedData, PointsInAveragedData);
        }


    }
}
