/*
 * Creates an embedded memory-test object and uses it for two kinds of check. New obtains a handle
 * that StartAISR, StopAISR and Delete pass on. StartAISR also returns an address, which
 * ReadSharedVariables polls through the interface for a given time window. Separately,
 * InitializeMemory fills a block with a byte value and keeps its address, and the next
 * VerifyMemory checks that block against a byte and then clears the address. The interface
 * reference added in the constructor is released in OnFinalRelease.
 */
using LanvaVan.Renteria.Apk;
using System;

namespace LanvaVan.Renteria.TestAdvanced
{
    /// <summary>
    /// 
    /// </summary>
    public class MemTest : TestAdvBase
    {
        /// <summary>
        /// _handle comes from New, _memory from InitializeMemory and _memoryAddress from StartAISR.
        /// When the handle or memory value a method needs is zero, that method returns false
        /// without making a call.
        /// </summary>
        private int _handle = 0, _memory = 0, _memoryAddress;
        IIF _iif;
        /// <summary>
        /// 
        /// </summary>
        /// <param name="connection"></param>
        public MemTest(RenteriaConnection connection)
            : base(connection)
        {
            _iif = connection.Ast.Communication.IIF;
            _iif.AddRef();
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="disposing"></param>
        protected override void OnFinalRelease(bool disposing)
        {
            if (!m_Disposed && disposing)
            {
                if (_iif != null)
                {
                    _iif.Release();
                }
                _iif = null;
            }

            base.OnFinalRelease(disposing);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool New()
        {
            var prms = new object[2];
            // Slot 0 carries back the new handle and slot 1 carries back the status.
            prms[0] = 0;
            prms[1] = (byte)0;
            _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.MemTest_New, ref prms);
            bool success = System.Convert.ToBoolean(prms[1]);
            if (success)
            {
                _handle = System.Convert.ToInt32(prms[0]);
            }
            return success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool Delete()
        {
            bool success = false;
            if (_handle != 0)
            {
                var prms = new object[2];
                prms[0] = _handle;
                prms[1] = (byte)0;
                _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.MemTest_Delete, ref prms);
                success = System.Convert.ToBoolean(prms[1]);
            }
            return success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="intervalTime"></param>
        /// <param name="memoryAddress"></param>
        /// <returns></returns>
        public bool StartAISR(int intervalTime, ref int memoryAddress)
        {
            bool success = false;
            if (_handle != 0)
            {
                var prms = new object[4];
                prms[0] = _handle;
                prms[1] = intervalTime;
                prms[2] = 0;
                prms[3] = (byte)0;
                _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.MemTest_StartAISR, ref prms);

                success = System.Convert.ToBoolean(prms[3]);
                if (success)
                {
                    // Kept for ReadSharedVariables, which reads from this address.
                    _memoryAddress = System.Convert.ToInt32(prms[2]);
                    memoryAddress = _memoryAddress;
                }
            }
            return success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool StopAISR()
        {
            bool success = false;
            if (_handle != 0)
            {
                var prms = new object[2];
                prms[0] = _handle;
                prms[1] = (byte)0;
                _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.MemTest_StopAISR, ref prms);
                success = System.Convert.ToBoolean(prms[1]);
            }
            return success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="memoryAddress"></param>
        /// <param name="sizeOfBlock"></param>
        /// <param name="initValue"></param>
        /// <returns></returns>
        public bool InitializeMemory(ref int memoryAddress, int sizeOfBlock, short initValue)
        {
            var prms = new object[4];
            // The incoming memoryAddress is not sent. Slot 0 only carries back the address of the
            // initialized block.
            prms[0] = 0;
            prms[1] = sizeOfBlock;
            // Only the low byte of initValue is used, so 0x1AB is sent as 0xAB.
            prms[2] = (byte)(initValue & 0x000000FF);
            prms[3] = (byte)0;
            _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.MemTest_InitMem, ref prms);
            bool success = System.Convert.ToBoolean(prms[3]);
            if (success)
            {
                _memory = System.Convert.ToInt32(prms[0]);
                memoryAddress = _memory;
            }
            return success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sizeofBlock"></param>
        /// <param name="verifyValue"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        public bool VerifyMemory(int sizeofBlock, short verifyValue, ref int errors)
        {
            bool success = false;
            if (_memory != 0)
            {
                var prms = new object[5];
                prms[0] = _memory;
                prms[1] = sizeofBlock;
                prms[2] = (byte)(verifyValue & 0x000000FF);
                prms[3] = 0;
                prms[4] = (byte)0;
                _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.MemTest_VerifyMem, ref prms);

                success = System.Convert.ToBoolean(prms[4]);
                if (success)
                {
                    // The error count is copied only on success, so after a failure the caller
                    // keeps its own value.
                    errors = System.Convert.ToInt32(prms[3]);
                }
                // The block address is cleared after every attempt, whether it succeeded or not,
                // so each InitializeMemory allows one VerifyMemory.
                _memory = 0;
            }
            return success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="milliSeconds"></param>
        /// <param name="nrOfReads"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        public bool ReadSharedVariables(int milliSeconds, ref int nrOfReads, ref int errors)
        {
            nrOfReads = 0;
            errors = 0;
            DateTime startTime = DateTime.Now;
            // Reads repeat back to back until milliSeconds have passed. With 0, no read happens
            // and both counts stay 0.
            while (DateTime.Now - startTime < TimeSpan.FromMilliseconds(milliSeconds))
            {
                try
                {
                    uint value = (uint)_iif.PlReadLong(_memoryAddress);
                    // Only an all-zero or all-ones word counts as good, so 0x0000FFFF adds one
                    // error.
                    if (value != 0 &&
                        value != 0xFFFFFFFF)
                    {
                        errors++;
                    }
                }
                catch (USBTimeoutException)
                {

                }
                catch (Exception)
                {
                    errors++;
                }
                // Every pass counts as a read. This includes passes that ended in a USB timeout,
                // which add no error, while any other exception adds one error.
                nrOfReads++;
            }

            // Always returns true, and the outcome is reported through nrOfReads and errors.
            return true;
        }
    }
}
