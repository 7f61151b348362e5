/*
 * Filters that read one named field of an object by reflection and compare it with a value fixed
 * at construction. Each subclass decides what counts as a fit. FilterCollection holds a set of
 * them.
 */
using System;
using System.Reflection;

namespace LanvaVan.Shared.Database
{
    public abstract class Filter
    {
        protected string _field;
        protected IComparable _value;
        public abstract bool Fit(object target);
        public Filter(string field, object Value)
        {
            _field = field;
            // A value that does not implement IComparable is stored as null, and such a filter
            // then matches only targets whose field is also null or not comparable.
            _value = Value as IComparable;
        }

        /// <summary>
        /// Only fields are searched, public or nonpublic instance fields of the target's runtime
        /// type, and properties are not. If no field has that name, GetField returns null and the
        /// GetValue call throws.
        /// </summary>
        protected IComparable TargetValue(object target)
        {
            return target.GetType()
                .GetField(_field, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)
                .GetValue(target) as IComparable;
        }
    }

    public class FilterSmaller : Filter
    {
        public FilterSmaller(string field, object Value)
            : base(field, Value)
        {
        }

        public override bool Fit(object target)
        {
            IComparable other = TargetValue(target);
            // This test is reference equality, so it catches the case where both are null. Two
            // equal boxed numbers are separate objects and go on to CompareTo.
            if (other == _value)
            {
                return true;
            }
            if (other == null)
            {
                return false;
            }

            if (_value == null)
            {
                return false;
            }
            // True when the filter value is below the field's value: with a value of 5 and a field
            // of 7, 5.CompareTo(7) is negative, so the target fits. The two values must be of
            // types CompareTo accepts together.
            return _value.CompareTo(other) < 0;
        }
    }

    public class FilterGreater : Filter
    {
        public FilterGreater(string field, object Value)
            : base(field, Value)
        {
        }

        public override bool Fit(object target)
        {
            IComparable other = TargetValue(target);
            if (other == _value)
            {
                return true;
            }
            if (other == null)
            {
                return false;
            }

            if (_value == null)
            {
                return false;
            }
            // True when the filter value is above the field's value: with a value of 5 and a field
            // of 3, the target fits.
            return _value.CompareTo(other) > 0;
        }
    }

    public class FilterLike : Filter
    {
        public FilterLike(string field, object Value)
            : base(field, Value)
        {
        }

        public override bool Fit(object target)
        {
            IComparable other = TargetValue(target);
            if (other == _value)
            {
                return true;
            }
            if (other == null)
            {
                return false;
            }

            if (_value == null)
            {
                return false;
            }

            // An exact comparison with no pattern matching: the target fits only when CompareTo
            // reports the two as equal.
            return _value.CompareTo(other) == 0;
        }
    }
}

namespace LanvaVan.Shared.Database
{
    /// <summary>
    /// The filters set on a listing; an item is listed when it fits all of them.
    /// </summary>
    public class FilterCollection : System.Collections.ObjectModel.Collection<Filter>
    {
    }
}
