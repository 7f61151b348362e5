using System;

using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace LanvaVan.Renteria
{

  /// <summary>
  /// HCalc property class that safe guard for exceptions for the GetValue functions
  /// </summary>
  [Serializable]
  [SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors")]
  public class HCalcSafeProperty : HCalcProperty
  {
    #region initialization
    /// <summary>
    /// Default contructor.
    /// </summary>
    protected HCalcSafeProperty() : base()
    {
    }

    /// <summary>
    /// Constructor for Serialization/Remoting.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    protected HCalcSafeProperty(SerializationInfo info, StreamingContext context) : base(info, context)
    {}

    /// <summary>
    /// Constructor for a user property.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="unit"></param>
    public HCalcSafeProperty(string name, string unit) : base(name, unit) {}
    #endregion

    /// <summary>
    /// Gets the value of the property
    /// </summary>
    /// <returns>value as double</returns>
    /// <exception cref="LanvaVan.Renteria.NoDataAvailableException">if the value could nor be received </exception>
    public override double GetValue2()
    {
      // Every exception from the base read, of any type, becomes NoDataAvailableException, so
      // callers need to catch only that one type. The original exception and its message are not
      // kept.
      try
      {
        return base.GetValue2();
      }
      catch (Exception)
      {
        throw new NoDataAvailableException();
      }
    }
  }
}
