using System.Collections.Generic;
using System.Diagnostics;

namespace LanvaVan.Utils
{
    /// <summary>
    /// Writes error, warning, info and verbose messages to the trace listeners. A message is a
    /// composite format string; arguments the format does not use (callers often pass the
    /// method name last) are ignored.
    /// </summary>
    public static class EcoTrace
    {
        private static readonly List<int> _indentHandles = new List<int>();

        static EcoTrace()
        {
            TraceLevel = LogLevel.Warning;
        }

        /// <summary>
        /// Gets or sets the highest level that is written.
        /// </summary>
        public static LogLevel TraceLevel { get; set; }

        public static void TraceError(string format, params object[] args)
        {
            Write(LogLevel.Error, "Error", format, args);
        }

        public static void TraceWarning(string format, params object[] args)
        {
            Write(LogLevel.Warning, "Warning", format, args);
        }

        public static void TraceInfo(string format, params object[] args)
        {
            Write(LogLevel.Info, "Info", format, args);
        }

        public static void TraceVerbose(string format, params object[] args)
        {
            Write(LogLevel.Debug, "Verbose", format, args);
        }

        /// <summary>
        /// Gives the indentation for the trace lines of one handle: each handle seen gets its own
        /// depth, so lines of different handles stand apart.
        /// </summary>
        /// <param name="handle">The handle the lines belong to.</param>
        /// <param name="add">Whether an unknown handle gets a new depth (otherwise it gets none).</param>
        public static string GetIndent(int handle, bool add)
        {
            lock (_indentHandles)
            {
                int index = _indentHandles.IndexOf(handle);
                if (index < 0 && add)
                {
                    _indentHandles.Add(handle);
                    index = _indentHandles.Count - 1;
                }
                return new string('\t', index < 0 ? 0 : index);
            }
        }

        private static void Write(LogLevel level, string category, string format, object[] args)
        {
            if (level > TraceLevel || format == null)
            {
                return;
            }
            string message = format;
            if (args != null && args.Length > 0)
            {
                try
                {
                    message = string.Format(format, args);
                }
                catch (System.FormatException)
                {
                    message = format;
                }
            }
            Trace.WriteLine(message, category);
        }
    }
}
