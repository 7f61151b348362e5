/*
 * Loads firmware into USB devices over WinUSB control transfers, and can also write a firmware
 * image to the device EEPROM and verify it. RAM loads hold the device in reset with a one-byte
 * write and send the image in 64-byte chunks. Then they release the reset. Images come either from
 * embedded hex resources, parsed as text records, or from a binary file split into length/address
 * records. UpgradeFirmware runs a fixed sequence: load a helper hex into RAM, write the file to
 * EEPROM, read it back to compare, then load the file's records into RAM.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using MadWizard.WinUSBNet;

namespace LanvaVan.Renteria.RenteriaConnectionService
{
    public class EcoLoad
    {
        /// <summary>
        /// Uploads the embedded renteria hex to each device in turn; an exception on one device
        /// stops the rest.
        /// </summary>
        public static void UploadDevices(IEnumerable<USBDeviceInfo> devices)
        {
            foreach (var device in devices)
            {
                UploadDevice(device);
            }
        }

        public static void UploadDevice(USBDeviceInfo device)
        {
            // The USBDevice is opened only for the upload and disposed right after, so the device
            // is not held open.
            using (var usbDevice = new USBDevice(device))
            {
                LoadRamHex(usbDevice, "Ecousb_renteria32.hex");
            }
        }

        public static USBDeviceInfo[] GetAllWinSubDevicesWithPid0X0030()
        {
            // Keeps only devices found under the Apk.Winusb interface GUID whose product ID is
            // 0x0030.
            return USBDevice.GetDevices(Apk.Winusb.DeviceGuid).Where(deviceInfo => deviceInfo.PID == 0x0030).ToArray();
        }

        /// <summary>
        /// The steps must run in this order, because the EEPROM write and read use vendor request
        /// 0xA9, issued only after VendAX.hex is in RAM. A mismatch in VerifyEeprom throws
        /// InvalidDataException and skips the final RAM load.
        /// </summary>
        public static void UpgradeFirmware(Apk.Winusb device, string filename)
        {
            // get image
            byte[] image;
            using (Stream stream = File.Open(filename, FileMode.Open, FileAccess.Read))
            {
                image = new byte[stream.Length];
                // The whole file is held in memory as one array whose length is the file length.
                stream.Read(image, 0, (int)stream.Length);
            }
            LoadRamHex(device.Device, "VendAX.hex");
            LoadEepromIic(device.Device, image);
            VerifyEeprom(device.Device, image);
            LoadRamIic(device.Device, image);
        }

        static void LoadRamHex(USBDevice device, string filename)
        {
            // read ram hex file
            var hexData = new List<string>();
            // Resources are looked up by the namespace-qualified name plus the file name. If the
            // resource is absent the stream is null and the StreamReader constructor throws.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("LanvaVan.Renteria.RenteriaConnectionService.Resources." + filename))
            using (var reader = new StreamReader(stream))
            {
                while (!reader.EndOfStream)
                {
                    hexData.Add(reader.ReadLine());
                }
            }

            // parse hex data
            ushort bufferOffset;
            ushort bufferLength;
            // bufferOffset and bufferLength receive the lowest address written and the end address
            // after the last byte, not a byte count.
            var image = ParseHexData(hexData, out bufferOffset, out bufferLength);

            // load ram hex file
            LoadRam(device, image, bufferOffset, bufferLength);
        }

        /// <summary>
        /// Sends image[imageOffset..imageLength) with vendor request 0xA0, using each chunk's start
        /// address as the value field. For example, offset 0x0000 and end 0x0090 give chunks at 0,
        /// 64 and 128 with lengths 64, 64 and 16.
        /// </summary>
        static void LoadRam(USBDevice device, byte[] image, ushort imageOffset, ushort imageLength)
        {
            // Hold the device in reset (value 1) while writing, then release it (value 0) so it
            // runs the new code.
            Reset(device, 1);

            ushort bufferSize = 64;
            var buffer = new byte[bufferSize];
            for (ushort i = imageOffset; i < imageLength; i += bufferSize)
            {
                int length = i + bufferSize < imageLength ? bufferSize : imageLength - i;
                Array.Copy(image.ToArray(), i, buffer, 0, length);
                device.ControlOut(0x40, 0xA0, i, 0x0000, buffer, length);
            }

            Reset(device, 0);
        }

        /// <summary>
        /// Returns a 0xFFFF-byte image pre-filled with 0xFF, placing each data record's bytes at
        /// its address. It also removes every non-data record from the caller's list.
        /// </summary>
        static byte[] ParseHexData(List<string> hexData, out ushort bufferOffset, out ushort bufferLength)
        {
            byte[] image = Enumerable.Repeat((byte)0xFF, 0xFFFF).ToArray();
            bufferOffset = 0xFFFF;
            bufferLength = 0x0000;

            // Walks backwards so RemoveAt does not shift lines that are still to be checked. The
            // two hex digits at position 7 are the record type, and only type 0x00 is kept.
            for (int i = hexData.Count - 1; i >= 0; i--)
            {
                string line = hexData[i];
                if (line.Length > 0 && Convert.ToInt32(line.Substring(7, 2), 16) != 0x00)
                {
                    hexData.RemoveAt(i);
                }
            }
            foreach (string line in hexData)
            {
                if (line.Length > 0)
                {
                    int address = Convert.ToInt32(line.Substring(3, 4), 16);
                    if (address < bufferOffset)
                    {
                        bufferOffset = Convert.ToUInt16(address);
                    }

                    // Byte count times two gives the number of hex characters. For example,
                    // ":03001000AABBCC.." has count 3, so it reads 6 characters at 0x0010, writes
                    // three bytes and ends with address 0x0013.
                    int value = Convert.ToInt32(line.Substring(1, 2), 16) * 2;
                    string valuesStr = line.Substring(9, value);
                    for (int i = 0; i < valuesStr.Length; i += 2)
                    {
                        image[address++] = Convert.ToByte(valuesStr.Substring(i, 2), 16);
                    }
                    if (address > bufferLength)
                    {
                        bufferLength = Convert.ToUInt16(address);
                    }
                }
            }

            return image;
        }

        /// <summary>
        /// Writes the single byte hold to the reset register with request 0xA0. The 500 ms sleep
        /// gives the device time to settle before the next transfer.
        /// </summary>
        static void Reset(USBDevice device, int hold)
        {
            var data = new byte[8];
            data[0] = (byte)hold;
            int length = 1;

            UInt16 resetAddress;
            // The register address depends on the device's product ID: above 0x1030 it uses
            // 0xE600, otherwise 0x7F92.
            if (device.Descriptor.PID > 0x1030)
            {
                resetAddress = 0xE600;
            }
            else
            {
                resetAddress = 0x7F92;
            }

            device.ControlOut(0x40, 0xA0, resetAddress, 0x0000, data, length);
            Thread.Sleep(500);
        }

        private static void LoadEepromIic(USBDevice device, byte[] image)
        {
            int timeout = device.ControlPipeTimeout;
            // EEPROM transfers are 4096 bytes each and get a 25-second control timeout. The
            // finally block restores the previous timeout even if a transfer throws.
            device.ControlPipeTimeout = 25000;
            try
            {
                ushort bufferSize = 0x1000;
                var buffer = new byte[bufferSize];
                for (int i = 0; i < image.Length; i += bufferSize)
                {
                    int length = i + bufferSize < image.Length ? bufferSize : image.Length - i;
                    Array.Copy(image.ToArray(), i, buffer, 0, length);
                    device.ControlOut(0x40, 0xA9, (ushort)i, 0x0000, buffer, length);
                }
            }
            finally
            {
                device.ControlPipeTimeout = timeout;
            }
        }

        private static void VerifyEeprom(USBDevice device, byte[] image)
        {
            int timeout = device.ControlPipeTimeout;
            device.ControlPipeTimeout = 25000;
            try
            {
                ushort bufferSize = 0x1000;
                var buffer = new byte[bufferSize];
                for (int i = 0; i < image.Length; i += bufferSize)
                {
                    int length = i + bufferSize < image.Length ? bufferSize : image.Length - i;
                    device.ControlIn(0xC0, 0xA9, (ushort)i, 0x0000, buffer, length);
                    for (int j = 0; j < length; j++)
                    {
                        // Stops at the first differing byte, reporting the value read, its
                        // position and the expected value.
                        if (buffer[j] != image[i + j])
                        {
                            throw new InvalidDataException(string.Format("Invalid byte {0} at position {1} (expected {2}).", buffer[j], i + j, image[i + j]));
                        }
                    }
                }
            }
            finally
            {
                device.ControlPipeTimeout = timeout;
            }
        }

        /// <summary>
        /// Skips the 8-byte header, then reads records of a two-byte count and a two-byte address,
        /// both big-endian, followed by count data bytes. A count of 0x8001 ends the list.
        /// </summary>
        static byte[] ParseIicData(byte[] image, out ushort bufferOffset, out ushort bufferLength)
        {
            byte[] buffer = Enumerable.Repeat((byte)0xFF, 0xFFFF).ToArray();
            bufferOffset = 0xFFFF;
            bufferLength = 0x0000;
            for (ushort i = 8; i < image.Length; )
            {
                // The byte order is swapped before BitConverter, so on a little-endian machine
                // bytes 00 10 08 00 give count 0x0010 and address 0x0800. That record copies 16
                // bytes to buffer[0x0800] and advances i by 20.
                var count = BitConverter.ToUInt16(new[] { image[i + 1], image[i + 0] }, 0);
                var address = BitConverter.ToUInt16(new[] { image[i + 3], image[i + 2] }, 0);

                if (count == 0x8001)
                {
                    break;
                }

                Array.Copy(image, i + 4, buffer, address, count);

                if (address + count > bufferLength)
                {
                    bufferLength = (ushort)(address + count);
                }
                if (address < bufferOffset)
                {
                    bufferOffset = address;
                }

                i += (ushort)(count + 4);
            }

            return buffer;
        }

        /// <summary>
        /// Loads the EEPROM image's records directly into RAM, so they take effect without reading
        /// the EEPROM back.
        /// </summary>
        static void LoadRamIic(USBDevice device, byte[] image)
        {
            ushort bufferOffset, bufferLength;
            var buffer = ParseIicData(image, out bufferOffset, out bufferLength);
            LoadRam(device, buffer, bufferOffset, bufferLength);
        }
    }
}
