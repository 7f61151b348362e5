/*
 * Converts between requested sample times and ADC settings, and builds voltage converters from
 * gain and channel selections. Subclasses supply the device limits and multipliers through the
 * abstract members. The nested HighSpeedSampleTime holds the current conversion frequency, adds
 * per point and sample time, and calls back into its converter for maximum frequencies and valid
 * adds-per-point values. CalculateSettingsForSampleTime picks the settings and then recomputes the
 * sample time from them.
 */
using System.Collections.Generic;

namespace LanvaVan.Renteria
{
    public abstract class HighSpeedSettingsConverter
    {
        public abstract GainChannelSelector CalculateGainChannel1(double upperValue, double lowerValue, LanvaVan.Renteria.GainChannelSelector.Channel1SelectUser channel);
        internal abstract double MaxAdFrequencyForAddition(Adc750.AdcAddsPerPoint addsPerPoint);
        protected abstract bool IsValid(Adc750.AdcAddsPerPoint addsPerPoint);
        protected abstract double MultiplierForGain(int gainAdc);
        protected abstract double MultiplierForChannel1(int channel_Selection);
        protected abstract double MultiplierForChannel2(int channel_Selection);

        HighSpeedSampleTime _highSpeedSampleTime;

        protected HighSpeedSettingsConverter(double minAdFrequency)
        {
            // The nested object only stores this here; it calls the abstract members later, when
            // sample times are computed.
            HighSpeedSampleTimeConverter = new HighSpeedSampleTime(minAdFrequency, this);
        }

        public HighSpeedSampleTime HighSpeedSampleTimeConverter
        {
            get { return _highSpeedSampleTime; }
            private set { _highSpeedSampleTime = value; }
        }

        /// <summary>
        /// Lists every AdcAddsPerPoint value that the subclass's IsValid accepts, in enum order.
        /// </summary>
        public IList<Adc750.AdcAddsPerPoint> ValidAddsPerPoint()
        {
            List<Adc750.AdcAddsPerPoint> list = new List<Adc750.AdcAddsPerPoint>();
            foreach (Adc750.AdcAddsPerPoint i in System.Enum.GetValues(typeof(Adc750.AdcAddsPerPoint)))
            {
                if(IsValid(i))
                    list.Add(i);
            }
            return list;
        }

        /// <summary>
        /// Adds per point divided by the interval: 8 adds over an interval of 0.00001 give 800000.
        /// </summary>
        public static double GetConversionFrequency(double intervalTime, Adc750.AdcAddsPerPoint addsPerPoint)
        {
            return System.Convert.ToDouble(Adc750.GetAddsPerPointCount(addsPerPoint)) / intervalTime;
        }

        public HighSpeedVoltageConverter HighSpeedVoltageConverter_Channel1( int gain, int channel1)
        {
            // The voltage scale is the product of the gain and channel multipliers supplied by the
            // subclass.
            return new HighSpeedVoltageConverter(this.MultiplierForGain(gain) * this.MultiplierForChannel1(channel1));
        }

        public HighSpeedVoltageConverter HighSpeedVoltageConverter_Channel2(int gain, int channel2)
        {
            return new HighSpeedVoltageConverter(this.MultiplierForGain(gain) * this.MultiplierForChannel2(channel2));
        }

        public class HighSpeedSampleTime
        {
            /// <summary>
            /// The 10.0 initializer is always replaced by the constructor argument.
            /// </summary>
            private readonly double _minAdConversionFrequency = 10.0;
            private readonly HighSpeedSettingsConverter _settingsConverter;
            private Adc750.AdcAddsPerPoint _addsPerPoint;
            double _sampleTime = 0.0001;
            private List<Adc750.AdcAddsPerPoint> _sortedAddsPerPointList;

            internal HighSpeedSampleTime( double minAdFrequency, HighSpeedSettingsConverter settingsConverter)
            {
                AdcConversionSpeed = new Adc750ConvSpeed();
                _minAdConversionFrequency = minAdFrequency;
                _settingsConverter = settingsConverter;
            }

            private double MaxAdConversionFrequency(Adc750.AdcAddsPerPoint adds)
            {
                return _settingsConverter.MaxAdFrequencyForAddition(adds);
            }

            public double MinAdConversionFrequency
            {
                get { return _minAdConversionFrequency; }
            }

            public double AdConversionFrequency
            {
                get
                {
                    return AdcConversionSpeed.Frequency;
                }
                set
                {
                    AdcConversionSpeed.Frequency = value;
                }
            }

            public Adc750ConvSpeed AdcConversionSpeed
            {
                get;
                set;
            }

            
            /// <summary>
            /// Kept as the reciprocal of AdcConversionSpeed.Frequency, so setting one changes the
            /// other.
            /// </summary>
            public double AdConversionTime
            {
                get { return 1d / AdcConversionSpeed.Frequency; }
                set { AdcConversionSpeed.Frequency = 1d/value; }
            }

