/*
 * Turns raw ADC164 readings into current values in four steps, in this order. First comes an
 * optional ECD conversion, then an extra power-potentiostat multiplier for three current ranges.
 * Next comes the current-range multiplier, and last the inherited multiplier/offset function. The
 * extra multiplier and the ECD calculation come from the property provider when it is an HEI. The
 * multiplier is copied when the embedded object is created, and the ECD calculation is looked up
 * on first use and cached. Single values, raw samples and sample arrays all go through the same
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanvaVan.Maths.Functions;
using LanvaVan.Utils;

namespace LanvaVan.Renteria {
   [Serializable]
   public class HCalcCurrentProperty : HCalcProperty {
      /// <summary>
      /// Filled on first use by HCalcPropertyEcdCurrent; it is not serialized, so it is looked up
      /// again after deserialization.
      /// </summary>
      [NonSerialized]
      private HCalcProperty _hCalcPropertyEcdCurrent = default(HCalcProperty);

      #region CONSTRUCTORS
      public HCalcCurrentProperty()
         : this("NoName") {
      }
      public HCalcCurrentProperty( string name )
         : this(null as HRawPropertyAdc164GetValue, name) {
      }

      public HCalcCurrentProperty( HRawPropertyAdc164GetValue rawProperty )
         : this(rawProperty, "NoName") {
      }

      public HCalcCurrentProperty( HRawPropertyAdc164GetValue rawProperty, string name )
         : this(null, rawProperty, 1.0f, 0.0f, name) {
      }

      public HCalcCurrentProperty( HRawPropertyAdc164GetValue rawProperty, float multiplier, float offset )
         : this(null, rawProperty, multiplier, offset, "No name") {
      }

      /// <summary>
      /// Stays 1.0, leaving values unchanged, until CreateEmbeddedObject copies the provider's
      /// power-potentiostat multiplier.
      /// </summary>
      float _ppstatMultiplier = 1.0f;

      /// <summary>
      /// Sets the unit to "A"; the next overload lets the caller choose it.
      /// </summary>
      public HCalcCurrentProperty( HEIObjectBase propertyProvider, HRawPropertyAdc164GetValue rawProperty, float multiplier, float offset, string name )
         : base(propertyProvider, rawProperty, multiplier, offset, name, "A") {
      }
      public HCalcCurrentProperty( HEIObjectBase propertyProvider, HRawPropertyAdc164GetValue rawProperty, float multiplier, float offset, string name, string unit )
         : base(propertyProvider, rawProperty, multiplier, offset, name, unit) {
      }

      protected HCalcCurrentProperty( SerializationInfo info, StreamingContext context )
         : base(info, context) {
      }

      #endregion

      /// <summary>
      /// First refreshes _ppstatMultiplier and takes a reference on the raw property's embedded
      /// object. It then builds the embedded current calculation from that object and Multiplier
      /// alone; the offset is not passed.
      /// </summary>
      protected override EObjectBase CreateEmbeddedObject( Apk.FunctionCallLayer fcl ) {
         HEI hei = PropertyProvider as HEI;
         if (hei != null) {
            if (hei.HCalcPropertyPowerPStatCurrent != null) {
               _ppstatMultiplier = hei.HCalcPropertyPowerPStatCurrent.Multiplier;
            }
         }

         if (HRawProperty != null) {
            HRawProperty.CreateOrAddRefEmbObject(fcl);
         }
         int hashcode = this.GetHashCode();
         return EObjectFactory.CreateECalcCurrentProperty(
                this.HRawProperty != null ? this.HRawProperty.ERawProperty : null,
                Multiplier,
                false,
                fcl);
      }

      public HRawPropertyAdc164GetValue HRawPropertyAdc164GetValue {
         get { return HRawProperty as HRawPropertyAdc164GetValue; }
      }

      /// <summary>
      /// Raw ADC164 sources get the range and ECD handling of GetTempSourceValue; every other
      /// source adds its own GetValue2 result as it is.
      /// </summary>
      protected override IList<double> GetSourceValues2() {
         List<double> results = new List<double>();
         foreach (HProperty source in this.SourceProperties) {
            if (source is HRawPropertyAdc164GetValue) {
               results.Add(GetTempSourceValue(((HRawPropertyAdc164GetValue)source).AsAdc164RawCrSample));
            } else {
               results.Add(source.GetValue2());
            }
         }
         return results;
      }

      /// <summary>
      /// Throws ApkException when the provider is not an HEI or has no ECD calculation, so ECD-on
      /// samples cannot be processed without one.
      /// </summary>
      private HCalcProperty HCalcPropertyEcdCurrent {
         get {
            if (_hCalcPropertyEcdCurrent == null) {
               HEI hei = PropertyProvider as HEI;
               if (hei == null || hei.HCalcPropertyEcdCurrent == null)
                  throw new ApkException("No ei/ecd specified. Cannot calculate current");
               _hCalcPropertyEcdCurrent = hei.HCalcPropertyEcdCurrent;
            }
            return _hCalcPropertyEcdCurrent;
         }
      }
      /// <summary>
      /// Example: with _ppstatMultiplier 2, range CR06A_5A, ECD off and a raw reading of 0.5, the
      /// value is 1.0 before the range multiplier applies. For ranges other than the three listed,
      /// the 2 is skipped. The result leaves out the multiplier/offset function, which GetValue2
      /// adds.
      /// </summary>
      private double GetTempSourceValue( Adc164RawCrSample rawSample ) {
         CurrentRange cr = rawSample.CurrentRange;
         double rawValue = rawSample.adc164RawSample.ToDouble();
         if (rawSample.adc164RawSample.EcdOn) {
            rawValue = HCalcPropertyEcdCurrent.GetValue2(rawValue);
         }
         if (cr == CurrentRange.CR03_50A || cr == CurrentRange.CR06A_5A || cr == CurrentRange.CR07A_500mA) {
            rawValue = rawValue * _ppstatMultiplier;
         }
         return rawValue * CurrentRangeConverter.ConvertToMultiplier(cr);
      }
      public double GetValue2( Adc164RawCrSample rawSample ) {
         return base.GetValue2(GetTempSourceValue(rawSample));
      }
      /// <summary>
      /// Repeats the GetTempSourceValue steps on an already converted voltage, then applies the
      /// inherited function.
      /// </summary>
      public double GetValue( double voltage, CurrentRange cr, bool ecdOn ) {
         if (ecdOn) {
            voltage = HCalcPropertyEcdCurrent.GetValue2(voltage);
         }
         if (cr == CurrentRange.CR03_50A || cr == CurrentRange.CR06A_5A || cr == CurrentRange.CR07A_500mA) {
            voltage *= _ppstatMultiplier;
         }
         return base.GetValue2(voltage * CurrentRangeConverter.ConvertToMultiplier(cr));
      }
      /// <summary>
      /// Same as GetValue with ECD off.
      /// </summary>
      public double GetValue2( double voltage, CurrentRange cr ) {
         return GetValue(voltage, cr, false);
      }
      /// <summary>
      /// Converts each sample in order; in realtime-buffer mode the last result also becomes the
      /// cached value, without a change event.
      /// </summary>
      public List<double> GetValues2( Adc164RawCrSample[] rawSamples ) {
         List<double> results = new List<double>();
         foreach (Adc164RawCrSample rawSample in rawSamples) {
            results.Add(GetValue2(rawSample));
         }
         HandleStuffForEventsWhenUsingIsUpdateByRealtimeBuffer(results);
         return results;
      }
   }
}
