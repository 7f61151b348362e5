/*
 * Implements the IFxxx memory and register operations over a DriverIO using a small command
 * protocol. Each operation builds a package that starts with a command code and sends it. It then
 * reads a reply that echoes the code and ends with a status byte, all under one lock so a reply
 * cannot pair with another thread's request. Memory reads and writes, polls on memory or register
 * bits, and single-register access all check replies through RetrieveData. Events, reset and the
 * timeout setting are built on the control and timeout registers, whose offsets the subclasses
 * provide.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    public abstract class EcoUsbProtocol : LanvaVan.Renteria.IFxxx
    {
        public abstract short OFFSET_CONTROL { get; }

        protected abstract short OFFSET_ID { get; }

        /// <summary>
        /// Separate from the driver's own lock, so it orders only calls made through this protocol
        /// object.
        /// </summary>
        private readonly object _atomicity = new object();

        protected EcoUsbProtocol(DriverIO driver)
            : base(driver)
        {
        }

        /// <summary>
        /// Package: code 1, the data length as two bytes, three address bytes, then the data.
        /// BitConverter byte order applies, so on a little-endian machine the address contributes
        /// its low three bytes. Convert.ToInt16 throws OverflowException for more than 32767 bytes.
        /// The reply carries only code and status.
        /// </summary>
        protected override void WriteMemoryData(int address, byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(1);
            short v = Convert.ToInt16(data.Length);
            list.AddRange(BitConverter.GetBytes(v));
            list.AddRange(BitConverter.GetBytes(address).Take(3));
            list.AddRange(data);
            lock (this._atomicity)
            {
                this._driver.WritePackageToDevice(list.ToArray());
                this.RetrieveData(1, 0);
            }
        }

        /// <summary>
        /// Uses the same header layout as a write, with code 2; the reply must hold length data
        /// bytes between the echoed code and the status.
        /// </summary>
        protected override byte[] ReadMemoryData(int address, short length)
        {
            List<byte> list = new List<byte>();
            list.Add(2);
            list.AddRange(BitConverter.GetBytes(length));
            list.AddRange(BitConverter.GetBytes(address).Take(3));
            lock (this._atomicity)
            {
                this._driver.WritePackageToDevice(list.ToArray());
                return this.RetrieveData(2, length);
            }
        }

        /// <summary>
        /// Sends code 7 with the register address and mask and expects a reply with no data; a
        /// timeout status becomes USBTimeoutException.
        /// </summary>
        protected void PollRegisterBitLow(byte address, byte mask)
        {
            byte[] package = new byte[] { 7, address, mask };
            lock (this._atomicity)
            {
                this._driver.WritePackageToDevice(package);
                this.RetrieveData(7, 0);
            }
        }

        protected void PollRegisterBitHigh(byte address, byte mask)
        {
            byte[] package = new byte[] { 8, address, mask };
            lock (this._atomicity)
            {
                this._driver.WritePackageToDevice(package);
                this.RetrieveData(8, 0);
            }
        }

        /// <summary>
        /// Only the low byte of the address is sent, so register offsets must fit in 0 to 255.
        /// </summary>
        protected void WriteSingleRegister(int address, byte value)
        {
            byte[] package = new byte[] { 11, (byte)(address & 0xFF), value };
            lock (this._atomicity)
            {
                this._driver.WritePackageToDevice(package);
                this.RetrieveData(11, 0);
            }
        }

        /// <summary>
        /// Expects exactly one data byte; any other count throws even when the status was 0.
        /// </summary>
        protected byte ReadSingleRegister(int address)
        {
            byte[] package = new byte[] { 12, (byte)(address & 0xFF) };
            lock (this._atomicity)
            {
                this._driver.WritePackageToDevice(package);
                package = this.RetrieveData(12, 1);
            }
            if (package.Length != 1)
            {
                throw new ApkException("Wrong number of bytes read.");
            }
            return package[0];
        }

        /// <summary>
        /// Package: code 3, the match width, a zero byte, three address bytes, then the compare
        /// bytes; PollMemoryDataNEQ uses the same layout with code 4.
        /// </summary>
        private void PollMemoryDataEQ(PollMatch match, int address, byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(3);
            list.Add((byte)match);
            list.Add(0);
            list.AddRange(BitConverter.GetBytes(address).Take(3));
            list.AddRange(data);
            lock (this._atomicity)
            {
                this._driver.WritePackageToDevice(list.ToArray());
                this.RetrieveData(3, 0);
            }
        }

        private void PollMemoryDataNEQ(PollMatch match, int address, byte[] data)
        {
            List<byte> list = new List<byte>();
            list.Add(4);
            list.Add((byte)match);
            list.Add(0);
            list.AddRange(BitConverter.GetBytes(address).Take(3));
            list.AddRange(data);
            lock (this._atomicity)
            {
                this._driver.WritePackageToDevice(list.ToArray());
                this.RetrieveData(4, 0);
            }
        }

        /// <summary>
        /// Reads length + 2 bytes and strips the first and last: for a four-byte read, [2, b0, b1,
        /// b2, b3, 0] returns b0 to b3. A reply under two bytes, a nonzero status or a different
        /// echoed code throws; status 1 becomes USBTimeoutException, which WaitOnReset tolerates.
        /// The data length is not checked against the request.
        /// </summary>
        private byte[] RetrieveData(byte messageCode, int length)
        {
            byte[] response = this._driver.ReadMemoryPackageFromDevice(length + 2);
            if (response.Length < 2)
            {
                throw new ApkException("Illegal message read from device.");
            }
            if (response.Last() != 0)
            {
                if (response.Last() == 1)
                {
                    throw new USBTimeoutException("Timeout retrieving data from device.");
                }
                throw new ApkException("Unknown error code in RetrieveData: " + response.Last());
            }
            if (response[0] != messageCode)
            {
                throw new ApkException("Wrong message read from device.");
            }
            return response.Skip(1).Take(response.Length - 2).ToArray();
        }

        /// <summary>
        /// Bit 7 (0x80) of the control register is the finish event and bit 6 (0x40) the misc
        /// event.
        /// </summary>
        public override bool PlGetEventValue(plEvents eventNo)
        {
            switch (eventNo)
            {
                case plEvents.FinishEvent:
                    return (this.ReadSingleRegister(this.OFFSET_CONTROL) & 0x80) != 0;
                case plEvents.MiscEvent:
                    return (this.ReadSingleRegister(this.OFFSET_CONTROL) & 0x40) != 0;
                default:
                    throw new ApkException(string.Format("Illegal event number {0}", eventNo));
            }
        }

        /// <summary>
        /// Waits through the register-bit poll commands rather than a loop here; OFFSET_CONTROL is
        /// cast to byte for them.
        /// </summary>
        public override void PlWaitForEvent(plEvents eventNo, bool valueToWaitFor)
        {
            switch (eventNo)
            {
                case plEvents.FinishEvent:
                    if (valueToWaitFor)
                    {
                        this.PollRegisterBitHigh((byte)this.OFFSET_CONTROL, 0x80);
                        return;
                    }
                    this.PollRegisterBitLow((byte)this.OFFSET_CONTROL, 0x80);
                    return;
                case plEvents.MiscEvent:
                    if (valueToWaitFor)
                    {
                        this.PollRegisterBitHigh((byte)this.OFFSET_CONTROL, 0x40);
                        return;
                    }
                    this.PollRegisterBitLow((byte)this.OFFSET_CONTROL, 0x40);
                    return;
                default:
                    throw new ApkException(string.Format("Illegal event number {0}", eventNo));
            }
        }

        /// <summary>
        /// Pulses bit 1 of the control register by setting it, then clearing it, both from a single
        /// read; the other bits are written back as read.
        /// </summary>
        public override void PlReset()
        {
            BitNumber controlBits = new BitNumber(this.ControlRegister);
            controlBits[BitPositions.BIT01] = true;
            this.ControlRegister = (byte)controlBits.Data;
            controlBits[BitPositions.BIT01] = false;
            this.ControlRegister = (byte)controlBits.Data;
        }

        /// <summary>
        /// The data block is four bytes, with the byte to compare first and the rest zero;
        /// PollMatch tells the device which width applies.
        /// </summary>
        public void PollMemoryByte(int address, bool equal, byte checkByte)
        {
            byte[] data = new byte[4];
            data[0] = checkByte;
            if (equal)
            {
                this.PollMemoryDataEQ(PollMatch.Byte, address, data);
                return;
            }
            this.PollMemoryDataNEQ(PollMatch.Byte, address, data);
        }

        /// <summary>
        /// The word occupies the first two bytes in BitConverter order, padded with zeros to four.
        /// </summary>
        public void PollMemoryWord(int address, bool equal, short checkWord)
        {
            byte[] data = new byte[4];
            byte[] wordBytes = BitConverter.GetBytes(checkWord);
            data[0] = wordBytes[0];
            data[1] = wordBytes[1];
            if (equal)
            {
                this.PollMemoryDataEQ(PollMatch.Word, address, data);
                return;
            }
            this.PollMemoryDataNEQ(PollMatch.Word, address, data);
        }

        public void PollMemoryLong(int address, bool equal, int checkLong)
        {
            byte[] data = BitConverter.GetBytes(checkLong);
            if (equal)
            {
                this.PollMemoryDataEQ(PollMatch.Long, address, data);
                return;
            }
            this.PollMemoryDataNEQ(PollMatch.Long, address, data);
        }

        /// <summary>
        /// Stored in the timeout register in steps of 100 and clamped to 100 to 25500: setting 1250
        /// writes 12 and reads back as 1200, and setting 50 writes 1.
        /// </summary>
        public override int MemoryAccessTimeOut
        {
            get { return this.ReadSingleRegister(this.USB_OFFSET_TIMEOUT) * 100; }
            set
            {
                int val = value;
                if (val < 100)
                    val = 100;
                if (val > 25500)
                    val = 25500;
                byte data = (byte)(val / 100);
                this.WriteSingleRegister(this.USB_OFFSET_TIMEOUT, data);
            }
        }

        protected byte ControlRegister
        {
            get { return this.ReadSingleRegister(this.OFFSET_CONTROL); }
            set { this.WriteSingleRegister(this.OFFSET_CONTROL, value); }
        }

        /// <summary>
        /// Sent as the match width byte in the poll packages; each value equals the compare size in
        /// bytes.
        /// </summary>
        private enum PollMatch : byte
        {
            Byte = 1,
            Word = 2,
            Long = 4,
        }
    }
}
