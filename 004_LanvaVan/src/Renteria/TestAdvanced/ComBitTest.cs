/*
 * Drives an embedded communication-bit test over the function call layer and counts on the host
 * the events that the test produces. Set sends a level and a bit number. Start launches the
 * embedded run and, when it reports success, ReadComBit waits on the interface for the matching
 * event until the run time is nearly over, counting each event as an error. The interface's
 * CheckOnMemoryAccess and MemoryAccessTimeOut settings are changed for the run and restored
 * afterwards. The interface reference added in the constructor is released in OnFinalRelease.
 */
using LanvaVan.Renteria.Apk;
using System;
using System.Threading;

namespace LanvaVan.Renteria.TestAdvanced
{
    /// <summary>
    /// 
    /// </summary>
    public class ComBitTest : TestAdvBase
    {
        IIF _iif;
        /// <summary>
        /// Reset and filled by ReadComBit, then copied to the caller's errors at the end of Start.
        /// </summary>
        int _comBitErrors;
        /// <summary>
        /// 
        /// </summary>
        /// <param name="connection"></param>
        public ComBitTest(RenteriaConnection connection)
            : base(connection)
        {
            _iif = connection.Ast.Communication.IIF;
            // Matched by the Release call in OnFinalRelease.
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
        /// <param name="high"></param>
        /// <param name="testComBitNr"></param>
        /// <returns></returns>
        public bool Set(int high, short testComBitNr)
        {
            try
            {
                // Only the low byte of high is sent, so 1 gives 1 and 256 gives 0.
                object[] prms = new object[2]
                {
                    (byte)(high & 0x000000FF), // prms[0], 1 (-->high) or 0 (-->low)
					testComBitNr			   // prms[1], 2 or 3
                };

                _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.ComBit_Set, ref prms);
            }

            catch (USBTimeoutException) { }
            // A USB timeout from the call is caught here, so true is returned whether or not the
            // call completed.
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="executionTime"></param>
        /// <param name="testComBitNr"></param>
        /// <param name="forceErrors"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        public bool Start(int executionTime, short testComBitNr, int forceErrors, ref int errors)
        {
            // Saved so the original setting can be put back once reading is done.
            bool storeOnPleWaitFlag = _iif.CheckOnMemoryAccess;
            _iif.CheckOnMemoryAccess = false;

            // Any non-zero forceErrors is sent as 1, so 5 also becomes 1.
            var _forceErrors = (byte)(forceErrors == 0 ? 0 : 1);

            object[] prms = new object[4]
            {
                executionTime,   // prms[0], 10--300000 ms   
                testComBitNr,    // prms[1], 2 or 3   
                _forceErrors,    // prms[2], 0 or 1
                (byte)0		// prms[3], 0 or 1  
            };

            _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.ComBit_Start, ref prms);
            // The embedded side writes its outcome into the last slot, and any non-zero value
            // reads as true.
            bool result = Convert.ToBoolean(prms[3]);

            if (result)
            {
                ReadComBit(executionTime, testComBitNr);
            }

            _iif.CheckOnMemoryAccess = storeOnPleWaitFlag;
            errors = _comBitErrors;
            return result;
        }

        private void ReadComBit(int executionTime, short testComBitNr)
        {
            Thread.Sleep(10);
            int storedTimeOut = _iif.MemoryAccessTimeOut;
            // Each wait is bounded by the run time minus the 10 ms already slept, so 1000 ms gives
            // 990 ms.
            _iif.MemoryAccessTimeOut = executionTime - 10;
            _comBitErrors = 0;

            if (testComBitNr != 2 && testComBitNr != 3)
            {
                throw new ArgumentException("Unknown ComBit number.");
            }
            DateTime startTime = DateTime.Now;
            while (DateTime.Now - startTime < TimeSpan.FromMilliseconds(executionTime - 10))
            {
                try
                {
                    // Bit 2 waits on MiscEvent and bit 3 waits on FinishEvent, and each event
                    // received counts as one error.
                    _iif.PlWaitForEvent(testComBitNr == 2 ? plEvents.MiscEvent : plEvents.FinishEvent, false);
                    _comBitErrors++;

                }
                catch (USBTimeoutException)
                {
                    // A timeout means that no further event arrived, so counting can stop before
                    // the window ends.
                    break;
                }
            }
            _iif.MemoryAccessTimeOut = storedTimeOut;
            Thread.Sleep(500);
        }
    }
}
