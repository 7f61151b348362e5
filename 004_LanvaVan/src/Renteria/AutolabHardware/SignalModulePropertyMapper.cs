/*
 * Presents signal-module current-follower settings to a property grid as two numbers, C1 and C2,
 * shown in scientific notation. C1 is stored per current range: reading takes the value from
 * CR14_100nA, while writing spreads a value over a span of ranges through an overridable
 * conversion. C2 is a single module-wide value. Each write flags the stored values as overridden
 * and marks the mapper dirty.
 */
using System;
using System.ComponentModel;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria.AutolabHardware
{
    internal class SignalModulePropertyMapper : PropertyMapper
    {
        public SignalModulePropertyMapper(SignalModuleProperties moduleProperties) : base(moduleProperties) { }

        protected SignalModuleProperties SignalModuleProperties
        {
            get
            {
                return RenteriaModuleProperties as SignalModuleProperties;
            }
        }

        /// <summary>
        /// Upper end of the span a C1 write covers. Subclasses can widen it, as the full-range
        /// mapper does with the module's highest range.
        /// </summary>
        protected virtual CurrentRange HighestC1CurrentRange
        {
            get
            {
                return CurrentRange.CR11_100uA;
            }
        }

        [DisplayName("C1")]
        [TypeConverter(typeof(FormattedStringTypeConverter<double>))]
        [FormattedString("{0:0.00E+00}")]
        public double CurrentFollowerC1
        {
            get
            {
                // Only the CR14_100nA entry is read. If a subclass converts C1 per range, the
                // value shown is what that one range stores.
                var v = SignalModuleProperties.FindCurrentRangeProperties(CurrentRange.CR14_100nA);
                return v.CurrentFollowerC1.DblValue;
            }
            set
            {

                // Every range that CreateRange yields between HighestC1CurrentRange and the
                // module's lowest range receives the converted value. Ranges outside that span
                // keep their C1.
                CurrentRangeConverter.CreateRange(HighestC1CurrentRange, SignalModuleProperties.Currentrange_Lowest.CurrentRange).ForEach(cr =>
                    {
                        CurrentRangeProperties crp = SignalModuleProperties.FindCurrentRangeProperties(cr);
                        crp.CurrentFollowerC1.DblValue = GlobalC1ToCurrentrangeC1(cr, value);
                        crp.CurrentFollowerC1.Override = true;
                    });
                SetDirty();
            }
        }

        /// <summary>
        /// Returns the value unchanged here, so every covered range gets the same number;
        /// subclasses can convert it per range.
        /// </summary>
        protected virtual double GlobalC1ToCurrentrangeC1(CurrentRange cr, double globalC1)
        {
            return globalC1;
        }

        private CurrentRangeProperties CurrentRangeProperty(CurrentRange cr)
        {
            // Linear search that returns the first entry whose range equals cr, or null when none
            // matches.
            foreach (var crp in SignalModuleProperties.CurrentRangeProperties)
            {
                if (crp.CurrentRange.Equals(cr)) return crp;
            }
            return null;
        }

        [DisplayName("C2")]
        [TypeConverter(typeof(FormattedStringTypeConverter<double>))]
        [FormattedString("{0:0.00E+00}")]
        public double CurrentFollowerC2
        {
            get
            {
                return SignalModuleProperties.CurrentFollowerC2.DblValue;
            }
            set
            {
                SignalModuleProperties.CurrentFollowerC2.DblValue = value;
                SignalModuleProperties.CurrentFollowerC2.Override = true;
                SetDirty();
            }
        }
    }
}
