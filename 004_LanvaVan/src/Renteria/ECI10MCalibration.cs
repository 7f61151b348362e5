using System.Collections.Generic;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Ats;

namespace LanvaVan.Renteria.CBA
{
  /// <summary>
  /// Calibration of the ECI10M of a CBA, kept in the parameter memory (25XX640) of the ECI10M.
  /// Records are 2D polynomials of 50 bytes: id 101 voltage follower modulus, 102 its phase,
  /// 103 to 118 current follower modulus and phase per current range (100 mA down to 10 nA).
  /// </summary>
  public class ECI10MCalibration : BaseCalibration
  {
    private const byte FirstPolynomialId = 101;
    private const byte LastPolynomialId = 118;
    private const int FirstRecordAddress = 0xc8;
    private const int RecordSize = 50;

    private readonly FunctionCallLayer _fcl;

    public ECI10MCalibration(FunctionCallLayer fcl)
    {
      _fcl = fcl;
    }

    private EEProm25XX640 CreateParameterMemory()
    {
      return new EEProm25XX640(new AtsSelectionData(ATSModuleType.ECI10M_E, 0, ATSLocalDeviceSelect.ParameterMemory_ECI10M_E, _fcl));
    }

    /// <summary>
    /// Reads the whole parameter memory; an image whose checksum does not match throws.
    /// </summary>
    protected override IList<byte> ReadEEProm()
    {
      EEProm25XX640 memory = CreateParameterMemory();
      memory.ReadFromEEProm(true);
      return memory.EEpromContent;
    }

    /// <summary>
    /// Puts the record into the memory image and writes the image back with a new checksum.
    /// </summary>
    public override void PhysicalWrite(PolyNomialIds.PolynomialInfo info, IList<byte> data)
    {
      EEProm25XX640 memory = CreateParameterMemory();
      memory.ReadFromEEProm(false);
      for (int i = 0; i < info.size; i++)
        memory.EEpromContent[info.address + i] = data[i];
      memory.WriteToEEProm(true);
      FlushEEPromCache();
    }

    /// <summary>
    /// The image as a whole is checked when read, so a record's checksum is taken from the read
    /// image.
    /// </summary>
    public override int GetChecksum(PolyNomialIds.PolynomialInfo info)
    {
      var record = new byte[info.size];
      for (int i = 0; i < record.Length; i++)
        record[i] = EEPromMemoryCache[info.address + i];
      return CRC16.CalculateCRC16(record);
    }

    protected override PolyNomialIds BuildPolynomialDictionary()
    {
      PolyNomialIds result = new PolyNomialIds();
      for (byte id = FirstPolynomialId; id <= LastPolynomialId; id++)
      {
        var info = new PolyNomialIds.PolynomialInfo();
        info.id = id;
        info.address = FirstRecordAddress + (id - FirstPolynomialId) * RecordSize;
        info.kind = PolyNomialIds.PolynomialKind._2d;
        info.size = RecordSize;
        info.handling = PolyNomialIds.RangeHandling.Truncate;
        result.Add(id, info);
      }
      return result;
    }
  }
}
