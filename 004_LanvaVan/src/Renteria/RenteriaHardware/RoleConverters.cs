using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace LanvaVan.Renteria.RenteriaHardware
{
  /// <summary>
  /// Edits a role name held as a string or as a StringSpecValue as plain text. A new text on a
  /// StringSpecValue property gives a new StringSpecValue that keeps the Override flag of the
  /// value it replaces.
  /// </summary>
  public class ItemRoleConverter : StringConverter
  {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof (string))
        return true;
      return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      StringSpecValue specValue = value as StringSpecValue;
      if (destinationType == typeof (string) && specValue != null)
        return specValue.StringValue;
      return base.ConvertTo(context, culture, value, destinationType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      string text = value as string;
      if (text != null && context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.PropertyType == typeof (StringSpecValue))
      {
        StringSpecValue old = context.Instance != null ? context.PropertyDescriptor.GetValue(context.Instance) as StringSpecValue : (StringSpecValue) null;
        return new StringSpecValue(text) { Override = old != null && old.Override };
      }
      return base.ConvertFrom(context, culture, value);
    }
  }

  /// <summary>
  /// Role name editor that offers the ModuleRole names; other text is accepted too.
  /// </summary>
  public class ModuleRoleConverter : ItemRoleConverter
  {
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      return true;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
    {
      return false;
    }

    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      List<object> list = new List<object>();
      bool asSpecValue = context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.PropertyType == typeof (StringSpecValue);
      foreach (string name in Enum.GetNames(typeof (ModuleRole)))
        list.Add(asSpecValue ? (object) new StringSpecValue(name) : (object) name);
      return new StandardValuesCollection(list);
    }
  }
}
