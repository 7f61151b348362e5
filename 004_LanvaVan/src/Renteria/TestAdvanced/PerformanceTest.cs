/*
 * Runs an embedded benchmark that returns ten timing figures from a single call. The ten-argument
 * DoTest sends the current values in slots 0 to 9 with a status in slot 10. It copies the returned
 * figures back only when the status is non-zero. The parameterless DoTest fills a TestResult
 * through that overload and turns a failure into an exception.
 */
using LanvaVan.Renteria.Apk;
using System;

namespace LanvaVan.Renteria.TestAdvanced
{
    /// <summary>
    /// 
    /// </summary>
    public class PerformanceTest : TestAdvBase
    {
        /// <summary>
        /// Result of the performancetest
        /// </summary>
        public struct TestResult
        {
            /// <summary>
            /// 
            /// </summary>
            public double callReturn;
            /// <summary>
            /// 
            /// </summary>
            public double forNext;
            /// <summary>
            /// 
            /// </summary>
            public double memory;
            /// <summary>
            /// 
            /// </summary>
            public double inportB;
            /// <summary>
            /// 
            /// </summary>
            public double inportW;
            /// <summary>
            /// 
            /// </summary>
            public double outportB;
            /// <summary>
            /// 
            /// </summary>
            public double outportW;
            /// <summary>
            /// 
            /// </summary>
            public double floats;
            /// <summary>
            /// 
            /// </summary>
            public double doubles;
            /// <summary>
            /// 
            /// </summary>
            public double nops;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="connection"></param>
        public PerformanceTest(RenteriaConnection connection)
            : base(connection) { }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="callReturn"></param>
        /// <param name="forNext"></param>
        /// <param name="memory"></param>
        /// <param name="inportB"></param>
        /// <param name="inportW"></param>
        /// <param name="outportB"></param>
        /// <param name="outportW"></param>
        /// <param name="floats"></param>
        /// <param name="doubles"></param>
        /// <param name="nops"></param>
        /// <returns></returns>
        public bool DoTest(ref double callReturn, ref double forNext, ref double memory, ref double inportB, ref double inportW, ref double outportB, ref double outportW, ref double floats, ref double doubles, ref double nops)
        {
            // Slots 0 to 9 follow the order of the parameters, and slot 10 carries the status
            // back.
            var prms = new object[11];
            prms[0] = callReturn;
            prms[1] = forNext;
            prms[2] = memory;
            prms[3] = inportB;
            prms[4] = inportW;
            prms[5] = outportB;
            prms[6] = outportW;
            prms[7] = floats;
            prms[8] = doubles;
            prms[9] = nops;
            // Read with Convert.ToBoolean after the call, so any non-zero value counts as success.
            prms[10] = 0;

            _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.Performence_DoTest, ref prms);               // do not change number, it corrsponds to the embedded test function
            bool success = System.Convert.ToBoolean(prms[10]);
            // On failure, every ref variable keeps the value the caller passed in.
            if (success)
            {
                callReturn = System.Convert.ToDouble(prms[0]);
                forNext = System.Convert.ToDouble(prms[1]);
                memory = System.Convert.ToDouble(prms[2]);
                inportB = System.Convert.ToDouble(prms[3]);
                inportW = System.Convert.ToDouble(prms[4]);
                outportB = System.Convert.ToDouble(prms[5]);
                outportW = System.Convert.ToDouble(prms[6]);
                floats = System.Convert.ToDouble(prms[7]);
                doubles = System.Convert.ToDouble(prms[8]);
                nops = System.Convert.ToDouble(prms[9]);
            }
            return success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public TestResult DoTest()
        {
            TestResult r = new TestResult();
            // The fields of the local struct are passed by ref, so the call fills r in place.
            if (!DoTest(ref r.callReturn, ref r.forNext, ref r.memory, ref r.inportB, ref r.inportW, ref r.outportB, ref r.outportW, ref r.floats, ref r.doubles, ref r.nops))
                throw new ApplicationException("PerformanceTest.DoTest()");

            // Reached only after success. A failure throws ApplicationException instead of
            // returning a partly filled result.
            return r;
        }
    }
}
