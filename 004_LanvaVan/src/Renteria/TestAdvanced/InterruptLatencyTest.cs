/*
 * Manages an embedded interrupt-latency test object that is identified by a handle. The
 * constructor creates the object and then initializes it; if either call throws, it releases this
 * instance and rethrows. StartAISR, GetData and StopAISR then run the test and fetch its results.
 * OnFinalRelease deletes the object while a handle is held. Every call puts a status byte in the
 * last slot of its parameter array, and the code reads a value of zero or less as failure.
 */
using LanvaVan.Renteria.Apk;
using System;

namespace LanvaVan.Renteria.TestAdvanced
{
    /// <summary>
    /// 
    /// </summary>
    public class InterruptLatencyTest : TestAdvBase
    {
        /// <summary>
        /// Zero until New succeeds. Delete and OnFinalRelease set it back to zero.
        /// </summary>
        int _handle = 0;
        /// <summary>
        /// 
        /// </summary>
        /// <param name="connection"></param>
        public InterruptLatencyTest(RenteriaConnection connection)
            : base(connection)
        {
            try
            {
                New();
                Initialize();
            }
            catch (Exception e)
            {
                Release();
                throw e;
            }
        }

        private bool New()
        {
            byte errors = (byte)0;

            var prms = new object[2];
            prms[0] = this._handle;
            prms[1] = errors;

            _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.IntLat_New, ref prms);
            // The handle is taken only when the status slot is positive. On failure, _handle stays
            // 0.
            if (System.Convert.ToInt32(prms[1]) <= 0)
            {
                return false;
            }
            this._handle = System.Convert.ToInt32(prms[0]);

            return true;
        }

        private bool Initialize()
        {
            byte errors = (byte)0;

            var prms = new object[2];
            prms[0] = this._handle;
            prms[1] = errors;

            _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.IntLat_Initialize, ref prms);
            if (System.Convert.ToInt32(prms[1]) <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="intvalTime"></param>
        /// <returns></returns>
        public bool StartAISR(int intvalTime)
        {
            byte errors = (byte)0;

            var prms = new object[3];
            prms[0] = this._handle;
            // intvalTime is passed to the embedded side unchanged, and no range check is done
            // here.
            prms[1] = intvalTime;
            prms[2] = errors;

            _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.IntLat_StartAISR, ref prms);
            if (System.Convert.ToInt32(prms[2]) <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="latencyTimes"></param>
        /// <param name="interrups"></param>
        /// <returns></returns>
        public bool GetData(ref byte[] latencyTimes, ref int interrups)
        {

            byte errors = (byte)0;
            var prms = new object[4];
            prms[0] = _handle;
            // The given array and count are sent as they are. Both are replaced by the returned
            // values only on success, so after a failure the caller keeps its own values.
            prms[1] = latencyTimes;
            prms[2] = interrups;
            prms[3] = errors;

            _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.IntLat_GetData, ref prms);
            if (System.Convert.ToInt32(prms[3]) <= 0)
            {
                return false;
            }
            latencyTimes = ((byte[])prms[1]);
            interrups = System.Convert.ToInt32(prms[2]);

            return true;

        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool StopAISR()
        {
            byte errors = (byte)0;

            var prms = new object[1];
            // Only the status slot is sent, and no handle is passed.
            prms[0] = errors;

            _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.IntLat_StopAISR, ref prms);
            if (System.Convert.ToInt32(prms[0]) <= 0)
            {
                return false;
            }

            return true;
        }

        private bool Delete()
        {
            byte errors = (byte)0;

            var prms = new object[2];
            prms[0] = _handle;
            prms[1] = errors;

            _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.IntLat_Delete, ref prms);
            // The handle is cleared no matter what status the call returned.
            _handle = 0;
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="disposing"></param>
        protected override void OnFinalRelease(bool disposing)
        {
            // Runs only on an explicit dispose that has not happened yet, and only when the handle
            // is positive. Any exception from Delete is swallowed, so the base release still runs.
            if (!m_Disposed && disposing && _handle > 0)
            {
                try
                {
                    Delete();
                }
                catch { }
                finally
                { _handle = 0; }
            }

            base.OnFinalRelease(disposing);
        }
    }
}
