/*
 * Measures host-to-device transfer speed: Initialize asks the embedded side for a test handle and
 * a device memory area, the Write and Read methods move a byte block to and from that address and
 * time it, and DeInitialize and final release hand the area and handle back. Each embedded call
 * passes an object array that the device fills with results, and its last slot is a byte flag read
 * as success. Starting and stopping an interrupt routine are separate calls.
 */
using System;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.TestAdvanced
{
    unsafe public class ThroughputTest:TestAdvBase
    {
        private int _handle;
        private byte[] _memoryBlock;
        private int _memoryAddress;

        private IIF _iif;

        public ThroughputTest(RenteriaConnection connection)
            : base(connection)
        {
            _iif = connection.Ast.Communication.IIF;
            // The reference taken here is balanced by the Release in OnFinalRelease.
            _iif.AddRef();
        }

        protected override void OnFinalRelease(bool disposing)
        {
            if (!m_Disposed & disposing)
            {
                if (_handle > 0)
                {
                    object[] args = new object[2];
                    args[0] = _handle;
                    args[1] = (byte)0;
                    _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.Throughput_Delete, ref args);
                    // The handle is cleared only when the device confirms deletion.
                    if (Convert.ToBoolean(args[1]))
                    {
                        _handle = 0;
                    }
                }
                if (_iif != null) _iif.Release();
                _iif = null;
            }

            base.OnFinalRelease(disposing);
        }

        public bool Initialize(int sizeOfBlock)
        {
            bool success;
            _memoryBlock = new byte[sizeOfBlock];
            for (int i = 0; i < sizeOfBlock; i++)
            {
                _memoryBlock[i] = 0xaa;
            }
            object[] args = new object[2];
            args[0] = 0;
            args[1] = (byte)0;
            // args[0] receives the new handle and args[1] the success flag; the initialize step
            // runs only if creation succeeded, and a false result from either step is returned as
            // is.
            _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.Throughput_New, ref args);
            success = Convert.ToBoolean(args[1]);
            if (success)
            {
                _handle = Convert.ToInt32(args[0]);
                args = new object[4];
                args[0] = _handle;
                args[1] = sizeOfBlock;
                args[2] = 0;
                args[3] = (byte)0;
                _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.Throughput_Initialize, ref args);
                success = Convert.ToBoolean(args[3]);
                if (success)
                {
                    // If the second step fails, the handle stays set while _memoryAddress is left
                    // unchanged, so on a first attempt the transfer methods keep returning false.
                    _memoryAddress = Convert.ToInt32(args[2]);
                }
            }
            return success;
        }

        public bool DeInitialize()
        {
            bool success = false;
			if (_memoryBlock != null)
			{
				_memoryBlock = null;
			}
            // The embedded release is skipped, and false returned, unless both a handle and an
            // address were obtained.
            if (_handle > 0 && _memoryAddress > 0)
            {
                object[] args = new object[3];
                args[0] = _handle;
                args[1] = _memoryAddress;
                args[2] = (byte)0;
                _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.Throughput_DeInitialize, ref args);
                success = Convert.ToBoolean(args[2]);
            }
            return success;
        }

        public bool StartAISR(int interval, int timeToWait)
        {
            object[] args = new object[3];
            args[0] = interval;
            args[1] = timeToWait;
            args[2] = (byte)0;
            _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.Throughput_StartAISR, ref args);
            return Convert.ToBoolean(args[2]);
        }

        public bool StopAISR()
        {
            object[] args = new object[1];
            args[0] = (byte)0;
            _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.Throughput_StopAISR, ref args);
            return Convert.ToBoolean(args[0]);
        }

        public bool WriteToEmbedded(int sizeOfBlock, ref double writeTime)
        {
            // An address of 0 means Initialize has not succeeded, so nothing is sent; the byte
            // count written is the length of _memoryBlock, not sizeOfBlock.
            if (_memoryAddress == 0) return false;
            // Timing uses wall-clock DateTime.Now, so the result includes host overhead and is
            // limited by that clock's resolution.
            DateTime start = DateTime.Now;
            _iif.PlWriteBytes(_memoryAddress, _memoryBlock);
            TimeSpan span = (DateTime.Now - start);
            writeTime = span.TotalSeconds;
            return true;
        }

        public bool ReadFromEmbedded(int sizeOfBlock, ref double readTime)
        {
            if (_memoryAddress == 0) return false;
            DateTime start = DateTime.Now;
            // The read replaces _memoryBlock, so a later write sends back the data just read.
            _memoryBlock = _iif.PlReadBytes(_memoryAddress, sizeOfBlock);
            TimeSpan span = (DateTime.Now - start);
            readTime = span.TotalSeconds;
            return true;
        }
    }
}
