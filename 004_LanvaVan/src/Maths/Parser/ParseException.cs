/*
 * Exception for parse errors, with an optional message and inner exception, and marked
 * Serializable.
 */
using System;
using System.Security.Permissions;

namespace LanvaVan.Maths.Parser
{
    [Serializable]
    public class ParseException : Exception
    {
        public ParseException()
        {
        }

        public ParseException(string message)
            : base(message) {}

        public ParseException(string message, Exception innerException)
            : base(message, innerException) {}
    }
}
