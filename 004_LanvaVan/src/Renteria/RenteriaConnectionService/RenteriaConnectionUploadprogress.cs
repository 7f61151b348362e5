/*
 * Reports upload progress for one connection as a byte count and a percentage.
 */
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.RenteriaConnectionService
{
    public class RenteriaConnectionUploadProgress
    {
        /// <summary>
        /// Uses -1 for both figures when only the connection is known.
        /// </summary>
        public RenteriaConnectionUploadProgress(RenteriaConnectionInfo info) : this(info, -1, -1)
        {
        }

        public RenteriaConnectionUploadProgress(RenteriaConnectionInfo info, long bytes, long percentage)
        {
            ConnectionInfo = info;
            Bytes = bytes;
            Percentage = percentage;
        }

        public RenteriaConnectionInfo ConnectionInfo { get; private set; }

        public long Bytes { get; private set; }

        /// <summary>
        /// Stored as a long; no range check is applied, so callers decide what values mean.
        /// </summary>
        public long Percentage { get; private set; }
    }
}
