/*
 * Gives HCalcProperty a short text form for property grids, showing the name and either the
 * current value or "(nc)" when not connected.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using LanvaVan.Utils.ComponentModel;

namespace LanvaVan.Renteria {
   public class HCalcPropertyConverter : ExpandableNullObjectConverter {
      public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType ) {
         if (destinationType == typeof(HCalcProperty))
            return true;
         return base.CanConvertTo(context, destinationType);
      }

      public override object ConvertTo( ITypeDescriptorContext context,
         CultureInfo culture, object value, Type destinationType ) {
         // Example: a connected property named "I" with value 0.5 shows as "CalcProp(I)(0.5)". The
         // number is formatted with the current culture, not the culture argument, and other types
         // or targets go to the base converter.
         if ((destinationType == typeof(string)) &&
             value is HCalcProperty) {
            HCalcProperty hCalcProperty = (HCalcProperty)value;
            if (!hCalcProperty.IsConnected) {
               return String.Format("CalcProp({0})(nc)", hCalcProperty.Name);
            }
            return
                   String.Format("CalcProp({0})({1})",
                   hCalcProperty.Name,
                   hCalcProperty.Value);

         }

         return base.ConvertTo(context, culture, value, destinationType);
      }
   }
}
