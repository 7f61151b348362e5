/*
 * Drives a wave-generation test on the embedded side: GenerateWave sends an interval time and a
 * duration to one of four generation routines, and FindFastestIntervaltime repeats that call while
 * an Optimizer steers the interval after each success or timer abort. WaveTest runs a separate
 * loop check and reports whether it succeeded. The static helpers resolve a connection by serial
 * number, configure a temporary instance, run it, and release it whether or not the run throws.
 */
using System;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria.TestAdvanced
{
    public class TestWave : TestAdvBase
    {
        public enum GenerationType { Interrupt , Task , Loop , Fast };


        public TestWave(RenteriaConnection connection)
            : base(connection)
        {
            Duration = 2;
            IntervalTime = 4000;
            GenerationPrinciple=GenerationType.Task;
        }

        public GenerationType GenerationPrinciple { get; set; }
        public int IntervalTime { get; set; }
        
        private int _duration;
        public int Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                // Values above 25 are clamped, so setting 40 stores 25; there is no lower bound.
                if (value>25)
                {
                    value = 25;
                }
                _duration = value;
            }
        }
        
        public int FindFastestIntervaltime(Action<int> callBack)
        {
            Optimizer opt = new Optimizer();
            opt.LastErrorValue = 5;
            // The loop runs while the Optimizer reports a new value; each pass turns the pass or
            // fail result of one generation run into the next interval, and the callback, if
            // given, sees every interval tried.
            while (opt.HasNewValue)
            {
                if (GenerateWaveCheck())
                {
                    IntervalTime =opt.NextValueOk(IntervalTime);
                }
                else
                {
                    IntervalTime=opt.NextValueNot(IntervalTime);
                }
                if (callBack!=null)
                {
                    callBack(IntervalTime);
                }
            }
            return IntervalTime;
        }

        private bool GenerateWaveCheck(int limit)
        {
            if (IntervalTime>limit)
            {
                return true;
            }
            return false;
        }

        private bool GenerateWaveCheck()
        {
            try
            {
                GenerateWave();
                return true;
            }
            catch (ApkException ex)
            {
                // A timer abort counts as a failed run; any other ApkException, or any other
                // exception type, propagates and ends the search.
                if (ex.EmbRetVal != EmbRetVal.E_ABORT_TIMER)
                {
                    throw;
                }
                return false;
            }
        }


        public void GenerateWave()
        {
            int id = 0;
            // The id picks the embedded routine: Interrupt 2, Task 3, Loop 4, Fast 6; an undefined
            // enum value leaves id at 0.
            switch (GenerationPrinciple)
            {
                case GenerationType.Interrupt:
                    id = 2;
                    break;
                case GenerationType.Task:
                    id = 3;
                    break;
                case GenerationType.Loop:
                    id = 4;
                    break;
                case GenerationType.Fast:
                    id = 6;
                    break;
            }
            // The longer timeout is pushed before the call and popped in finally, so the previous
            // timeout is restored even when the call throws.
            _fcl.PushFunctionTimeOut(25000);

            // Interval goes in the first half of the value and Duration in the second, e.g. 4000
            // and 2 with the constructor defaults.
            var value=new EmbValue(IntervalTime,Duration);
            try
            {
                GetValue(id, 0, value);
            }
            catch
            {
                throw;
            }
            finally
            {
                _fcl.PopFunctionTimeOut();
            }

        }

        public bool WaveTest(uint loopTime=11)
        {
            _fcl.PushFunctionTimeOut(5000);
            EmbRetVal retVal=EmbRetVal.S_OK;
            try
            {
                int id = 0;
                // A non-S_OK return without an exception also makes the method return false.
                retVal = SetValue(0, id, new EmbValue(loopTime));
            }
            catch (ApkException ex) 
            {
                // E_FAIL becomes a false result; other error codes are rethrown after the timeout
                // is popped.
                retVal = ex.EmbRetVal;
                if (ex.EmbRetVal != EmbRetVal.E_FAIL)
                {
                    throw;
                }
            }
            finally
            {
                _fcl.PopFunctionTimeOut();
            }
            return retVal == EmbRetVal.S_OK;
        }

        /// <summary>
        /// Generiert die DAC-Wave
        /// </summary>
        /// <param name="autolabSerialNr"></param>
        /// <param name="generationPrinciple"></param>
        /// <param name="duration_sec"></param>
        /// <param name="intervalTime_usec"></param>
        public static void GenerateWave(string autolabSerialNr, GenerationType generationPrinciple, int duration_sec, int intervalTime_usec)
        {
            TestWave t = new TestWave(FindConnection(autolabSerialNr));
            try
            {
                t.GenerationPrinciple = generationPrinciple;
                t.Duration = duration_sec;
                t.IntervalTime = intervalTime_usec;
                t.GenerateWave();
            }
            finally
            {
                // Release runs in finally so the temporary instance is freed even if configuration
                // or generation throws.
                t.Release();
            }
        }

        /// <summary>
        /// Ermittelt die während der Generierung schnellst mögliche und stabile Intervallzeit
        /// </summary>
        /// <param name="autolabSerialNr"></param>
        /// <param name="duration_sec"></param>
        /// <param name="startIntervalTime_usec"></param>
        /// <returns></returns>
        public static int FindFastestIntervaltime(string autolabSerialNr, int duration_sec, int startIntervalTime_usec)
        {
            TestWave t = new TestWave(FindConnection(autolabSerialNr));
            try
            {
                // The search always uses the Fast routine.
                t.GenerationPrinciple = GenerationType.Fast;
                t.IntervalTime = startIntervalTime_usec;
                t.Duration = duration_sec;
                return t.FindFastestIntervaltime(null);
            }
            finally
            {
                t.Release();
            }
        }

        private static RenteriaConnection FindConnection(string autolabSerialNr)
        {
            TheRenteria aut = TheRenteria.GetInstance(autolabSerialNr);
            if (aut == null)
            {
                aut = TheRenteria.DefaultInstance;
            }
            return aut.Connection;
        }
    }
}
