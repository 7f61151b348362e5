/*
 * Connects the base calibration logic to an IA device. It maps each named curve to an id and an
 * EEPROM address, reads the whole calibration area at once, and writes records byte by byte with
 * checksum verification. Ids 0–17 are 50-byte 2D records and ids 18–25 are 242-byte 3D records.
 * Addresses are spaced by those sizes, for example 0xc8 + 50 = 0xfa and 0x44c + 242 = 0x53e.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Renteria
{
  public class IACalibration : BaseCalibration
  {
    /// <summary>
    /// Matched to PolynomialID by member name in BuildPolynomialDictionary, so the names must stay
    /// identical. The declaration order here differs from the id order, and that does not matter.
    /// </summary>
    public enum EepromAddress
    {
      BasicRegion1Modulus = 0xc8,

      BasicRegion1Phase = 0xfa,

      BasicRegion2Modulus = 0x12c,

      BasicRegion2Phase = 0x15e,

      LffModulus = 0x190,

      LffPhase = 0x1c2,

      ACModulus = 0x1f4,

      ACPhase = 0x226,

      In50OhmModulus = 0x258,

      In50OhmPhase = 0x28a,

      Attenuator2Channel1Modulus = 0x2bc,

      Attenuator2Channel1Phase = 0x2ee,

      Attenuator5Channel1Modulus = 0x320,

      Attenuator5Channel1Phase = 0x352,

      Attenuator2Channel2Modulus = 0x384,

      Attenuator2Channel2Phase = 0x3b6,

      Attenuator5Channel2Modulus = 0x3e8,

      Attenuator5Channel2Phase = 0x41a,

      GainRegion1Channel1Modulus = 0x44c,

      GainRegion1Channel1Phase = 0x53e,

      GainRegion1Channel2Modulus = 0x630,

      GainRegion1Channel2Phase = 0x722,

      GainRegion2Channel1Modulus = 0x814,

      GainRegion2Channel1Phase = 0x906,

      GainRegion2Channel2Modulus = 0x9f8,

      GainRegion2Channel2Phase = 0xaea
    }


    /// <summary>
    /// Values are the ids stored in byte 0 of each record; NotDefined is skipped when the table is
    /// built.
    /// </summary>
    public enum PolynomialID
    {
      BasicRegion1Modulus = 0,
      BasicRegion1Phase = 1,
      BasicRegion2Modulus = 2,
      BasicRegion2Phase = 3,
      LffModulus = 4,
      LffPhase = 5,
      ACModulus = 6,
      ACPhase = 7,
      In50OhmModulus = 8,
      In50OhmPhase = 9,
      Attenuator2Channel1Modulus = 10,
      Attenuator2Channel1Phase = 11,
      Attenuator2Channel2Modulus = 12,
      Attenuator2Channel2Phase = 13,
      Attenuator5Channel1Modulus = 14,
      Attenuator5Channel1Phase = 15,
      Attenuator5Channel2Modulus = 16,
      Attenuator5Channel2Phase = 17,
      GainRegion1Channel1Modulus = 18,
      GainRegion1Channel1Phase = 19,
      GainRegion1Channel2Modulus = 20,
      GainRegion1Channel2Phase = 21,
      GainRegion2Channel1Modulus = 22,
      GainRegion2Channel1Phase = 23,
      GainRegion2Channel2Modulus = 24,
      GainRegion2Channel2Phase = 25,
      NotDefined = 255,
    }

    public IACalibration(IA ia)
    {
      IA = ia;
    }

    private IA IA { get; }

    protected override IList<byte> ReadEEProm()
    {
      // Reads up to the end of the last 3D record: 0xaea + 242 = 3036 bytes.
      int memoryLength = (int) EepromAddress.GainRegion2Channel2Phase + 242;
      var memstream = IA.CreateCalibrationMemoryStream(memoryLength);
      var count = memstream.Read();
      // This exception derives from ArgumentException, so the base Get methods catch it and return
      // null.
      if (memoryLength != count)
        throw new ArgumentOutOfRangeException("IA ReadEEProm calibration data");
      var retVal = new List<byte>();
      // Each value must fit in a byte, or Convert.ToByte throws OverflowException.
      foreach (int i in memstream.Channel1)
        retVal.Add(Convert.ToByte(i));
      memstream.Release();
      return retVal.ToArray();
    }


    public override void PhysicalWrite(PolyNomialIds.PolynomialInfo info, IList<byte> data)
    {
      // data must hold at least info.size bytes, and exactly that many are written.
      for (int i = 0; i < info.size; i++)
        IA.EEPROMWriteByte(info.address + i, data[i]);
      // After writing, the device checksum over the same range must equal CRC16 of data, otherwise
      // ChecksumException is thrown.
      var iaChecksum = GetChecksum(info);
      var nbsChecksum = CRC16.CalculateCRC16(data);
      if (iaChecksum != nbsChecksum)
        throw new ChecksumException("Invalid IA EEPROM Checksum");
    }

    public override int GetChecksum(PolyNomialIds.PolynomialInfo info)
    {
      return IA.EEPROMGetCheckSum(info.address, info.size);
    }

    protected override PolyNomialIds BuildPolynomialDictionary()
    {
      PolyNomialIds result = new PolyNomialIds();
      foreach (PolynomialID id in Enum.GetValues(typeof(PolynomialID)).Cast<PolynomialID>())
      {
        if (id != PolynomialID.NotDefined)
        {
          var info = new PolyNomialIds.PolynomialInfo();
          // Enum.Parse throws ArgumentException if a PolynomialID name has no EepromAddress member
          // of the same name.
          EepromAddress address = (EepromAddress) Enum.Parse(typeof(EepromAddress), Enum.GetName(typeof(PolynomialID), id));
          // Ids above 17, the Gain ids 18–25, are 3D records.
          PolyNomialIds.PolynomialKind kind = (int) id > (int) PolynomialID.Attenuator5Channel2Phase
            ? PolyNomialIds.PolynomialKind._3d
            : PolyNomialIds.PolynomialKind._2d;
          info.handling = GetRangeHandling(id);
          info.id = (byte) id;
          info.address = (int) address;
          info.kind = kind;
          info.size = (kind == PolyNomialIds.PolynomialKind._2d) ? 50 : 242;
          result.Add((byte) id, info);
        }
      }

      return result;
    }

    /// <summary>
    /// NoLower and NoHigher go only to 2D ids, and NoLowerHigher goes only to 3D ids, matching what
    /// each evaluator accepts; every unlisted id clamps.
    /// </summary>
    private PolyNomialIds.RangeHandling GetRangeHandling(PolynomialID id)
    {
      switch (id)
      {
        case PolynomialID.BasicRegion1Phase:
        case PolynomialID.BasicRegion2Phase:
        case PolynomialID.LffPhase:
        case PolynomialID.Attenuator2Channel1Phase:
        case PolynomialID.Attenuator2Channel2Phase:
        case PolynomialID.Attenuator5Channel1Phase:
        case PolynomialID.Attenuator5Channel2Phase:
          return PolyNomialIds.RangeHandling.NoLower;
        case PolynomialID.ACPhase:
          return PolyNomialIds.RangeHandling.NoHigher;

        case PolynomialID.GainRegion1Channel1Modulus:
        case PolynomialID.GainRegion1Channel2Modulus:
        case PolynomialID.GainRegion2Channel1Modulus:
        case PolynomialID.GainRegion2Channel2Modulus:
          return PolyNomialIds.RangeHandling.Truncate;
        case PolynomialID.GainRegion1Channel1Phase:
        case PolynomialID.GainRegion1Channel2Phase:
        case PolynomialID.GainRegion2Channel1Phase:
        case PolynomialID.GainRegion2Channel2Phase:
          return PolyNomialIds.RangeHandling.NoLowerHigher;
        default:
          return PolyNomialIds.RangeHandling.Truncate;
      }
    }
  }
}
