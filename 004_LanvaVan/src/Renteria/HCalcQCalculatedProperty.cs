using System;
using System.Runtime.Serialization;
using LanvaVan.Renteria.Apk;
using System.Diagnostics.CodeAnalysis;

namespace LanvaVan.Renteria
{
  /// <summary>
  /// Circular property for calculating and accessing the charge from RawI.
  /// This class has to implement a constructor where no arguments where given
  /// otherwise the remoting will throw an exception that there is no suitable
  /// constructor available.
  /// </summary>
  [Serializable]
  [SuppressMessage("Microsoft.Interoperability", "CA1409:ComVisibleTypesShouldBeCreatable", Justification="Obsolte/remove rule 1404 when obsolete ComVisible flag is removed")]
  [SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors")]
  public class HCalcQCalculatedProperty : HCalcEmbeddedProperty
  {

    /// <summary>
    /// Default constructor.
    /// </summary>
    private HCalcQCalculatedProperty() : base()
    {}

    /// <summary>
    /// Constructor for createing HCalcQCalculatedProperty 
    /// </summary>
    /// <param name="propertyProvider"></param>
    public HCalcQCalculatedProperty(HEIObjectBase propertyProvider, HCalcProperty calcCurrent, HRawPropertyTime rawTime)
      : base(propertyProvider, null, 1f, 0, 0, "Charge", "C") {
      // The order is fixed: CreateEmbeddedObject reads index 0 as the current and index 1 as the
      // time.
      SourceProperties.Add(calcCurrent);
      SourceProperties.Add(rawTime);
    }
    #region derived from CircularTransmissionElement
    /// <summary>
    /// implementation of the deserialization constructor.
    /// </summary>
    /// <param name="info">the serialized data.</param>
    /// <param name="context"></param>
    protected HCalcQCalculatedProperty(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {}

    public override int CreateTheEmbObject(FunctionCallLayer fcl) {
      // Sub-components are created first because CreateEmbeddedObject needs the source properties'
      // embedded objects to already exist. This method always returns 1.
      CreateSubComponents(fcl);
      EObjectBase = CreateEmbeddedObject(fcl);
      return 1;
    }
    
    protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
    {

      HCalcProperty calcCurrent = SourceProperties[0] as HCalcProperty;
      HRawPropertyTime rawTime = SourceProperties[1] as HRawPropertyTime;
      // Fails before any factory call if either source is missing, has the wrong type, or has no
      // embedded object yet.
      if (calcCurrent == null || calcCurrent.ECalcProperty == null || rawTime == null || !(rawTime.EObjectBase is ETimeProperty)) {
        throw new InvalidOperationException("Create embedded source properties first.");
      }
      return EObjectFactory.CreateECalcQCalcProperty(calcCurrent.ECalcProperty, (ETimeProperty)rawTime.EObjectBase
        , false, fcl);
    }
    #endregion  

  }
}
