/*
 * Runs an embedded lock-out test. Start creates an embedded LockOut object, keeps its handle and
 * starts it with TimeToLock. GetStatus polls that object, and OnFinalRelease deletes it. Status
 * bytes in the last parameter slot are read with Convert.ToBoolean, so any non-zero value means
 * success.
 */
using LanvaVan.Renteria.Apk;
using System;

namespace LanvaVan.Renteria.TestAdvanced
{
    /// <summary>
    /// 
    /// </summary>
    public class LockOutTest : TestAdvBase
    {
        /// <summary>
        /// Zero means that no embedded object exists. Set by a successful create in Start.
        /// </summary>
        int _handle = 0;

        /// <summary>
        /// 
        /// </summary>
        public int TimeToLock { get; set; } = 5000;
        /// <summary>
        /// 
        /// </summary>
        public int TimeOut { get; set; } = 100;
        /// <summary>
        /// 
        /// </summary>
        /// <param name="connection"></param>
        public LockOutTest(RenteriaConnection connection)
            : base(connection) { }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="disposing"></param>
        protected override void OnFinalRelease(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    // Deletion is attempted only for a created object, and a delete that reports
                    // failure raises an ApkException.
                    if (_handle != 0)
                    {
                        var prms = new object[2];
                        prms[0] = _handle;
                        prms[1] = (byte)0;
                        _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.LockOut_Delete, ref prms);
                        if (!Convert.ToBoolean(prms[1]))
                        {
                            throw new ApkException("Error deleting LockOut object.");
                        }
                    }
                    _handle = 0;
                }
            }
            base.OnFinalRelease(disposing);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool Start()
        {
            bool success = true;
            try
            {
                var prms = new object[2];
                // Slot 0 carries back the new handle and slot 1 carries back the status.
                prms[0] = 0;
                prms[1] = (byte)0;
                _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.LockOut_New, ref prms);
                success = Convert.ToBoolean(prms[1]);
                // The start call is issued only after a successful create, so a failed create
                // returns false without starting anything.
                if (success)
                {
                    _handle = Convert.ToInt32(prms[0]);

                    prms = new object[3];
                    prms[0] = _handle;
                    prms[1] = this.TimeToLock;
                    prms[2] = (byte)0;
                    _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.LockOut_Start, ref prms);
                    success = Convert.ToBoolean(prms[2]);
                }
            }
            catch (ApkException e)
            {
                // An ApkException is rethrown only when TimeToLock is below TimeOut. With the
                // defaults of 5000 and 100 it is swallowed, and Start returns true.
                if (TimeToLock < TimeOut)
                {
                    throw new ApkException("Error starting LockOut test.", e);
                }
                success = true;
            }

            return success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int GetStatus()
        {
            int status = 0;
            // Without a handle, no call is made and the status stays 0.
            if (_handle != 0)
            {
                int intStatus = 0;
                try
                {
                    var prms = new object[3];
                    prms[0] = _handle;
                    prms[1] = intStatus;
                    prms[2] = (byte)0;

                    _fcl.CallEmbeddedFunctionNonLocked(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.LockOut_GetStatus, ref prms);
                    // The status value is copied only when the call reports success. Otherwise 0
                    // is returned.
                    if (Convert.ToBoolean(prms[2]))
                    {
                        status = Convert.ToInt32(prms[1]);
                    }
                }
                catch (USBTimeoutException)
                {
                    // A USB timeout is reported as status 2, which keeps it separate from the
                    // no-handle and failure result of 0.
                    status = 2;
                }
            }
            return status;
        }
    }
}
