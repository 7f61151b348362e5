/*
 * Holds the specification values of one current range (bandwidth, linearity, multiplier, offset
 * and current follower C1), merges them from another instance and picks the range that fits a
 * required maximum current. GetMaxCurrent multiplies the value
 * CurrentRangeConverter.ConvertToMultiplierApplied returns for the range by Linearity, and
 * FindBestCurrentRange uses that value to choose among several instances. Instances sort by the
 * integer value of their CurrentRange. CurrentRangeSpecValue wraps a single CurrentRange as a
 * SpecValue.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using LanvaVan.Utils;
using System.ComponentModel;

using LanvaVan.Properties;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria.AutolabHardware
{
    public class CurrentRangeProperties : ModuleProperties, IComparable<CurrentRangeProperties>
    {
        private CurrentRange _currentRange = CurrentRange.CR05_20A;        
        private DoubleSpecValue _bandWidth = new DoubleSpecValue(-1);
        /// <summary>
        /// With the default Linearity of -1, GetMaxCurrent returns the converter value times -1
        /// until a real linearity is merged or set.
        /// </summary>
        private DoubleSpecValue _linearity = new DoubleSpecValue(-1);
        private DoubleSpecValue _multiplier = new DoubleSpecValue(-1);
        private DoubleSpecValue _offset = new DoubleSpecValue(0);
        private DoubleSpecValue _currentFollowerC1 = new DoubleSpecValue(0);

        public CurrentRangeProperties()
            : this(CurrentRange.CR05_20A)
        {
        }
        public CurrentRangeProperties(CurrentRange currentRange)
        {
            _currentRange = currentRange;
        }


        /// <summary>
        /// Für den ToString eines SpecListViewItem.
        /// </summary>
        public override string ItemRole
        {
            get { return CurrentRange.ToString(); }
            // Assignments are ignored, so ItemRole always follows CurrentRange.
            set{}
        }

        public CurrentRange CurrentRange
        {
            get { return _currentRange; }
            set { _currentRange = value; }
        }        
        
        public DoubleSpecValue BandWidth
        {
            get { return _bandWidth; }
            set { _bandWidth = value; }
        }

        public DoubleSpecValue Linearity
        {
            get { return _linearity; }
            set { _linearity = value; }
        }

        public DoubleSpecValue Multiplier
        {
            get { return _multiplier; }
            set { _multiplier = value; }
        }        
        
        public DoubleSpecValue Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

        public DoubleSpecValue CurrentFollowerC1
        {
            get { return _currentFollowerC1; }
            set { _currentFollowerC1 = value; }
        }


        public override string ToString()
        {
            return string.Format("CurrentRange[{0}]", EcoConvert.ConvertToString<CurrentRange>(CurrentRange));
        }
        public override void Merge(object mergeObject)
        {
            // The as cast yields null for any other type, and the typed overload returns on null,
            // so such a merge changes nothing.
            Merge(mergeObject as CurrentRangeProperties);
        }
        public virtual void Merge(CurrentRangeProperties source)
        {
            // CurrentRange itself is not merged; only the five spec values are, each through its
            // own Merge.
            if (source == null) {return;}
            BandWidth.Merge(source.BandWidth);
            Linearity.Merge(source.Linearity);
            Multiplier.Merge(source.Multiplier);
            Offset.Merge(source.Offset);
            CurrentFollowerC1.Merge(source.CurrentFollowerC1);
        }


        public double GetMaxCurrent()
        {
            // For example, a converter value of 0.01 and a linearity of 1.2 give 0.012.
            return CurrentRangeConverter.ConvertToMultiplierApplied(CurrentRange) * this.Linearity.DblValue;
        }

        int IComparable<CurrentRangeProperties>.CompareTo(CurrentRangeProperties other)
        {
            // The ordering follows the enum's underlying integers, and it is reachable only
            // through IComparable, as used by Array.Sort or List.Sort.
            return ((int)this.CurrentRange).CompareTo((int)other.CurrentRange);
        }

        public static CurrentRange FindBestCurrentRange(CurrentRangeProperties[] crps, double maxCurrent)
        {
            // Keeps the ranges whose maximum reaches the required current and sorts them by that
            // maximum, ascending, so First returns the smallest sufficient range. With maxima
            // 0.01, 0.1 and 1 and a requirement of 0.05, the 0.1 range wins.
            var query = from crp in crps
                        let max = crp.GetMaxCurrent()
                        where max >= maxCurrent
                        orderby max
                        select crp.CurrentRange;
            if (query.Count() > 0)
            {
                return query.First();
            }
            // The message reports the requested current and the largest maximum on offer; an empty
            // array makes Max throw InvalidOperationException instead.
            throw new NotSupportedException(string.Format(Resource.Check_NoBestCr_CurrentTooHigh, maxCurrent, crps.Select(crp => crp.GetMaxCurrent()).Max()));
        }
    }

    [TypeConverter(typeof(CurrentRangeSpecValueTypeConverter))]
    public class CurrentRangeSpecValue : SpecValue
    {
        /// <summary>
        /// This default differs from the CR05_20A default of CurrentRangeProperties.
        /// </summary>
        private CurrentRange _cr = CurrentRange.CR10_1mA;

        public CurrentRangeSpecValue()
        {
        }
        public CurrentRangeSpecValue(CurrentRange cr)
        {
            _cr = cr;
        }
        public override object Value
        {
            get
            {
                return _cr;
            }
            set
            {
                // The assigned object must unbox to a CurrentRange, or the cast throws.
                _cr = (CurrentRange)value;
            }
        }

        /// <summary>
        /// This typed view shares its storage with Value, and XmlSerializer skips it.
        /// </summary>
        [XmlIgnore]
        public CurrentRange CurrentRange
        {
            get { return (CurrentRange)Value; }
            set { Value = value; }
        }

        public override string ToString()
        {
            return string.Format("{0}", CurrentRange);
        }
    }
}
