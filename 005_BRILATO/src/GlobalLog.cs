/*
 * Writes timestamped log lines to Trace output and, when enabled, appends them to a file, with
 * both switches read from BRILATOGlobalSettings on each call.
 */
using BRILATO.MicrocellHC;
using System;
using System.Diagnostics;
using System.IO;

namespace BRILATO
{
    internal static class GlobalLog
    {
        static GlobalLog()
        {
            // Runs once, before the first log call, and turns Microcell tracing off until
            // FindDevices sets it from the settings.
            MicrocellHCController.SetTraceOutputLevel(TraceLogLevel.Off);
        }

        public static void Write(string hint, Exception ex)
        {
            // The exception text includes its type, message and stack trace; a null exception
            // leaves only "hint: ".
            Write(string.Format("{0}: {1}", hint, ex));
        }

        public static void Write(Exception ex)
        {
            if (ex != null)
            {
                Write(ex.ToString());
            }
        }

        public static void Write(string message)
        {
            // Null or empty messages are dropped before any output.
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            var line = FormatLine(message);

            if(BRILATOGlobalSettings.EnableTraceLogging)
            {
                Trace.WriteLine(line);
            }

            if (BRILATOGlobalSettings.EnableFileLogging && !string.IsNullOrEmpty(BRILATOGlobalSettings.LogfilePath))
            {
                try
                {
                    // Each line is opened, appended and closed separately; any I/O error is
                    // swallowed so logging never throws to the caller.
                    File.AppendAllText(BRILATOGlobalSettings.LogfilePath, line + Environment.NewLine);
                }
                catch (Exception)
                {
                    //NOP
                }
            }
        }

        private static string FormatLine(string message)
        {
            // Example output: "[2024-01-05 14:03:07.250] BRILATO > Device search was started."
            // using local time.
            return string.Format("[{0:yyyy-MM-dd HH:mm:ss.fff}] BRILATO > {1}", DateTime.Now, message);
        }
    }
}
