/*
 * Maps values of T to display strings through a table that derived classes build by overriding
 * GetDictionary, and plugs that mapping into the TypeConverter machinery used by property editors.
 * Parsing tries the table first, then an integer route that accepts only defined enum members.
 * Formatting tries a reverse lookup in the same table, then IConvertible, then the base converter.
 * The standard values offered to an editor are the table's values, filtered by range attributes
 * and sorted when a derived class supplies a comparer through GetComparer. The table is rebuilt on
 * every call, so no state is kept between calls.
 */
namespace LanvaVan.Utils
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Globalization;
  using LanvaVan.Properties;
  using LanvaVan.Renteria;

  /// <summary>
  /// Base type converter that maps values to their display strings.
  /// </summary>
  /// <typeparam name="T">The type of the converted values.</typeparam>
  public abstract class EnumTypeConverter<T> : TypeConverter
  {
    /// <summary>
    /// Gets the dictionary that defines the conversion of string to value.
    /// </summary>
    /// <returns>The dictionary that defines the conversion of string to value.</returns>
    protected virtual Dictionary<string, T> GetDictionary()
    {
      // The base table is empty, so a converter that does not override this converts only through
      // the integer and IConvertible routes; overrides call this and add entries to the result.
      return new Dictionary<string, T>();
    }

    #region only to enum

    /// <summary>
    /// Check can cast from some type to this type.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <param name="sourceType">Type from.</param>
    /// <returns>
    /// true - if can convert
    /// </returns>
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      // Strings are always accepted here; whether a particular string converts is only settled in
      // ConvertFrom.
      if (sourceType.Equals(typeof(string)))
      {
        return true;
      }

      // Any type whose own converter can produce an int is accepted, matching the integer route in
      // ConvertFrom.
      TypeConverter tc = TypeDescriptor.GetConverter(sourceType);
      if (tc.CanConvertTo(typeof(int)))
      {
        return true;
      }

      return base.CanConvertFrom(context, sourceType);
    }

    /// <summary>
    /// Convert from some object.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <param name="culture">Culture</param>
    /// <param name="value">converted value</param>
    /// <returns>converted value</returns>
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      // The lookup uses the dictionary's default comparer, so it is exact and case-sensitive;
      // null, empty and unmatched strings fall through to the integer route.
      string s = value as string;
      if (!String.IsNullOrEmpty(s))
      {
        Dictionary<string, T> dict = this.GetDictionary();
        if (dict.ContainsKey(s))
        {
          return dict[s];
        }

      }

      // For example an int 2, or a value whose converter yields 2, becomes the member with value 2
      // only if Enum.IsDefined confirms that member exists; otherwise the base converter is asked,
      // which by default throws NotSupportedException.
      TypeConverter tc = TypeDescriptor.GetConverter(value);
      if (tc.CanConvertTo(typeof(int)))
      {
        // Keeping the int boxed as object lets Enum.IsDefined check it and lets the cast to T
        // unbox it as the enum.
        object intValue = (int)tc.ConvertTo(value, typeof(int));
        if (Enum.IsDefined(typeof(T), intValue))
        {
          return (T)intValue;
        }
      }

      return base.ConvertFrom(context, culture, value);
    }
    #endregion

    #region enum conversation

    /// <summary>
    /// Check can cast to some type from this type.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <param name="destinationType">type to.</param>
    /// <returns>
    /// true - if can convert
    /// </returns>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      // Every value can be requested as a string; when the table has no entry, ConvertTo falls
      // back to IConvertible or the base converter.
      if (destinationType.Equals(typeof(string)))
      {
        return true;
      }

      // Probes with default(T) instead of a real value: if converting T's default to the
      // destination value type succeeds, conversion is reported as possible. For an int-based enum
      // the default is the zero member, so asking for int returns true.
      object val = default(T);
      if (val is IConvertible && destinationType.IsValueType)
      {
        try
        {
          (val as IConvertible).ToType(destinationType, null);
        }
        catch
        {
          return false;
        }

        return true;
      }

      return base.CanConvertTo(context, destinationType);
    }

    /// <summary>
    /// Convert to some object.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <param name="culture">Culture</param>
    /// <param name="value">converted value</param>
    /// <param name="destinationType">Type of convert to</param>
    /// <returns>converted value</returns>
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      // Unboxes to T and delegates to the typed overload; a value that is not a T throws
      // InvalidCastException here.
      return ConvertTo(context, culture, (T)value, destinationType);
    }

    /// <summary>
    /// The convert to.
    /// </summary>
    /// <param name="context">
    /// The context.
    /// </param>
    /// <param name="culture">
    /// The culture.
    /// </param>
    /// <param name="value">The value.</param>
    /// <param name="destinationType">The destination type.</param>
    /// <returns>
    /// Converted object
    /// </returns>
    public object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, T value, Type destinationType)
    {
      // The table's display text takes priority over the default string form; in the boolean
      // converter, true becomes the localized yes text.
      if (destinationType.Equals(typeof(string)))
      {
        string retVal = this.FindString(value);
        if (!string.IsNullOrEmpty(retVal))
        {
          return retVal;
        }
      }

      // Exceptions from IConvertible are swallowed so the base converter still gets a chance; for
      // string destinations it falls back to the value's ToString.
      try
      {
        if (value is IConvertible)
        {
          return ((IConvertible)value).ToType(destinationType, null);
        }
      }
      catch
      {
        //// NOP
      }
      
      return base.ConvertTo(context, culture, value, destinationType);
    }

    /// <summary>
    /// Find string representation
    /// </summary>
    /// <param name="value">
    /// Value for searching
    /// </param>
    /// <returns>
    /// String representation, if successfully found, empty otherwise.
    /// </returns>
    private string FindString(T value)
    {
      // Linear scan of a freshly built table; when several keys share a value, the first in
      // enumeration order wins. The empty string tells both callers that nothing matched.
      foreach (KeyValuePair<string, T> kvp in this.GetDictionary())
      {
        if (kvp.Value.Equals(value))
        {
          return kvp.Key;
        }
      }

      return string.Empty;
    }

    /// <summary>
    /// Convert to some object.
    /// </summary>
    /// <param name="value">converted value</param>
    /// <returns>
    /// converted value
    /// </returns>
    public string ConvertToString(T value)
    {
      // Unmatched values go to the base ConvertToString, which calls back into the overridden
      // ConvertTo and so reaches the IConvertible route.
      string retVal = this.FindString(value);
      if (!string.IsNullOrEmpty(retVal))
      {
        return retVal;
      }

      return base.ConvertToString(value);
    }
    #endregion

    /// <summary>
    /// Check can make standard source types.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <returns>
    /// true - if can convert
    /// </returns>
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      // Together with GetStandardValuesExclusive returning true, property editors offer a closed
      // drop-down list of GetStandardValues instead of free text entry.
      return true;
    }

    /// <summary>
    /// Check, types must supported only  standard types.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <returns>
    /// true - if must support
    /// </returns>
    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
    {
      return true;
    }

    /// <summary>
    /// for overlaying
    /// </summary>
    /// <param name="context">Parameter context.</param>
    /// <param name="value">Checking value</param>
    /// <returns>Checking result</returns>
    protected virtual bool IsSupported(ITypeDescriptorContext context, T value)
    {
      // Without a comparer from a derived class, or without a context, no range check runs and
      // every value counts as supported.
      IComparer<T> comparer = GetComparer() as IComparer<T>;
      if (comparer != null && context != null)
      {
        // When the edited object is a GetSetValue, range attributes come from that object's type
        // attributes; otherwise they come from the edited property. Only one of the two sources is
        // consulted.
        if (context.Instance != null && context.Instance is GetSetValue)
        {
          foreach (Attribute attr in TypeDescriptor.GetAttributes(context.Instance))
          {
            if (attr is IRangeAttribute)
            {
              // Bounds are inclusive and every range attribute must pass: with bounds 1 and 3, the
              // values 1, 2 and 3 are kept and 0 or 4 are dropped. MinValue and MaxValue are cast
              // to T, so they must hold values of T.
              if (comparer.Compare(value, (T)(attr as IRangeAttribute).MinValue) < 0)
              {
                return false;
              }
              
              if (comparer.Compare(value, (T)(attr as IRangeAttribute).MaxValue) > 0)
              {
                return false;
              }
            }
          }
        }
        else if (context.PropertyDescriptor != null && context.PropertyDescriptor.Attributes != null)
        {
          // Same inclusive bounds check, applied to the property's attributes.
          foreach (Attribute attr in context.PropertyDescriptor.Attributes)
          {
            if (attr is IRangeAttribute)
            {
              if (comparer.Compare(value, (T)(attr as IRangeAttribute).MinValue) < 0)
              {
                return false;
              }

              if (comparer.Compare(value, (T)(attr as IRangeAttribute).MaxValue) > 0)
              {
                return false;
              }
            }
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Get StandardValues - possible standard values for show in plot editor
    /// </summary>
    /// <param name="context">Parameter context.</param>
    /// <returns>Standard fields.</returns>
    public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      // Only table values that pass IsSupported are offered, so values reachable only through the
      // integer route never appear in the list.
      List<T> retVal = new List<T>();
      foreach (T val in this.GetDictionary().Values)
      {
        if (IsSupported(context, val))
        {
          retVal.Add(val);
        }
      }
    
      // Without a comparer the list keeps the dictionary's enumeration order.
      IComparer<T> comparer = GetComparer() as IComparer<T>;
      if (comparer != null)
      {
        retVal.Sort(comparer);
      }

      return new StandardValuesCollection(retVal);
    }

    /// <summary>
    /// for overlaying
    /// </summary>
    /// <returns>The comparer used for sorting, or null.</returns>
    protected virtual IComparer<T> GetComparer()
    {
      // Returning null turns off both sorting and range filtering.
      return null;
    }
  }

}
