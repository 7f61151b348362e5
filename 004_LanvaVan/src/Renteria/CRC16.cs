/*
 * Computes a 16-bit CRC, MSB first, with polynomial 0x8005 and zero start, over bits 8–23 of a
 * wider register.
 */
using System.Collections.Generic;

namespace LanvaVan.Renteria
{
  public class CRC16
  {
    private const ushort POLYNOMIAL = 0x8005;

    private static uint PutCRC(uint crc, byte b)
    {
      crc |= b;
      for (var j = 0; j < 8; j++)
      {
        crc <<= 1;
        if ((crc & 0x1000000) == 0x1000000)
          crc ^= 0x800500;
      }
      return crc;
    }

    public static int CalculateCRC16(IList<byte> bytes)
    {
      uint crc = 0;
      foreach (byte b in bytes)
        crc = PutCRC(crc, b);
      // Two zero bytes push the message fully through the register.
      crc = PutCRC(crc, 0);
      crc = PutCRC(crc, 0);
      return (ushort) ((crc & 0xffff00) >> 8);
    }
  }
}
