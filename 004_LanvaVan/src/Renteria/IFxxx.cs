/*
 * Base for the USB interface protocols. It owns the DriverIO, creates the concrete IF030, IF040,
 * IF050 or IF041 protocol for a processor type, and turns the subclasses' single memory read and
 * write into byte, word, long and block access. Block transfers are split into USB_FIFO_SIZE
 * chunks. Initialize must run first: it opens the driver, checks the board's ID code and applies
 * the initial timeout. WaitOnReset reads the AST status through a pointer stored at EntryAddress
 * and polls it until it reports OK.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;
using LanvaVan.Utils.General;

namespace LanvaVan.Renteria
{
    public abstract class IFxxx : LanvaVan.Renteria.Apk.IIF
    {
        /// <summary>
        /// Shared with subclasses, which send all packages through it; AddRef and Release delegate
        /// lifetime counting to it.
        /// </summary>
        protected DriverIO _driver;

        protected abstract short USB_OFFSET_TIMEOUT { get; }

        protected abstract short USB_FIFO_SIZE { get; }

        public abstract void PlReset();

        public abstract int EntryAddress { get; }

        public abstract int MemoryAccessTimeOut { get; set; }

        public abstract short IDCode { get; }

        public abstract short ReadIDCode();

        public abstract bool PlGetEventValue(plEvents eventNo);

        public abstract void PlWaitForEvent(plEvents eventNo, bool valueToWaitFor);

        protected abstract byte[] ReadMemoryData(int address, short length);

        protected abstract void WriteMemoryData(int address, byte[] data);

        /// <summary>
        /// Only stored here and exposed through CheckOnMemoryAccess.
        /// </summary>
        protected bool _checkOnMemoryAccess = true;

        protected IFxxx(DriverIO driver)
        {
            this._driver = driver;
        }

        /// <summary>
        /// ISA_IF020 and Unknown fall to the default branch and throw.
        /// </summary>
        public static IIF CreateProtocol(ProcessorType processorType, DriverIO driver)
        {
            switch (processorType)
            {
                case ProcessorType.USB_IF030:
                    return new IF030(driver);
                case ProcessorType.USB_IF040:
                    return new IF040(driver);
                case ProcessorType.USB_IF050:
                    return new IF050(driver);
                case ProcessorType.USB_IF041:
                    return new IF041(driver);
                default:
                    throw new ApkException("Unknown ProcessorType");
            }
        }

        /// <summary>
        /// Order matters: the driver must be open before ReadIDCode can reach the board, and the
        /// timeout is set only after the ID matches. On a mismatch the error is traced and
        /// ApkException is thrown without deinitializing the driver.
        /// </summary>
        public void Initialize(short baseAddress)
        {
            this._driver.Initialize(baseAddress);
            short idCode = this.ReadIDCode();
            if (this.IDCode != idCode)
            {
                string message = string.Format("IFxxx,Initialize: Wrong ID code read from instrument: {0:x}", idCode);
                EcoTrace.TraceError(message, null, "Initialize");
                throw new ApkException(message);
            }
            this.SetInitialTimeout();
        }

        public void DeInitialize()
        {
            this._driver.DeInitialize();
        }

        public bool IsInitialized
        {
            get { return this._driver.IsInitialized; }
        }

        public int AddRef()
        {
            return this._driver.AddRef();
        }

        public int Release()
        {
            return this._driver.Release();
        }

        /// <summary>
        /// Reads a four-byte value at EntryAddress; AstStatus then reads four bytes at the address
        /// it holds, so each AstStatus access makes two device reads.
        /// </summary>
        public int PointerAstTable
        {
            get { return this.PlReadLong(this.EntryAddress); }
        }

        public int AstStatus
        {
            get { return this.PlReadLong(this.PointerAstTable); }
        }

        public string Firmware
        {
            get { return this._driver.Firmware; }
        }

        /// <summary>
        /// Empty hook called at the end of Initialize for subclasses to override.
        /// </summary>
        public virtual void SetInitialTimeout()
        {
        }

        public bool CheckOnMemoryAccess
        {
            get { return this._checkOnMemoryAccess; }
            set { this._checkOnMemoryAccess = value; }
        }

        public byte PlReadByte(int address)
        {
            return this.ReadMemoryData(address, 1)[0];
        }

        /// <summary>
        /// Splits the read into full FIFO-sized blocks plus a remainder: with a FIFO of 64, 150
        /// bytes become reads of 64 at start, 64 at start+64 and 22 at start+128. Zero bytes
        /// returns an empty array without touching the device.
        /// </summary>
        public byte[] PlReadBytes(int startAddress, int nrOfBytes)
        {
            int fullBlocks = nrOfBytes / this.USB_FIFO_SIZE;
            short remainder = Convert.ToInt16(nrOfBytes % this.USB_FIFO_SIZE);
            List<byte> result = new List<byte>();
            for (int block = 0; block < fullBlocks; block++)
            {
                result.AddRange(this.ReadMemoryData(startAddress + block * this.USB_FIFO_SIZE, this.USB_FIFO_SIZE));
            }
            if (remainder > 0)
            {
                result.AddRange(this.ReadMemoryData(startAddress + fullBlocks * this.USB_FIFO_SIZE, remainder));
            }
            return result.ToArray();
        }

        public short PlReadWord(int address)
        {
            return BitConverter.ToInt16(this.ReadMemoryData(address, 2), 0);
        }

        public int PlReadLong(int address)
        {
            return BitConverter.ToInt32(this.ReadMemoryData(address, 4), 0);
        }

        /// <summary>
        /// Same chunking as PlReadBytes, with each chunk copied out of dataBlock before it is
        /// written.
        /// </summary>
        public void PlWriteBytes(int startAddress, byte[] dataBlock)
        {
            int fullBlocks = dataBlock.Length / this.USB_FIFO_SIZE;
            short remainder = Convert.ToInt16(dataBlock.Length % this.USB_FIFO_SIZE);
            for (int block = 0; block < fullBlocks; block++)
            {
                byte[] chunk = dataBlock.Skip(block * this.USB_FIFO_SIZE).Take(this.USB_FIFO_SIZE).ToArray();
                this.WriteMemoryData(startAddress + block * this.USB_FIFO_SIZE, chunk);
            }
            if (remainder > 0)
            {
                byte[] rest = dataBlock.Skip(fullBlocks * this.USB_FIFO_SIZE).ToArray();
                this.WriteMemoryData(startAddress + fullBlocks * this.USB_FIFO_SIZE, rest);
            }
        }

        /// <summary>
        /// Writes the two bytes in BitConverter order.
        /// </summary>
        public void PlWriteWord(int address, short data)
        {
            byte[] bytes = BitConverter.GetBytes(data);
            this.WriteMemoryData(address, bytes);
        }

        /// <summary>
        /// Only two exact raw values are recognized, one meaning Initializing and the other OK;
        /// every other value maps to Error.
        /// </summary>
        public ASTStatus ReadAstStatus()
        {
            ASTStatus status = ASTStatus.Error;
            int rawStatus = this.AstStatus;
            if (rawStatus == -470471831)
            {
                status = ASTStatus.Initializing;
            }
            if (rawStatus == -945746044)
            {
                status = ASTStatus.OK;
            }
            return status;
        }

        /// <summary>
        /// Polls every msCheckTime ms until the status is OK, and throws TimeoutException once
        /// msTimeOut ms pass. A USB timeout during a read is ignored and counts as Error, while
        /// other exceptions end the wait. After each unsuccessful check the optional callback gets
        /// the status and the elapsed milliseconds.
        /// </summary>
        public void WaitOnReset(long msTimeOut = 15000L, int msCheckTime = 250, Action<ASTStatus, long> callback = null)
        {
            TimeSpan timeOut = TimeSpan.FromMilliseconds(msTimeOut);
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            while (stopwatch.Elapsed < timeOut)
            {
                ASTStatus status = ASTStatus.Error;
                try
                {
                    status = this.ReadAstStatus();
                    if (status == ASTStatus.OK)
                    {
                        return;
                    }
                }
                catch (USBTimeoutException)
                {
                }
                if (callback != null)
                {
                    callback(status, stopwatch.ElapsedMilliseconds);
                }
                Thread.Sleep(msCheckTime);
            }
            throw new TimeoutException("IFxxx.WaitOnReset");
        }
    }
}
