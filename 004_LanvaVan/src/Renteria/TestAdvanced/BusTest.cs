/*
 * Wraps two embedded bus tests that share one calling pattern. Each packs a flag, the caller's
 * error buffer and a result byte into an argument array and calls its own function ID. It then
 * reads the result back from slot 2. The caller's error array is replaced with the returned buffer
 * only when the result is positive; otherwise the caller's reference is left unchanged.
 */
using System;

namespace LanvaVan.Renteria.TestAdvanced
{
    using LanvaVan.Renteria.Apk ;
    using LanvaVan.Renteria.RenteriaHardware;
    using LanvaVan.Utils;

    public class BusTest : TestAdvBase
    {
        public BusTest(RenteriaConnection connection)
            : base(connection)
        {
        }

        public bool BusTestOne(byte excludeReserved, ref byte[] errors)
        {
            byte Result = Convert.ToByte(0);
            object[] args = new Object[3];

            args[0] = excludeReserved;
            args[1] = errors;
            args[2] = Result;

            // The embedded call may replace array elements, which is why args[1] and args[2] are
            // read back afterwards instead of using the locals.
            _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.BusTest_One, ref args);

            if (Convert.ToInt32(args[2]) > 0)
            {
                errors = (byte[])args[1];
                return true;
            }
            else
                return false;
        }

        public bool BusTestTwo(byte excludeReserved, ref byte[] errors)
        {
            byte Result = Convert.ToByte(0);
            object[] args = new Object[3];

            args[0] = excludeReserved;
            args[1] = errors;
            args[2] = Result;

            _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.BusTest_Two, ref args);

            // As in BusTestOne, a result of zero or less leaves errors pointing at the array the
            // caller passed in.
            if (Convert.ToInt32(args[2]) > 0)
            {
                errors = (byte[])args[1];
                return true;
            }
            else
                return false;
        }
    }
}
