/*
 * Reads and writes polynomial calibration records kept in a device EEPROM image and turns them
 * into curves that can be evaluated. A subclass supplies the raw memory, the id table, the
 * per-record checksums and the physical write. The memory image and the id table are both built
 * lazily and cached. Reading goes from id to PolynomialInfo, then to bytes sliced from the cached
 * image, then to PolynomialData2D or PolynomialData3D, whose constructors check the id, kind and
 * CRC16. GetPolynomial or GetChebyshevSeries then wrap that data in an evaluator that applies log
 * scaling of x and the record's range handling. Writing goes the other way, through ToIList and
 * PhysicalWrite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanvaVan.Maths.Fit3D.Chebyshev;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria
{
  [Serializable]
  public abstract class BaseCalibration
  {
    /// <summary>
    /// Common shape of writable records: Write uses ID to find the PolynomialInfo, and ToIList
    /// gives the exact byte image that PhysicalWrite stores.
    /// </summary>
    public interface IPolynomial
    {
      byte ID { get; }

      IList<byte> ToIList();
    }

    /// <summary>
    /// Stored as the byte at offset 9 of both record layouts, so 0 is Linear, 1 is Log10 and 2 is
    /// Ln. Other byte values cast to an unnamed member, which both evaluators treat like Linear
    /// because their switches have no default.
    /// </summary>
    public enum Scale
    {
      Linear,
      Log10,
      Ln
    }

    /// <summary>
    /// Thrown by IACalibration.PhysicalWrite when the device checksum after a write differs from
    /// CRC16 of the written bytes.
    /// </summary>
    [Serializable]
    public class ChecksumException : Exception
    {
      public ChecksumException()
      {
      }

      public ChecksumException(string message)
        : base(message)
      {
      }

      public ChecksumException(string message, Exception innerException)
        : base(message, innerException)
      {
      }
    }

    /// <summary>
    /// 50-byte record. The id is at 0, MinX and MaxX are 4-byte floats at 1 and 5, ScaleX is at 9,
    /// and ten float coefficients fill offsets 10 through 49.
    /// </summary>
    [Serializable]
    public class PolynomialData2D : IPolynomial
    {
      /// <summary>
      /// Creates a blank record for writing. Coefficients stays null, so it must be set before
      /// ToIList, which reads its Count.
      /// </summary>
      public PolynomialData2D(byte id)
      {
        ID = id;
      }

      /// <summary>
      /// Validates before decoding. The id byte must match info.id, else InvalidOperationException.
      /// The kind must be 2D, else ArgumentException, which GetPolynomialData turns into null.
      /// CRC16 of the bytes must equal the checksum passed in, else InvalidOperationException.
      /// </summary>
      public PolynomialData2D(PolyNomialIds.PolynomialInfo info, IList<byte> bytes, int checksum)
      {
        if (info.id != bytes[0])
          throw new InvalidOperationException(
            string.Format("Wrong id ({0}!={1}) at address {2}.", info.id, bytes[0], info.address));

        if (info.kind != PolyNomialIds.PolynomialKind._2d)
          throw new ArgumentException("Polynomial with given ID is not a 2D polynomial.");

        var calculatedChecksum = CRC16.CalculateCRC16(bytes);
        if (checksum != calculatedChecksum)
          throw new InvalidOperationException(string.Format("Checksum error reading polynomial {0}.", info.id));

        ID = info.id;
        // BitConverter uses the machine's byte order, the same as ToIList, so the two stay mutual
        // inverses on one platform.
        MinX = BitConverter.ToSingle(bytes.ToArray(), 1);
        MaxX = BitConverter.ToSingle(bytes.ToArray(), 5);
        ScaleX = (Scale) bytes[9];
        // Handling comes from the id table, not from the bytes; ToIList does not store it.
        Handling = info.handling;
        Coefficients = new List<double>();
        for (var i = 0; i < 10; i++)
          Coefficients.Add(BitConverter.ToSingle(bytes.ToArray(), 10 + 4 * i));
      }

      public byte ID { get; }
      public double MinX { get; set; }
      public double MaxX { get; set; }
      public Scale ScaleX { get; set; }
      public PolyNomialIds.RangeHandling Handling { get; set; }
      public IList<double> Coefficients { get; set; }


      /// <summary>
      /// Inverse of the reading layout. Values are narrowed to float, so doubles lose precision on
      /// a round trip. Coefficients past ten are dropped, and missing ones stay zero.
      /// </summary>
      public IList<byte> ToIList()
      {
        byte[] bytes = new byte[50];
        bytes[0] = ID;
        Array.Copy(BitConverter.GetBytes((float) MinX), 0, bytes, 1, 4);
        Array.Copy(BitConverter.GetBytes((float) MaxX), 0, bytes, 5, 4);
        bytes[9] = (byte) ScaleX;
        for (var i = 0; i < Coefficients.Count && i < 10; i++)
          Array.Copy(BitConverter.GetBytes((float) Coefficients[i]), 0, bytes, 10 + 4*i, 4);
        return bytes;
      }
    }

    /// <summary>
    /// Polynomial evaluator bound to a 2D record; Value dereferences PolynomialData2D, so it must
    /// be set, as GetPolynomial does.
    /// </summary>
    public class PolynomialScaled : Polynomial<double>
    {
      public PolynomialScaled(params double[] coefficients)
        : base(coefficients)
      {
      }


      public PolynomialData2D PolynomialData2D { get; set; }


      public BoudaryStategy UpperBoundaryStategie { get; set; }

      public BoudaryStategy LowerBoundaryStategie { get; set; }

      public Scale Scale { get; set; }


      /// <summary>
      /// x is scaled first, so MinX and MaxX are compared in the scaled domain. For example, with
      /// Log10 and x = 1000, the value 3 is checked against the range and then evaluated.
      /// </summary>
      public override double Value(double x)
      {
        switch (Scale)
        {
          case Scale.Log10:
            x = Math.Log10(x);
            break;
          case Scale.Ln:
            x = Math.Log(x);
            break;
        }
        // NoLower and NoHigher return 0 outside one bound only, and Truncate clamps to [MinX,
        // MaxX]. NoLowerHigher, or any other handling, throws.
        switch (PolynomialData2D.Handling)
        {
          case PolyNomialIds.RangeHandling.NoLower:
            if (x < PolynomialData2D.MinX)
              return 0;
            break;
          case PolyNomialIds.RangeHandling.NoHigher:
            if (x > PolynomialData2D.MaxX)
              return 0;
            break;
          case PolyNomialIds.RangeHandling.Truncate:
            if (x < PolynomialData2D.MinX)
              x = PolynomialData2D.MinX;
            if (x > PolynomialData2D.MaxX)
              x = PolynomialData2D.MaxX;
            break;
          default:
            throw new ArgumentException("Illegal handling data");
        }
        return base.Value(x);
      }
    }

    /// <summary>
    /// 242-byte record. The id is at 0, MinX and MaxX are floats at 1 and 5, ScaleX is at 9, and
    /// MinY and MaxY are floats at 10 and 14. The Scaled flag is at 19, EquationNumber is a 2-byte
    /// ushort at 20, and 55 float coefficients fill 22 through 241.
    /// </summary>
    [Serializable]
    public class PolynomialData3D : IPolynomial
    {
      public PolynomialData3D(byte id)
      {
        ID = id;
      }

      /// <summary>
      /// Same id, kind and CRC16 checks as the 2D constructor, with the kind required to be 3D.
      /// ScaleY is neither read here nor written by ToIList.
      /// </summary>
      public PolynomialData3D(PolyNomialIds.PolynomialInfo info, IList<byte> bytes, int checksum)
      {
        if (info.id != bytes[0])
          throw new InvalidOperationException(
            string.Format("Wrong id ({0}!={1}) at address {2}.", info.id, bytes[0], info.address));
        if (info.kind != PolyNomialIds.PolynomialKind._3d)
          throw new ArgumentException("Polynomial with given ID is not a 3D polynomial.");

        var calculatedChecksum = CRC16.CalculateCRC16(bytes);
        if (checksum != calculatedChecksum)
          throw new InvalidOperationException(string.Format("Checksum error reading polynomial {0}.", info.id));

        ID = info.id;
        Handling = info.handling;
        MinX = BitConverter.ToSingle(bytes.ToArray(), 1);
        MaxX = BitConverter.ToSingle(bytes.ToArray(), 5);
        ScaleX = (Scale) bytes[9];
        MinY = BitConverter.ToSingle(bytes.ToArray(), 10);
        MaxY = BitConverter.ToSingle(bytes.ToArray(), 14);
        // Any nonzero byte reads as true.
        Scaled = Convert.ToBoolean(bytes[19]);
        // Selects the series form in GetChebyshevFromEquationNumber.
        EquationNumber = BitConverter.ToUInt16(bytes.ToArray(), 20);
        Coefficients = new List<double>();
        for (var i = 0; i < 55; i++)
          Coefficients.Add(BitConverter.ToSingle(bytes.ToArray(), 22 + 4 * i));
      }

      public byte ID { get; }
      public double MinX { get; set; }
      public double MaxX { get; set; }
      public Scale ScaleX { get; set; }
      public double MinY { get; set; }
      public double MaxY { get; set; }

      [Obsolete("Gaat eruit")]
      public Scale ScaleY { get; set; }
      public bool Scaled { get; set; }
      public ushort EquationNumber { get; set; }
      public PolyNomialIds.RangeHandling Handling { get; set; }
      public IList<double> Coefficients { get; set; }

      /// <summary>
      /// Byte 18 stays zero, and coefficients past 55 are dropped.
      /// </summary>
      public IList<byte> ToIList()
      {
        byte[] bytes = new byte[242];
        bytes[0] = ID;
        Array.Copy(BitConverter.GetBytes((float) MinX), 0, bytes, 1, 4);
        Array.Copy(BitConverter.GetBytes((float) MaxX), 0, bytes, 5, 4);
        bytes[9] = (byte) ScaleX;
        Array.Copy(BitConverter.GetBytes((float) MinY), 0, bytes, 10, 4);
        Array.Copy(BitConverter.GetBytes((float) MaxY), 0, bytes, 14, 4);
        bytes[19] = Convert.ToByte(Scaled);
        Array.Copy(BitConverter.GetBytes(EquationNumber), 0, bytes, 20, 2);
        for (var i = 0; i < Coefficients.Count && i < 55; i++)
          Array.Copy(BitConverter.GetBytes((float) Coefficients[i]), 0, bytes, 22 + 4*i, 4);
        return bytes;
      }
    }

    /// <summary>
    /// Two-variable Chebyshev series whose Value applies the 3D record's x scaling and range
    /// handling before the base evaluation; only x is scaled here.
    /// </summary>
    public class ChebyshevSeriesScaled : ChebyshevSeries
    {
      public ChebyshevSeriesScaled(string fromText)
        : base(fromText)
      {
      }

      public Scale ScaleX { get; set; }

      public PolynomialData3D PolynomialData3D { get; set; }

      public BoudaryStategy UpperBoundaryStategie { get; set; }

      public BoudaryStategy LowerBoundaryStategie { get; set; }

      /// <summary>
      /// Range checks use XMin and XMax, which GetChebyshevSeries copies from MinX and MaxX, and
      /// they run after the x scaling. Without a PolynomialData3D, no range handling happens. Each
      /// call also resets both boundary strategies to match the handling.
      /// </summary>
      public override double Value(double x, double y)
      {
        switch (ScaleX)
        {
          case Scale.Log10:
            x = Math.Log10(x);
            break;
          case Scale.Ln:
            x = Math.Log(x);
            break;
        }
        if (PolynomialData3D != null)
          switch (PolynomialData3D.Handling)
          {
            // Returns 0 outside the range, and also at x equal to XMin because the lower test is
            // <=. x equal to XMax is still evaluated.
            case PolyNomialIds.RangeHandling.NoLowerHigher:
              LowerBoundaryStategie = BoudaryStategy.NoCorrection;
              UpperBoundaryStategie = BoudaryStategy.NoCorrection;
              if ((x <= XMin) | (x > XMax))
                return 0;
              break;
            case PolyNomialIds.RangeHandling.Truncate:
              LowerBoundaryStategie = BoudaryStategy.Truncate;
              UpperBoundaryStategie = BoudaryStategy.Truncate;
              if (x <= XMin)
                x = XMin;
              if (x > XMax)
                x = XMax;
              break;
            // NoLower and NoHigher are not accepted for 3D records and throw here.
            default:
              throw new ArgumentException("Illegal handling data");
          }
        return base.Value(x, y);
      }
    }


    /// <summary>
    /// Whole EEPROM image, read on first use of EEPromMemoryCache and kept until FlushEEPromCache
    /// clears it.
    /// </summary>
    private IList<byte> _EEPromMemoryCache;
    private PolyNomialIds _polyNomialIds;

    protected IList<byte> EEPromMemoryCache
    {
      get
      {
        if (_EEPromMemoryCache == null)
          _EEPromMemoryCache = ReadEEProm();
        return _EEPromMemoryCache;
      }
    }

    protected abstract IList<byte> ReadEEProm();

    /// <summary>
    /// Write does not update the cache, so reads after a write return the old bytes until this is
    /// called.
    /// </summary>
    protected void FlushEEPromCache()
    {
      _EEPromMemoryCache = null;
    }

    /// <summary>
    /// Copies info.size bytes starting at info.address out of the cached image, triggering the full
    /// read on first use.
    /// </summary>
    private IList<byte> ReadFromEEPromCache(PolyNomialIds.PolynomialInfo info)
    {
      var data = new byte[info.size];
      for (var i = 0; i < data.Length; i++)
        data[i] = EEPromMemoryCache[info.address + i];
      return data;
    }

    /// <summary>
    /// Stores data at info.address; each subclass decides how the write is verified.
    /// </summary>
    public abstract void PhysicalWrite(PolyNomialIds.PolynomialInfo info, IList<byte> data);


    /// <summary>
    /// Checksum the device reports for the record's range; the record constructors compare it with
    /// CRC16 over the cached bytes.
    /// </summary>
    public abstract int GetChecksum(PolyNomialIds.PolynomialInfo info);

    /// <summary>
    /// An id missing from the table throws KeyNotFoundException from the lookup.
    /// </summary>
    public void Write(IPolynomial poly)
    {
      PolyNomialIds.PolynomialInfo info = PolyNomialIds[poly.ID];
      PhysicalWrite(info, poly.ToIList());
    }

    /// <summary>
    /// Returns null only when an ArgumentException or a subclass of it is thrown, such as for a
    /// record of the wrong kind or a short read in IACalibration.ReadEEProm. An unknown id
    /// (KeyNotFoundException), an id mismatch or a checksum error still propagate.
    /// </summary>
    public PolynomialData2D GetPolynomialData(byte id)
    {
      try
      {
        PolyNomialIds.PolynomialInfo info = PolyNomialIds[id];
        int checksum = GetChecksum(info);
        return new PolynomialData2D(info, ReadFromEEPromCache(info), checksum);
      }
      catch (ArgumentException)
      {
      }
      return null;
    }

    /// <summary>
    /// Copies the coefficients into the evaluator and links the data so that Value can read the
    /// ranges and handling.
    /// </summary>
    public PolynomialScaled GetPolynomial(PolynomialData2D data)
    {
      return new PolynomialScaled(data.Coefficients.ToArray())
        {Scale = data.ScaleX, PolynomialData2D = data};
    }

    /// <summary>
    /// Same null rule as GetPolynomialData, for 3D records.
    /// </summary>
    public PolynomialData3D GetChebyshevData(byte id)
    {
      try
      {
        PolyNomialIds.PolynomialInfo info = PolyNomialIds[id];
        int checksum = GetChecksum(info);
        return new PolynomialData3D(info, ReadFromEEPromCache(info), checksum);
      }
      catch (ArgumentException)
      {
      }
      return null;
    }

    /// <summary>
    /// Returns null for an unknown EquationNumber. Otherwise it copies the ranges and scaling into
    /// the series and uses only the first NrOfFitParameters of the 55 stored coefficients.
    /// </summary>
    public ChebyshevSeries GetChebyshevSeries(PolynomialData3D data)
    {
      ChebyshevSeriesScaled cheb = GetChebyshevFromEquationNumber(data.EquationNumber);
      if (cheb != null)
      {
        cheb.ScaleX = data.ScaleX;
        cheb.PolynomialData3D = data;
        cheb.XMin = data.MinX;
        cheb.XMax = data.MaxX;
        cheb.YMin = data.MinY;
        cheb.YMax = data.MaxY;
        cheb.ParameterValues = data.Coefficients.Take(cheb.NrOfFitParameters).ToArray();
      }
      return cheb;
    }

    /// <summary>
    /// Each pair of numbers shares one series text, and the higher number of the pair sets LnY. The
    /// conditions don't overlap, so at most one branch runs, and numbers outside 404–408 and
    /// 444–448 give null.
    /// </summary>
    public static ChebyshevSeriesScaled GetChebyshevFromEquationNumber(int equation)
    {
      ChebyshevSeriesScaled cheb = null;
      // This form has all 55 terms up to total degree 9, one per stored coefficient.
      if ((equation == 408) || (equation == 448))
      {
        cheb =
          new ChebyshevSeriesScaled(
            "a+bT1(x)+cT1(y)+dT2(x)+eT1(x)T1(y)+fT2(y)+gT3(x)+hT2(x)T1(y)+iT1(x)T2(y)+jT3(y)+kT4(x)+lT3(x)T1(y)+mT2(x)T2(y)+nT1(x)T3(y)+oT4(y)+pT5(x)+qT4(x)T1(y)+rT3(x)T2(y)+sT2(x)T3(y)+tT1(x)T4(y)+uT5(y)+vT6(x)+aaT5(x)T1(y)+abT4(x)T2(y)+acT3(x)T3(y)+adT2(x)T4(y)+aeT1(x)T5(y)+afT6(y)+agT7(x)+ahT6(x)T1(y)+aiT5(x)T2(y)+ajT4(x)T3(y)+akT3(x)T4(y)+alT2(x)T5(y)+amT1(x)T6(y)+anT7(y)+aoT8(x)+apT7(x)T1(y)+aqT6(x)T2(y)+arT5(x)T3(y)+asT4(x)T4(y)+atT3(x)T5(y)+auT2(x)T6(y)+avT1(x)T7(y)+baT8(y)+bbT9(x)+bcT8(x)T1(y)+bdT7(x)T2(y)+beT6(x)T3(y)+bfT5(x)T4(y)+bgT4(x)T5(y)+bhT3(x)T6(y)+biT2(x)T7(y)+bjT1(x)T8(y)+bkT9(y)");
        cheb.Scaled = true;
        cheb.LnY = equation == 448;
      }
      // 45 terms, up to total degree 8.
      if ((equation == 407) || (equation == 447))
      {
        cheb =
          new ChebyshevSeriesScaled(
            "a+bT1(x)+cT1(y)+dT2(x)+eT1(x)T1(y)+fT2(y)+gT3(x)+hT2(x)T1(y)+iT1(x)T2(y)+jT3(y)+kT4(x)+lT3(x)T1(y)+mT2(x)T2(y)+nT1(x)T3(y)+oT4(y)+pT5(x)+qT4(x)T1(y)+rT3(x)T2(y)+sT2(x)T3(y)+tT1(x)T4(y)+uT5(y)+vT6(x)+aaT5(x)T1(y)+abT4(x)T2(y)+acT3(x)T3(y)+adT2(x)T4(y)+aeT1(x)T5(y)+afT6(y)+agT7(x)+ahT6(x)T1(y)+aiT5(x)T2(y)+ajT4(x)T3(y)+akT3(x)T4(y)+alT2(x)T5(y)+amT1(x)T6(y)+anT7(y)+aoT8(x)+apT7(x)T1(y)+aqT6(x)T2(y)+arT5(x)T3(y)+asT4(x)T4(y)+atT3(x)T5(y)+auT2(x)T6(y)+avT1(x)T7(y)+baT8(y)");
        cheb.Scaled = true;
        cheb.LnY = equation == 447;
      }
      // 36 terms, up to total degree 7.
      if ((equation == 406) || (equation == 446))
      {
        cheb =
          new ChebyshevSeriesScaled(
            "a+bT1(x)+cT1(y)+dT2(x)+eT1(x)T1(y)+fT2(y)+gT3(x)+hT2(x)T1(y)+iT1(x)T2(y)+jT3(y)+kT4(x)+lT3(x)T1(y)+mT2(x)T2(y)+nT1(x)T3(y)+oT4(y)+pT5(x)+qT4(x)T1(y)+rT3(x)T2(y)+sT2(x)T3(y)+tT1(x)T4(y)+uT5(y)+vT6(x)+aaT5(x)T1(y)+abT4(x)T2(y)+acT3(x)T3(y)+adT2(x)T4(y)+aeT1(x)T5(y)+afT6(y)+agT7(x)+ahT6(x)T1(y)+aiT5(x)T2(y)+ajT4(x)T3(y)+akT3(x)T4(y)+alT2(x)T5(y)+amT1(x)T6(y)+anT7(y)");
        cheb.Scaled = true;
        cheb.LnY = equation == 446;
      }
      // 28 terms, up to total degree 6.
      if ((equation == 405) || (equation == 445))
      {
        cheb =
          new ChebyshevSeriesScaled(
            "a+bT1(x)+cT1(y)+dT2(x)+eT1(x)T1(y)+fT2(y)+gT3(x)+hT2(x)T1(y)+iT1(x)T2(y)+jT3(y)+kT4(x)+lT3(x)T1(y)+mT2(x)T2(y)+nT1(x)T3(y)+oT4(y)+pT5(x)+qT4(x)T1(y)+rT3(x)T2(y)+sT2(x)T3(y)+tT1(x)T4(y)+uT5(y)+vT6(x)+aaT5(x)T1(y)+abT4(x)T2(y)+acT3(x)T3(y)+adT2(x)T4(y)+aeT1(x)T5(y)+afT6(y)");
        cheb.Scaled = true;
        cheb.LnY = equation == 445;
      }
      // 21 terms, up to total degree 5.
      if ((equation == 404) || (equation == 444))
      {
        cheb =
          new ChebyshevSeriesScaled(
            "a+bT1(x)+cT1(y)+dT2(x)+eT1(x)T1(y)+fT2(y)+gT3(x)+hT2(x)T1(y)+iT1(x)T2(y)+jT3(y)+kT4(x)+lT3(x)T1(y)+mT2(x)T2(y)+nT1(x)T3(y)+oT4(y)+pT5(x)+qT4(x)T1(y)+rT3(x)T2(y)+sT2(x)T3(y)+tT1(x)T4(y)+uT5(y)");
        cheb.Scaled = true;
        cheb.LnY = equation == 444;
      }
      return cheb;
    }

    /// <summary>
    /// Built once on first access and reused; Write and all the Get methods look ids up here.
    /// </summary>
    public PolyNomialIds PolyNomialIds
    {
      get
      {
        if (_polyNomialIds == null)
          _polyNomialIds = BuildPolynomialDictionary();
        return _polyNomialIds;
      }
    }


    protected abstract PolyNomialIds BuildPolynomialDictionary();
  }
}
