/*
 * Supplies type converters that let BaseType values and double limits be shown and entered as
 * text, typically in a property grid. BaseTypeTypeConverter takes the dictionary built by its
 * EnumTypeConverter base and adds a localized resource string for each supported BaseType. The
 * Auto and Manual subclasses then narrow the drop-down list to a subset of those strings.
 * DoubleLimitTypeConverter stands apart: it maps double.NaN to and from the localized NotUsed text
 * and parses any other text as a number.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using static LanvaVan.Maths.Peak;
using LanvaVan.Utils;
using LanvaVan.Properties;

namespace LanvaVan.Maths
{
    public class BaseTypeTypeConverter : EnumTypeConverter<BaseType>
    {
        protected override Dictionary<string, BaseType> GetDictionary()
        {
            // Each added string becomes a key, so Dictionary.Add throws ArgumentException if the
            // base already holds an equal key or if two resources share the same text.
            var dictionary = base.GetDictionary();

            foreach (var baseType in GetListBaseType())
                dictionary.Add(BaseTypeToString(baseType), baseType);

            return dictionary;
        }
         
        /// <summary>
        /// Unknown is not in this list, so it gets no string entry here even though
        /// BaseTypeToString can name it.
        /// </summary>
        private static List<BaseType> GetListBaseType()
        {
        	return new List<BaseType> {BaseType.LinearCurveCursor, BaseType.Exponential, BaseType.LinearFreeCursor, BaseType.LinearFront, 
                BaseType.LinearFrontTangent, BaseType.LinearRear, BaseType.LinearRearTangent, BaseType.Polynomial, 
                BaseType.ZeroBase, BaseType.LinearTangent};
        }

        private static string BaseTypeToString(BaseType baseType)
        {
            switch (baseType)
            {
                case BaseType.Exponential:
                    return Resource.Exponential;
                case BaseType.LinearCurveCursor:
                    return Resource.LinearCurveCursor;
                case BaseType.LinearFreeCursor:
                    return Resource.LinearFreeCursor;
                case BaseType.LinearFront:
                    return Resource.LinearFront;
                case BaseType.LinearFrontTangent:
                    return Resource.LinearFrontTangent;
                case BaseType.LinearRear:
                    return Resource.LinearRear;
                case BaseType.LinearRearTangent:
                    return Resource.LinearRearTangent;
                case BaseType.LinearTangent:
                    return Resource.LinearTangent;
                case BaseType.Polynomial:
                    return Resource.Polynomial;
                case BaseType.Unknown:
                    return Resource.Unknown;
                case BaseType.ZeroBase:
                    return Resource.ZeroBase;
                // Any BaseType value not matched above ends here and throws rather than returning
                // a label.
                default:
                    throw new ApplicationException(String.Format("Cannot convert BaseType '{0}' to a string", baseType));
            }
        }
    }

    public class AutoBaseTypeTypeConverter : BaseTypeTypeConverter
    {
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Offers LinearTangent as the only choice.
            var values = new List<string> {Resource.LinearTangent};

            return new StandardValuesCollection(values);
        }
    }

    public class ManualBaseTypeTypeConverter : BaseTypeTypeConverter
    {
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // These nine choices are every entry of GetListBaseType except LinearTangent, which
            // only the automatic variant offers.
            var values = new List<string> { Resource.LinearCurveCursor, Resource.Exponential, Resource.LinearFreeCursor, Resource.LinearFront, Resource.LinearFrontTangent, Resource.LinearRear, 
                Resource.LinearRearTangent, Resource.Polynomial, Resource.ZeroBase };
            
            return new StandardValuesCollection(values);
        }
    }

    public class DoubleLimitTypeConverter : TypeConverter
    {
        #region Base class overrides

        /// <summary>
        /// The value is cast to string, so a non-string argument throws InvalidCastException;
        /// CanConvertFrom advertises only string as an added source.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return ConvertUIStringToValue((string) value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // NaN is shown as the NotUsed text. Every other double, and any other destination
            // type, goes to the base conversion.
            if ((value is double) && (destinationType.Equals(typeof(String))) && double.IsNaN((double)value))
                return Resource.NotUsed;

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// The single standard value is NaN, which the drop-down displays through ConvertTo as the
        /// NotUsed text. GetStandardValuesExclusive is not overridden, so the base returns false
        /// and typed numbers are still accepted.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var strings = new List<double> {double.NaN};

            return new StandardValuesCollection(strings);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof (string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
                return true;
            
            return base.CanConvertTo(context, destinationType);
        }
        #endregion

        private object ConvertUIStringToValue(string uiString)
        {
            if (uiString.Equals(Resource.NotUsed))
                return double.NaN;

            return Convert.ToDouble(uiString);    
        }
    }
}
