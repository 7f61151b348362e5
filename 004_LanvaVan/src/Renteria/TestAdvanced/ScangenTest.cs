/*
 * Reads advanced-test value index 0 for the given Scangen's handle and returns its integer part. A
 * null scangen throws a NullReferenceException when its Handle is read.
 */
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.TestAdvanced
{
    /// <summary>
    /// 
    /// </summary>
    public class ScangenTest : TestAdvBase
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="connection"></param>
        public ScangenTest(RenteriaConnection connection)
            : base(connection) { }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="scangen"></param>
        /// <returns></returns>
        public int MeasureDischargeTimer(Scangen scangen)
        {
            return GetValue(0, scangen.Handle).intVal;
        }
    }
}
