/*
 * An exception type that carries a message and can wrap the exception that caused it.
 */
namespace BRILATO.MicrocellHC
{
    using System;

    public class MicrocellHCException : Exception
    {
        public MicrocellHCException(string message)
            : base(message) { }
        /// <summary>
        /// Keeps the cause in InnerException, so its own stack trace stays available.
        /// </summary>
        public MicrocellHCException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
