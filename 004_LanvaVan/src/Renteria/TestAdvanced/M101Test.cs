/*
 * Runs two embedded M101 checks, a bus test and a sync-bit test. Each check returns the pass flag
 * that the embedded side leaves in its last parameter slot.
 */
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.TestAdvanced
{
    /// <summary>
    /// 
    /// </summary>
    public class M101Test : TestAdvBase
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="connection"></param>
        public M101Test(RenteriaConnection connection)
            : base(connection) { }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="addresses"></param>
        /// <returns></returns>
        public bool BusTest(ref byte[] addresses)
        {
            var prms = new object[2];
            prms[0] = addresses;
            prms[1] = false;
            _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.M101_BusTest, ref prms);
            // The caller's array is replaced by whatever the call leaves in slot 0, whether or not
            // the test passed.
            addresses = (byte[])prms[0];
            // This is a direct cast, so the call must leave a bool in this slot or an
            // InvalidCastException follows.
            return (bool)prms[1];
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool SyncbitTest()
        {
            var prms = new object[1];
            prms[0] = false;
            _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.M101_SyncbitTest, ref prms);

            return (bool)prms[0];
        }
    }
}
