/*
 * Carries one 8-byte value across the boundary to the embedded controller. Every typed field
 * overlays the same memory, so writing one type and reading another reinterprets the bits. Only
 * the eight byte fields are serialized; the typed views are NonSerialized but share memory with
 * those bytes, so they come back with them. Int48 holds a signed 48-bit integer as six bytes and
 * converts between that form and a long; EmbValue passes it through its 8-byte representation.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// The EmbValue struct is used as an adapter between embedded controller processes and 
  /// processes running under Windows Operating systems.
	/// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Explicit)]
  public struct EmbValue
  {
    #region Explicit members layout
    [FieldOffset(0)]
    [NonSerialized]
    public Adc164RawSample adc164RawSample;

    [FieldOffset(0)]
    [NonSerialized]
    public Adc164RawExtSample adc164RawExtSample;

    [FieldOffset(0)]
    [NonSerialized]
    public Adc164RawCrSample adc164RawCrSample;

    /// <summary>
    /// Overlays all eight bytes as a double; Parse and the quick watch editor copy whole values
    /// through it.
    /// </summary>
    [FieldOffset(0)]
    [NonSerialized]
    public double allBytes;

    [FieldOffset(0)]
    [NonSerialized]
    public int intVal;

    [FieldOffset(0)]
    [NonSerialized]
    public long longVal;

    [FieldOffset(0)]
    [NonSerialized]
    public UInt64 uint64;

    [FieldOffset(0)]
    [NonSerialized]
    public Int64 int64;

    [FieldOffset(0)]
    [NonSerialized]
    public UInt32 uint32;

    [FieldOffset(0)]
    [NonSerialized]
    public UInt16 wordVal;

    [FieldOffset(0)]
    [NonSerialized]
    public byte byteVal;

    [FieldOffset(0)]
    [NonSerialized]
    public float fltVal;

    [FieldOffset(0)]
    [NonSerialized]
    public double dblVal;

    [FieldOffset(0)]
    [NonSerialized]
    public bool boolVal;

    [FieldOffset(0)]
    [NonSerialized]
    public Int32 lowInt32;

    /// <summary>
    /// This is the only field past offset 0: highInt32 covers bytes 4 to 7, while lowInt32 covers
    /// bytes 0 to 3.
    /// </summary>
    [FieldOffset(4)]
    [NonSerialized]
    public Int32 highInt32;
    #endregion
    #region Explicit Bytefield offset
    /// <summary>
    /// These byte fields are the serialized form of the value.
    /// </summary>
    [FieldOffset(0)]
    public byte byte0;

    [FieldOffset(1)]
    public byte byte1;

    [FieldOffset(2)]
    public byte byte2;

    [FieldOffset(3)]
    public byte byte3;
    
    [FieldOffset(4)]
    public byte byte4;

    [FieldOffset(5)]
    public byte byte5;

    [FieldOffset(6)]
    public byte byte6;

    [FieldOffset(7)]
    public byte byte7;
    #endregion

    public void Parse(Object arg)
    {
      // Stores the numeric value as a double, so Parse(1) sets dblVal to 1.0, and intVal then
      // reads the low bits of that double, not 1.
      allBytes = Convert.ToDouble(arg);
    }

    #region ctors
    /// <summary>
    /// A struct constructor must assign every field, so this one clears all of them. The string
    /// parameter only gives it a distinct signature, and all other constructors reach it.
    /// </summary>
    private EmbValue(string dummy)
    {
      this.adc164RawSample = new Adc164RawSample();
      this.adc164RawExtSample = new Adc164RawExtSample();
      this.adc164RawCrSample = new Adc164RawCrSample();
      lowInt32 = 0;
      highInt32 = 0;
      this.allBytes = 0;
      this.uint64 = 0;
      this.longVal = 0;
      this.uint32 = 0;
      this.fltVal = 0;
      this.dblVal = 0;
      this.byteVal = 0;
      this.wordVal = 0;
      this.boolVal = false;
      this.intVal = 0;
      this.int64 = 0;
      this.byte0 = 0;
      this.byte1 = 0;
      this.byte2 = 0;
      this.byte3 = 0;
      this.byte4 = 0;
      this.byte5 = 0;
      this.byte6 = 0;
      this.byte7 = 0;
    }
    /// <summary>
    /// Chains through the Int32 constructor with 0. A null object leaves the value at zero;
    /// otherwise the object's handle goes into the low four bytes.
    /// </summary>
    public EmbValue( EObjectBase e)
      : this(0)
    {
      if (e != null)
      {
        this.intVal = e.Handle;
      }
    }
    public EmbValue( Int32 lowInt32Value, Int32 highInt32Value)
      : this("")
    {
      this.lowInt32 = lowInt32Value;
      this.highInt32 = highInt32Value;
    }
    public Int32 LowInt32Value
    {
      get { return this.lowInt32; }
      set { this.lowInt32 = value; }
    }
    public Int32 HighInt32Value
    {
      get { return this.highInt32; }
      set { this.highInt32 = value; }
    }
    public EmbValue( Int32 intValue)
      : this("")
    {
      this.intVal = intValue;
    }
    public Int32 IntValue
    {
      get { return this.intVal; }
      set { this.intVal = value; }
    }
    public EmbValue( Int64 longValue)
      : this("")
    {
      this.longVal = longValue;
    }
    public Int64 LongValue
    {
      get { return this.longVal; }
      set { this.longVal = value; }
    }
    public EmbValue( UInt64 uint64Value)
      : this("")
    {
      this.uint64 = uint64Value;
    }
    public UInt64 UInt64Value
    {
      get { return this.uint64; }
      set { this.uint64 = value; }
    }
    public Int64 Int64Value
    {
      get { return this.int64; }
      set { this.int64 = value; }
    }
    /// <summary>
    /// Returns all eight bytes of the overlay, in the platform's byte order.
    /// </summary>
    public byte[] GetBytes()
    {
      return System.BitConverter.GetBytes(this.uint64);
    }
    public EmbValue( UInt32 uint32Value)
      : this("")
    {
      this.uint32 = uint32Value;
    }
    public UInt32 UInt32Value
    {
      get { return this.uint32; }
      set { this.uint32 = value; }
    }
    public EmbValue( UInt16 wordValue)
      : this("")
    {
      this.wordVal = wordValue;
    }
    public UInt16 WordValue
    {
      get { return this.wordVal; }
      set { this.wordVal = value; }
    }
    public EmbValue( byte byteValue)
      : this("")
    {
      this.byteVal = byteValue;
    }
    public byte ByteValue
    {
      get { return this.byteVal; }
      set { this.byteVal = value; }
    }
    public EmbValue( double dblValue)
      : this("")
    {
      this.dblVal = dblValue;
    }
    public double DoubleValue
    {
      get { return this.dblVal; }
      set { this.dblVal = value; }
    }
    public EmbValue( float fltValue)
      : this("")
    {
      this.fltVal = fltValue;
    }
    public float FloatValue
    {
      get { return this.fltVal; }
      set { this.fltVal = value; }
    }
    public EmbValue( bool boolValue)
      : this("")
    {
      this.boolVal = boolValue;
    }
    public bool BooleanValue
    {
      get { return this.boolVal; }
      set { this.boolVal = value; }
    }

    public override string ToString()
    {
      // Shows the same bits read both as an int and as a double.
      return string.Format("EmbValue[{0},{1}]", intVal, dblVal);
    }

    public EmbValue(Int48 int48Value)
      :this("")
    {
      this.Int48Value = int48Value;
    }

    /// <summary>
    /// The getter reads back the first six of the eight bytes. The setter writes the full long,
    /// which also fills the upper two bytes.
    /// </summary>
    public Int48 Int48Value
    {
      get { return new Int48( GetBytes()); }
      set { this.LongValue = value.Value; }
    }

    #endregion
  }


  public struct Int48
  {
    /// <summary>
    /// These are the bounds of a signed 48-bit integer, checked by the Value setter.
    /// </summary>
    public const long MinValue = -0x800000000000; //-140737488355328;
    public const long MaxValue = 0x7FFFFFFFFFFF;  //140737488355327

    readonly byte[] _bytes;

    /// <summary>
    /// Copies the first six bytes of the array; an array shorter than six bytes makes BlockCopy
    /// throw.
    /// </summary>
    public Int48(byte[] bytes)
    {
      _bytes = new byte[6];
      Buffer.BlockCopy( bytes, 0, _bytes, 0, 6);
    }

    public Int48(long value)
    {
      _bytes = new byte[6];
      Value = value;
    }

    public long Value
    {
      get { return EcoConvert.ToInt48(_bytes); }
      set 
      { 
        // Values outside MinValue..MaxValue throw rather than being truncated.
        if (value > MaxValue || value < MinValue)
          throw new ArgumentOutOfRangeException();
        // Keeps the first six bytes of the long, which are its low-order bytes on little-endian
        // platforms.
        Buffer.BlockCopy(BitConverter.GetBytes(value), 0, _bytes, 0, 6); 
      }
    }

    public byte[] GetBytes()
    {
      // Returns the internal array itself, so a caller that changes it changes this value.
      return _bytes;
    }
  }
}
