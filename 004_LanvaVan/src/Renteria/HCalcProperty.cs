/*
 * Computes a value from source properties, usually one raw property, through a list of functions
 * whose first entry holds an offset and a multiplier. Those coefficients and the function type
 * live on the host and are mirrored to the embedded calculation object once it exists. Getters
 * first pull the embedded value into the host copy, and setters write both. The last computed
 * value is cached and raises a guarded change event when it changes. In realtime-buffer mode,
 * reads return the cached value instead of recomputing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using LanvaVan.Renteria.Apk;
using LanvaVan.Maths.Functions;
using LanvaVan.Utils;

namespace LanvaVan.Renteria {
   [Serializable]
   [TypeConverter(typeof(HCalcPropertyConverter))]
   public class HCalcProperty : HProperty {

      HRawProperty _hRawProperty;
      protected double _value;
      /// <summary>
      /// 0 selects the polynomial and 1 the ESPR function at construction; the FunctionType
      /// property keeps this number in step with the embedded object.
      /// </summary>
      public int _functionType;

      /// <summary>
      /// Guards OnValueChanged against re-entry; it is not serialized, so a deserialized object
      /// starts with it false.
      /// </summary>
      [NonSerialized]
      bool _inHandlingEvent;

      /// <summary>
      /// Not serialized, so realtime-buffer mode is off again after deserialization.
      /// </summary>
      [NonSerialized]
      private bool _isUpdateByRealtimeBuffer;

      protected HCalcProperty()
         : this(string.Empty) {
      }
      public HCalcProperty( string unit )
         : this(null as HRawProperty, unit) {
      }
      public HCalcProperty( string name, string unit )
         : this(null as HRawProperty, name, unit) {
      }

      public HCalcProperty( HRawProperty rawProperty, string unit )
         : this(rawProperty, "NoName", unit) {
      }

      public HCalcProperty( HRawProperty rawProperty, string name, string unit )
         : this(null as HEIObjectBase, rawProperty, 1.0f, 0.0f, name, unit) {
      }

      public HCalcProperty( HRawProperty rawProperty, float multiplier, float offset, string unit )
         : this(null as HEIObjectBase, rawProperty, multiplier, offset, "No name", unit) {
      }

      public HCalcProperty( HEIObjectBase propertyProvider, HRawProperty rawProperty, float multiplier, float offset, string name, string unit )
         : this(propertyProvider, rawProperty, multiplier, offset, 0, name, unit) {   // functionType 0 -> use Polynomial, 1 -> use ESPR
      }

      private string _unit = string.Empty;

      /// <summary>
      /// Coefficients are stored as {offset, multiplier}, so index 0 is what Offset reads and index
      /// 1 what Multiplier reads. A function value other than 0 or 1 adds no function here.
      /// </summary>
      public HCalcProperty( HEIObjectBase propertyProvider, HRawProperty rawProperty, float multiplier, float offset, int function, string name, string unit )
         : base(name, propertyProvider) {
         HRawProperty = rawProperty;
         _functionType = function;

         switch (function) {
         case 0:
            Functions.Add(new Polynomial<double>(new double[2] { offset, multiplier }));
            break;
         case 1:
            Functions.Add(new ESPR<double>(new double[2] { offset, multiplier }));
            break;
         }


         // Only a warning is traced; the object is still created with that name.
         if (string.IsNullOrEmpty(name) || name.Equals("NoName")) {
            EcoTrace.TraceWarning("HCalcProperty created with empty or NoName", null, ".ctor");
         }

         Unit = unit;
      }

      protected HCalcProperty( SerializationInfo info, StreamingContext context )
         : base(info, context) {
      }

      /// <summary>
      /// With no raw property the embedded object is an ENullObject. Otherwise the raw property's
      /// embedded object is created or referenced first, because the voltage calculation is built
      /// on it.
      /// </summary>
      protected override EObjectBase CreateEmbeddedObject( Apk.FunctionCallLayer fcl ) {
         if (HRawProperty == null) {
            return new ENullObject();
         }
         int hashcode = GetHashCode();
         HRawProperty.CreateOrAddRefEmbObject(fcl);
         return EObjectFactory.CreateECalcVoltageProperty(
                HRawProperty.ERawProperty,
                Multiplier,
                Offset,
                false,
                fcl);
      }

      /// <summary>
      /// Releases the raw property's connection before the base releases its own components.
      /// </summary>
      protected override void ReleaseSubComponents() {
         if (HRawProperty != null) {
            HRawProperty.ReleaseConnection();
         }
         base.ReleaseSubComponents();
      }

      [Description("The raw property from which the value is calculated.")]
      [Category("Configuration")]
      public HRawProperty HRawProperty {
         get {
            return _hRawProperty;
         }
         // Each non-null assignment links the raw property back to this object and appends it to
         // SourceProperties. Assigning again adds another entry instead of replacing one; null
         // changes only the field.
         internal set {
            _hRawProperty = value;
            if (_hRawProperty == null)
               return;
            _hRawProperty.CalcProperty = this;
            SourceProperties.Add(value);
         }
      }

      [Description("The embedded object.")]
      [Category("Embedded")]
      [Browsable(false)]
      public virtual ECalcProperty ECalcProperty {
         get { return EObjectBase as ECalcProperty; }
      }
      [Description("Get or set the unit for the calculated property.")]
      [Category("Configuration")]
      public string Unit {
         get {
            return _unit;
         }
         set {
            _unit = value;
         }
      }

      /// <summary>
      /// Returns the first entry of FunctionCalculations, which holds the offset and multiplier; an
      /// empty sequence raises ApplicationException.
      /// </summary>
      private IFunction<double, double> GetMultiplierOffsetFunction() {
         foreach (IFunction<double, double> function in FunctionCalculations) {
            return function;
         }
         throw new ApplicationException(
            string.Format("GetMultiplierOffsetFunction() not found in {0}", this)
         );
      }

      /// <summary>
      /// Example: multiplier 2 and offset 0.1 give 2·3 + 0.1 = 6.1 for an input of 3. When an
      /// embedded calculation exists, its multiplier first overwrites the host coefficient, so the
      /// host copy follows it.
      /// </summary>
      [Category("Configuration")]
      [Description("Get/set the multiplier used in the 'value = multiplier*x + offset'")]
      public float Multiplier {
         get {
            if (ECalcProperty != null) {
               GetMultiplierOffsetFunction().Coefficients[1] = ECalcProperty.Multiplier;
            }

            return Convert.ToSingle(GetMultiplierOffsetFunction().Coefficients[1]);
         }
         // Writes the host first, then the embedded object if there is one, so both hold the same
         // value.
         set {
            GetMultiplierOffsetFunction().Coefficients[1] = value;
            if (ECalcProperty != null) {
               ECalcProperty.Multiplier = value;
            }
         }
      }

      [Category("Configuration")]
      [Description("Get/set the offset used in the 'value = multiplier*x + offset'")]
      public float Offset {
         // Same pull-then-read pattern as Multiplier, using coefficient 0.
         get {
            if (ECalcProperty != null) {
               GetMultiplierOffsetFunction().Coefficients[0] = ECalcProperty.Offset;
            }
            return Convert.ToSingle(GetMultiplierOffsetFunction().Coefficients[0]);
         }
         set {
            GetMultiplierOffsetFunction().Coefficients[0] = value;
            if (ECalcProperty != null) {
               ECalcProperty.Offset = value;
            }
         }
      }

      /// <summary>
      /// Only the stored number is kept in step; changing it does not replace the function added by
      /// the constructor.
      /// </summary>
      public int FunctionType {
         get {
            if (ECalcProperty != null) {
               _functionType = ECalcProperty.FunctionType;
            }
            return _functionType;
         }
         set {
            _functionType = value;
            if (ECalcProperty != null) {
               ECalcProperty.FunctionType = _functionType;
            }
         }
      }

      /// <summary>
      /// Getter/Setter for last value returned (uses GetValue2() method).
      /// </summary>
      protected double CachedHostValue {
         // Setting the same value again raises no event; NaN never equals itself, so assigning NaN
         // raises the event every time.
         get { return _value; }
         set {
            if (_value != value) {
               _value = value;
               OnValueChanged(value);
            }
         }
      }

      private void OnValueChanged( double value ) {
         OnValueChanged(new ValueChangeEventArgs(value));
      }

      /// <summary>
      /// The flag blocks nested raises while base handlers run. For example, a handler that reads
      /// GetValue2 in realtime-buffer mode would raise the event again.
      /// </summary>
      protected override void OnValueChanged( ValueChangeEventArgs e ) {

         // avoid repeated calls by embedded object triggering this event from the
         // host object handling.
         if (_inHandlingEvent == false) {
            _inHandlingEvent = true;
            base.OnValueChanged(e);
            _inHandlingEvent = false;
         }
      }

      /// <summary>
      /// Pushes the host coefficients and type to the embedded object through the setters. It reads
      /// the coefficients directly, because the getters would first overwrite them with the
      /// embedded values.
      /// </summary>
      public override void SyncHostToEmbedded() {
         Multiplier = Convert.ToSingle(GetMultiplierOffsetFunction().Coefficients[1]);
         Offset = Convert.ToSingle(GetMultiplierOffsetFunction().Coefficients[0]);
         FunctionType = _functionType;
      }

      /// <summary>
      /// Reading the getters copies the embedded multiplier, offset and type into the host; the
      /// locals only force those reads. _value is assigned directly, not through CachedHostValue,
      /// so no change event is raised here.
      /// </summary>
      public override void SyncEmbeddedToHost() {
         float multiplier = Multiplier;
         float offset = Offset;
         _value = Value;
         _functionType = FunctionType;
      }

      /// <summary>
      /// Example: provider RoleUri "Cell" and Name "Current" give "Cell.CalcCurrent"; without a
      /// provider the result is "CalcCurrent".
      /// </summary>
      protected override string GetRoleUri() {
         if (PropertyProvider != null) {
            return PropertyProvider.RoleUri + ".Calc" + Name;
         }
         return "Calc" + Name;
      }

      /// <summary>
      /// If set true the value is always updated the 'event' and the 
      /// getvalue prop returns value always the last value set by the event
      /// handling.
      /// </summary>
      public bool IsUpdateByRealtimeBuffer {
         get { return _isUpdateByRealtimeBuffer; }
         set { _isUpdateByRealtimeBuffer = value; }
      }

      /// <summary>
      /// In normal mode it recomputes through the base and caches the result, raising an event only
      /// on change. In realtime-buffer mode it returns the cached value and raises the event on
      /// every call.
      /// </summary>
      public override double GetValue2() {

         if (IsUpdateByRealtimeBuffer == false) {
            return CachedHostValue = base.GetValue2();
         } else {
            double result = CachedHostValue;
            OnValueChanged(result);
            return result;
         }

      }

      /// <summary>
      /// Stores the last buffer value directly in _value, so the next realtime-mode GetValue2
      /// returns it; an empty list leaves the cache as it is.
      /// </summary>
      protected override void HandleStuffForEventsWhenUsingIsUpdateByRealtimeBuffer( List<double> result ) {
         if (IsUpdateByRealtimeBuffer == false)
            return;
         if (result.Count > 0) {
            _value = result.Last();
         }
      }

      /// <summary>
      /// Needs HRawProperty; its converted result is passed as a one-element array to the array
      /// overload of GetValue2.
      /// </summary>
      public double CalculateValueFromRawProperty( object value ) {
         double result = HRawProperty.CalculateValue(value);
         result = GetValue2(new double[1] { result });
         return result;
      }

      /// <summary>
      /// Pairs the i-th buffer with the i-th source: raw-property sources convert it, while other
      /// sources and buffers beyond the source count pass through. Example: three buffers with
      /// sources {raw, calc} give a converted first buffer and two unchanged ones. Each entry must
      /// end up as IList&lt;double&gt;, or the cast throws InvalidCastException.
      /// </summary>
      public virtual List<IList<double>> CalculateAllHostBuffers( List<IList> inputBufferValues ) {
         List<IList<double>> values = new List<IList<double>>();

         int i = 0;
         foreach (IList entry in inputBufferValues) {
            IList itemValues = entry;
            if (i < SourceProperties.Count) {
               HRawProperty hRawProperty = SourceProperties[i] as HRawProperty;
               if (hRawProperty != null) {
                  itemValues = hRawProperty.CalculateValues(entry);
               }
               ++i;
            }
            values.Add((IList<double>)itemValues);
         }
         return values;
      }

   }
}
