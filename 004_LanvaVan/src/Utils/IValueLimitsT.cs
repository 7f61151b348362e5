using System.Collections.Generic;
using System.Collections;

namespace LanvaVan.Utils
{
    /// <summary>
    /// Lets an object supply its value limits at run time rather than fixing them.
    /// </summary>
    public interface IValueLimitsSupport
    {
        /// <summary>
        /// This method enables dynamic setting of properties in proprietary objects such as data, i-parameter value
        /// </summary>
        /// <returns>The collections of information of limitations on values as described in the object implementing this interface</returns>
        ValueLimits GetValueLimits();
    }

    public interface IValueLimits<T>
    {
        T MaximumT { get; set; }
        T MinimumT { get; set; }

        IList<T> SupportedValuesT { get; set; }

        /// <summary>
        /// Says whether value is allowed by these limits.
        /// </summary>
        bool SupportsValue(T value);
    }
}
