/*
 * Maps device time stamps onto local time by pairing one device reference value with one DateTime
 * reference, set by SynchronizeTime or the constructors. Each conversion subtracts the device
 * reference, divides by 1000 to get milliseconds and adds that to the DateTime reference.
 * DateTimeStampConverter turns DateTime values into strings through EcoConvert.ToMillisecondsTime.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
  /// <summary>
  /// The Renteria device may return time stamps relative to its own reference time -  the use of an
  /// EmbeddedTimeStamp is to convert this relative system time into Windows Time.
  /// </summary>

  [Serializable]
  public class EmbeddedTimeStamp
  {
    long _embeddedRefTimestamp2 = 0;
    DateTime _windowsRefTimestamp;

    /// <summary>
    /// Leaves the device reference at 0 and the DateTime reference at its default until
    /// SynchronizeTime is called.
    /// </summary>
    public EmbeddedTimeStamp()
    {}
    
    public EmbeddedTimeStamp(long embeddedRefTimestamp)
      : this(embeddedRefTimestamp, DateTime.Now)
    { }
    
    public EmbeddedTimeStamp(long embeddedRefTimestamp, DateTime windowsRefTimestamp)
    {
      SynchronizeTime(embeddedRefTimestamp, windowsRefTimestamp);
    }

    public void SynchronizeTime(long embeddedRefTimestamp)
    { SynchronizeTime(embeddedRefTimestamp, DateTime.Now); }
    
    public void SynchronizeTime(long embeddedRefTimestamp, DateTime windowsRefTimestamp)
    {
      EmbeddedRefTimestamp2 = embeddedRefTimestamp;
      WindowsRefTimestamp = windowsRefTimestamp;
    }

    public long EmbeddedRefTimestamp2
    {
      get {return _embeddedRefTimestamp2;}
      set { _embeddedRefTimestamp2 = value; }
    }
    public DateTime WindowsRefTimestamp
    {
      get { return _windowsRefTimestamp; }
      set { _windowsRefTimestamp = value; }
    }

    public long TimeSpanEmbedded_msec(long timeStamp)
    {
      // Integer division truncates toward zero: a difference of 2,500,999 gives 2500, and -1,999
      // gives -1.
      return (timeStamp - EmbeddedRefTimestamp2) / 1000;
    }

    public TimeSpan TimeSpanWindows(long timeStamp)
    {
      return TimeSpan.FromMilliseconds(TimeSpanEmbedded_msec(timeStamp));
    }

    public TimeSpan TimeSpanWindows(DateTime windowsTimeStamp)
    {
      // Measures against the DateTime reference only; the device reference takes no part.
      return windowsTimeStamp.Subtract(_windowsRefTimestamp);
    }

    public DateTime TimeToWindows(long timeStamp)
    {
      // The millisecond count is whole, so any remainder below 1000 device units is dropped before
      // the addition.
      long timestampdiff = TimeSpanEmbedded_msec( timeStamp);
      return this._windowsRefTimestamp.AddMilliseconds(timestampdiff);
    }

    public DateTime TimeToWindowsEx(long timeStamp)
    {
      long timestampdiff = timeStamp - EmbeddedRefTimestamp2;
      // Divides the raw difference by 1000 once; for a 5,000,000-tick difference this adds
      // 5000 ms (AddMilliseconds rounds to the nearest millisecond).
      return this._windowsRefTimestamp.AddMilliseconds(Convert.ToDouble(timestampdiff)/1000.0);
    }

    public override string ToString()
    {
      return string.Format("{0} [={1}]" , EcoConvert.ToMillisecondsTime(_windowsRefTimestamp), _embeddedRefTimestamp2);
    }
  }

  #region DateTimeStampConverter
  class DateTimeStampConverter : TypeConverter
  {
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == typeof(string) && value is DateTime)
      {
        // Only DateTime to string is handled here; every other conversion goes to the base
        // converter.
        return EcoConvert.ToMillisecondsTime((DateTime)value);
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }
  #endregion
}
