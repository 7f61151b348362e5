/*
 * Translates line frequency, DIO port and DIO type values between their .NET enums, resource
 * display strings and the numeric codes used by the embedded software. The two type converters
 * give EnumTypeConverter a dictionary from resource string to enum value. The static convert
 * classes map enum values by hand in both directions.
 */
using LanvaVan.Utils;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
  /// <summary>
  /// Support xml serialization of LineFrequency through the use of a type converter.
  /// </summary>
  public class LineFrequencyTypeConverter : EnumTypeConverter<LineFrequency>
  {
    protected override System.Collections.Generic.Dictionary<string, LineFrequency> GetDictionary()
    {
      // Each call builds a new dictionary; duplicate resource strings would make this initializer
      // throw.
      return new System.Collections.Generic.Dictionary<string, LineFrequency>
      {
        {Properties.Resource.LineFrequency_50Hz, LineFrequency._50Hz},
        {Properties.Resource.LineFrequency_60Hz, LineFrequency._60Hz},
      };
    }
  }

  #region DioPorts to string and vice versa

  public class DioPortsTypeConverter : EnumTypeConverter<DioPorts>
  {
    protected override System.Collections.Generic.Dictionary<string, DioPorts> GetDictionary()
    {
      return new System.Collections.Generic.Dictionary<string, DioPorts>
      {
        {Properties.Resource.DioPorts_Port_A, DioPorts.Port_A},
        {Properties.Resource.DioPorts_Port_B, DioPorts.Port_B},
        {Properties.Resource.DioPorts_Port_C, DioPorts.Port_C},
        {Properties.Resource.DioPorts_Port_C_Upper, DioPorts.Port_C_Upper},
        {Properties.Resource.DioPorts_Port_C_Lower, DioPorts.Port_C_Lower},
      };
    }
  }
  #endregion

  #region DioPorts to enum in embedded SW and vice versa
  public class DioPortConvert
  {
    // As defined in dio_exp.h
    public enum DIO_PORT_NAME
    {
      /// <summary>
      /// Codes start at 1; no member has the value 0.
      /// </summary>
      DIO_PORT_A = 1,
      DIO_PORT_B = 2,
      DIO_PORT_C = 3,
      DIO_PORT_C_UPPER = 4,
      DIO_PORT_C_LOWER = 5
    };

    /// <summary>
    /// Port values outside these five throw an ApkException.
    /// </summary>
    public static DIO_PORT_NAME ToAdk(DioPorts port)
    {
      if (port == DioPorts.Port_A)
        return DIO_PORT_NAME.DIO_PORT_A;
      if (port == DioPorts.Port_B)
        return DIO_PORT_NAME.DIO_PORT_B;
      if (port == DioPorts.Port_C)
        return DIO_PORT_NAME.DIO_PORT_C;
      // Lower is tested before upper here, while ToNet tests upper first. The order does not
      // change the result, because each test is an exact match.
      if (port == DioPorts.Port_C_Lower)
        return DIO_PORT_NAME.DIO_PORT_C_LOWER;
      if (port == DioPorts.Port_C_Upper)
        return DIO_PORT_NAME.DIO_PORT_C_UPPER;
      throw new ApkException("Cannot convert DIO_PORT_NAME ToAdk");
    }

    public static DioPorts ToNet(DIO_PORT_NAME portName)
    {
      if (portName == DIO_PORT_NAME.DIO_PORT_A)
        return DioPorts.Port_A;
      if (portName == DIO_PORT_NAME.DIO_PORT_B)
        return DioPorts.Port_B;
      if (portName == DIO_PORT_NAME.DIO_PORT_C)
        return DioPorts.Port_C;
      if (portName == DIO_PORT_NAME.DIO_PORT_C_UPPER)
        return DioPorts.Port_C_Upper;
      if (portName == DIO_PORT_NAME.DIO_PORT_C_LOWER)
        return DioPorts.Port_C_Lower;
      throw new ApkException("Cannot convert DIO_PORT_NAME ToNet");
    }
  }

  public class DioTypeConvert
  {
    public enum DIO_TYPE
    {
      DIO24 = 1,
      DIO48 = 2
    }

    public static DIO_TYPE ToAdk(DioType type)
    {
      // Only Dio24 maps to DIO24; every other DioType value, including undefined ones, becomes
      // DIO48 without an error.
      if (type == DioType.Dio24)
        return DIO_TYPE.DIO24;
      return DIO_TYPE.DIO48;
    }

    public static DioType ToNet(DIO_TYPE type)
    {
      // Likewise, any code other than DIO24, such as an undefined 0, maps to Dio48.
      if (type == DIO_TYPE.DIO24)
        return DioType.Dio24;
      return DioType.Dio48;
    }
  }
  #endregion
} // namespace
