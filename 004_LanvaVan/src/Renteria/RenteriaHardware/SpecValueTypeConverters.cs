/*
 * Type converters that show a spec value in a property grid as text and let it be expanded into
 * its members. The base converter formats the boxed Value with the given culture. The int, bool,
 * string and double variants use that formatting unchanged, and the current range variant formats
 * its CurrentRange through EcoConvert instead.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using LanvaVan.Utils;
using LanvaVan.Renteria.AutolabHardware;

namespace LanvaVan.Renteria.RenteriaHardware
{
  /// <summary>
  /// Shows a spec value in a property grid as its value; expanding it shows the typed value and
  /// the Override flag, which are edited there.
  /// </summary>
  public abstract class SpecValueTypeConverter : ExpandableObjectConverter
  {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof (string))
        return true;
      return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      SpecValue specValue = value as SpecValue;
      // Values that are not spec values, and targets other than string, are handed to the base
      // converter.
      if (destinationType == typeof (string) && specValue != null)
        return this.ValueToString(specValue, culture);
      return base.ConvertTo(context, culture, value, destinationType);
    }

    protected virtual string ValueToString(SpecValue specValue, CultureInfo culture)
    {
      return Convert.ToString(specValue.Value, culture);
    }
  }

  public class IntSpecValueTypeConverter : SpecValueTypeConverter
  {
  }

  public class BoolSpecValueTypeConverter : SpecValueTypeConverter
  {
  }

  public class StringSpecValueTypeConverter : SpecValueTypeConverter
  {
  }

  public class DoubleSpecValueTypeConverter : SpecValueTypeConverter
  {
  }

  public class CurrentRangeSpecValueTypeConverter : SpecValueTypeConverter
  {
    protected override string ValueToString(SpecValue specValue, CultureInfo culture)
    {
      // The cast throws InvalidCastException when the value is a spec value of another kind.
      return EcoConvert.ConvertToString<CurrentRange>(((CurrentRangeSpecValue) specValue).CurrentRange);
    }
  }
}
