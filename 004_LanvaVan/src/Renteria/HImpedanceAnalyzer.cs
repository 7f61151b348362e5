/*
 * Base class for impedance-analyzer module wrappers. Subclasses supply the acquisition settings,
 * wave type and frequencies of interest, while Amplitude and Frequency are forwarded to the
 * connected ImpedanceAnalyzer object. The nested descriptor publishes four value names that
 * get-set values can bind to and gives each its own execution ranking, deferring to the base
 * descriptor for any other name. GetGetSetValueDescriptor hands out the descriptor the subclass
 * builds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanvaVan.Utils;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Maths.Functions;
using RenteriaHw = LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria
{
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class HImpedanceAnalyzer : HRenteriaModuleBase, IGetSetValueDescriptor
    {
        public abstract FIASettings GetFIASettings();
        public abstract Fra2.WaveType GetWaveType(double frequency, Fra2.WaveType wavetype);
        public abstract IList<double> GetFrequenciesOfInterest(double frequency, Fra2.WaveType wavetype);
        public abstract object GetModuleSpecificFIASettings(double frequency);

        protected HImpedanceAnalyzer(int index)
            : base(index)
        {
        }

        public ImpedanceAnalyzer GetImpedanceAnalyzer()
        {
            // The as cast gives null both when nothing is connected and when the embedded object
            // is another type; the properties below treat both cases as not connected.
            return EObjectBase as ImpedanceAnalyzer;
        }

        public double Amplitude
        {
            get
            {
                ImpedanceAnalyzer ia = GetImpedanceAnalyzer();
                // Reading or writing without a connected analyzer throws rather than returning a
                // default, so callers must connect first.
                if(ia == null) 
                    throw new ApkExceptionEObjectNotConnected();
                return ia.Amplitude;
            }
            set
            {
                ImpedanceAnalyzer ia = GetImpedanceAnalyzer();
                if(ia == null)
                    throw new ApkExceptionEObjectNotConnected();
                ia.Amplitude = value;
            }
        }

        public double Frequency
        {
            get
            {
                ImpedanceAnalyzer ia = GetImpedanceAnalyzer();
                if(ia == null)
                    throw new ApkExceptionEObjectNotConnected();
                return ia.Frequency;
            }
            set
            {
                ImpedanceAnalyzer ia = GetImpedanceAnalyzer();
                if(ia == null)
                    throw new ApkExceptionEObjectNotConnected();
                ia.Frequency = value;
            }
        }

        #region IGetSetValueDescriptor
        public GetSetValueDescriptor GetGetSetValueDescriptor()
        {
            return GetFIAGetSetValueDescriptor();
        }

        protected abstract FIAGetSetValueDescriptor GetFIAGetSetValueDescriptor();

        public abstract class FIAGetSetValueDescriptor : GetSetValueDescriptor
        {
            protected FIAGetSetValueDescriptor(HImpedanceAnalyzer hia)
                : base(hia)
            {
            }

            public override List<string> GetSupportValueNames()
            {
                return ValueNames.GetSupportValueNames();
            }

            public override int GetExecutionRanking(GetSetValue gsv)
            {
                // Ranks fall in steps: Amplitude -500, Frequency -625, Dsg -750, Input50Ohm -850.
                // Among these four, Amplitude gets the highest number and Input50Ohm the lowest;
                // any other name uses the base ranking.
                if(gsv.Name == ValueNames.Amplitude)
                    return -1 * 500;
                if(gsv.Name == ValueNames.Frequency)
                    return -1 * 625;
                if(gsv.Name == ValueNames.Dsg)
                    return -1 * 750;
                if(gsv.Name == ValueNames.Input50Ohm)
                    return -1 * 850;

                return base.GetExecutionRanking(gsv);
            }

            public class ValueNames
            {
                /// <summary>
                /// These strings are compared with GetSetValue.Name in GetExecutionRanking, so
                /// renaming one changes which values receive the special ranks.
                /// </summary>
                public const string Dsg = "Dsg";
                public const string Amplitude = "Amplitude";
                public const string Frequency = "Frequency";
                public const string Input50Ohm = "Input50Ohm";

                internal static List<string> GetSupportValueNames()
                {
                    // A new list is built on each call, so a caller can modify the result without
                    // affecting later calls.
                    return new List<string>
                           {
                               Dsg,
                               Amplitude,
                               Frequency, 
                               Input50Ohm
                           };
                }
            }
        }
        #endregion

    }
}
