/*
 * Lookup table from record id to EEPROM address, size, kind and range handling, filled by a
 * calibration subclass and queried by id.
 */
using System.Collections.Generic;

namespace LanvaVan.Renteria
{
  public class PolyNomialIds
  {
    public enum PolynomialKind
    {
      _2d = 1,
      _3d = 2
    }

    public enum RangeHandling
    {
      NoLower,
      NoHigher,
      Truncate,
      NoLowerHigher
    }

    public struct PolynomialInfo
    {
      public byte id;
      public int address;
      public PolynomialKind kind;
      public int size;
      public RangeHandling handling;
    }

    private readonly Dictionary<byte, PolynomialInfo> Dictionary = new Dictionary<byte, PolynomialInfo>();

    /// <summary>
    /// A duplicate id throws ArgumentException; the indexer throws KeyNotFoundException for an
    /// unknown id.
    /// </summary>
    public void Add(byte key, PolynomialInfo info)
    {
      Dictionary.Add(key, info);
    }

    public PolynomialInfo this[byte id]
    {
      get { return Dictionary[id]; }
    }

    public Dictionary<byte, PolynomialInfo>.KeyCollection Keys
    {
      get { return Dictionary.Keys; }
    }
  }
}
