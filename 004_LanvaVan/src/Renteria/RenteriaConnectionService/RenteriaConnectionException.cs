/*
 * Carries a failure from a connection together with that connection's info, so a handler can tell
 * which connection failed.
 */
using System;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.RenteriaConnectionService
{
    [Serializable]
    public class RenteriaConnectionException : Exception
    {
        /// <summary>
        /// The cause goes into its own Exception property and is not passed to the base, so
        /// InnerException stays null and Message is the default text.
        /// </summary>
        public RenteriaConnectionException(RenteriaConnectionInfo info, Exception e)
        {
            ConnectionInfo = info;
            Exception = e;
        }

        public RenteriaConnectionInfo ConnectionInfo { get; private set; }

        public Exception Exception { get; private set; }
    }
}