            public Adc750.AdcAddsPerPoint AddsPerPoint
            {
                get { return _addsPerPoint;} 
                set { _addsPerPoint = value;}
            }

            public double SampleTime
            {
                get { return _sampleTime; }
                set { _sampleTime = value; }
            }

            /// <summary>
            /// Orders by descending adds count, so the largest count comes first after sorting.
            /// </summary>
            static int CompareAddsPerPoint(Adc750.AdcAddsPerPoint x, Adc750.AdcAddsPerPoint y)
            {
                int xCount = Adc750.GetAddsPerPointCount(x);
                int yCount = Adc750.GetAddsPerPointCount(y);

                if (xCount == yCount)
                    return 0;

                if (xCount < yCount)
                    return 1;

                return -1;
            }

            List<Adc750.AdcAddsPerPoint> GetSortedAddsPerPointList()
            {
                var list = new List<Adc750.AdcAddsPerPoint>();
                foreach (var i in _settingsConverter.ValidAddsPerPoint())
                {
                    list.Add(i);
                }
                list.Sort(CompareAddsPerPoint);
                return list;
            }

            /// <summary>
            /// Built once on first use and cached; validList in CalculateSettingsForSampleTime is
            /// rebuilt on every call instead.
            /// </summary>
            private List<Adc750.AdcAddsPerPoint> SortedAddsPerPointList
            {
                get
                {
                    if(_sortedAddsPerPointList == null)
                        _sortedAddsPerPointList = GetSortedAddsPerPointList();
                    return _sortedAddsPerPointList;
                }
            }

            /// <summary>
            /// Slowest setting: the largest adds count at the minimum frequency. The smallest
            /// sample time uses one add at that add count's maximum frequency.
            /// </summary>
            private double GetLargestSampleTime()
            {
                return CalculateSampleTime(MinAdConversionFrequency, SortedAddsPerPointList[0]);
            }

            private double GetSmallestSampleTime()
            {
                return CalculateSampleTime(MaxAdConversionFrequency(Adc750.AdcAddsPerPoint.Adds_0001), Adc750.AdcAddsPerPoint.Adds_0001);
            }

            private static double CalculateAdConversionFrequency(double sampleTime, Adc750.AdcAddsPerPoint addsPerPoint)
            {
                return Adc750ConvSpeed.CalculateFrequency( System.Convert.ToDouble(Adc750.GetAddsPerPointCount(addsPerPoint)) / sampleTime );
            }

            /// <summary>
            /// Sample time is adds divided by frequency: 4 adds at 1000000 give 0.000004.
            /// </summary>
            private static double CalculateSampleTime(double adConversionFrequency, Adc750.AdcAddsPerPoint addsPerPoint)
            {
                double sampleTime = 1d / adConversionFrequency;
                double adds = System.Convert.ToDouble(Adc750.GetAddsPerPointCount(addsPerPoint));
                return sampleTime * adds;
            }

            /// <summary>
            /// Requests below the smallest sample time are clamped to one add at maximum frequency,
            /// and requests above the largest are clamped to the largest adds count at minimum
            /// frequency.
            /// </summary>
            public double CalculateSettingsForSampleTime(double requiredSampleTime)
            {
                double adConversionFrequency = 0.0d;
                var validList = GetSortedAddsPerPointList();
                if (requiredSampleTime < GetSmallestSampleTime())
                {
                    AdConversionFrequency = MaxAdConversionFrequency(Adc750.AdcAddsPerPoint.Adds_0001);
                    AddsPerPoint = Adc750.AdcAddsPerPoint.Adds_0001;
                }
                else if (requiredSampleTime > GetLargestSampleTime())
                {
                    AdConversionFrequency = MinAdConversionFrequency;
                    AddsPerPoint = SortedAddsPerPointList[0];
                }
                else
                {
                    // Tries adds counts from largest down and takes the first whose needed
                    // frequency does not exceed its maximum; for 0.00001 a count of 16 needs
                    // 1600000 before CalculateFrequency is applied. If none fits, AddsPerPoint and
                    // the frequency keep their previous values.
                    foreach(var i in validList)
                    {
                        adConversionFrequency = CalculateAdConversionFrequency(requiredSampleTime, i);
                        if (!(adConversionFrequency > MaxAdConversionFrequency(i)))
                        {
                            AddsPerPoint = i;
                            AdConversionFrequency = adConversionFrequency;
                            break;
                        }
                    }
                }
                // The returned sample time comes from the frequency as stored, not from
                // requiredSampleTime, so it reflects the chosen settings.
                SampleTime = CalculateSampleTime(AdConversionFrequency, AddsPerPoint);
                return SampleTime;
            }
        }
    }
}
