using System;
using System.Collections.Generic;

namespace LanvaVan.Renteria.Apk
{
    /// <summary>
    /// Orders connections by the serial number shown to the user; connections without an
    /// instrument id come first.
    /// </summary>
    public class RenteriaConnectionInfoComparer : IComparer<RenteriaConnectionInfo>
    {
        public int Compare(RenteriaConnectionInfo x, RenteriaConnectionInfo y)
        {
            string serialX = x == null || x.InstrumentId == null ? null : x.InstrumentId.SerialUsedInUI;
            string serialY = y == null || y.InstrumentId == null ? null : y.InstrumentId.SerialUsedInUI;
            return string.Compare(serialX, serialY, StringComparison.Ordinal);
        }
    }
}
