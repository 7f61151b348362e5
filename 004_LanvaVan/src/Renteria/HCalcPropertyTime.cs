/*
 * Presents a raw time measurement as a calculated property in seconds, and converts lists of
 * microsecond values to seconds. The public constructor hands the base class the raw time, a 1e-6
 * factor and the unit "s". CreateEmbeddedObject sets up the raw time's embedded object before
 * building the embedded time property. SyncHostToEmbedded does nothing because the raw time is
 * read-only.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
  /// <summary>
  /// Property class to retrieve timing information of measurements.
  /// </summary>
  [SuppressMessage("Microsoft.Interoperability", "CA1409:ComVisibleTypesShouldBeCreatable", Justification="Obsolte/remove rule 1404 when obsolete ComVisible flag is removed")]
  [Serializable]
  [TypeConverter(typeof(HCalcPropertyConverter))]
  public class HCalcPropertyTime : HCalcProperty
  {
    protected HCalcPropertyTime() : base() { }
    /// <summary>
    /// The Time signal's string is used as the name, so name-based lookups by SystemSignal.Time
    /// match this property.
    /// </summary>
    public HCalcPropertyTime(HRawPropertyTime rawTime) : base(null, rawTime, 1e-6f, 0, SystemSignal.Time.ToString(), "s") { }
    /// <summary>
    /// Constructor for Serialization/Remoting.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    protected HCalcPropertyTime(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {}

    protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
    {
      // Runs before the time property is created, so the raw time's embedded object is in place
      // first.
      HRawPropertyTime.CreateOrAddRefEmbObject(fcl);
      
      return EObjectFactory.CreateETimeProperty(fcl);
    }
    #region properties

    /// <summary>
    /// Property for getting the raw time measurement.
    /// </summary>
    public HRawPropertyTime HRawPropertyTime
    {
      // Returns null if the stored raw property is not an HRawPropertyTime.
      get { return HRawProperty as HRawPropertyTime; }
      set { HRawProperty = value; }
    }
    public static List<double> ToDoubles(List<double> timeInµseconds)
    {
      // Capacity is preset to the input count; a null list throws here.
      List<double> timeInSeconds = new List<double>(timeInµseconds.Count);
      foreach (double time in timeInµseconds)
      {
        // Example: 1,500,000 microseconds becomes 1.5 seconds.
        timeInSeconds.Add(time / 1e6);
      }
      return timeInSeconds;
    }
    #endregion

    /// <summary>
    /// HRawPropertyTime is readonly, therefore do nothing.
    /// </summary>
    public override void SyncHostToEmbedded()
    { }
    
  }
}
