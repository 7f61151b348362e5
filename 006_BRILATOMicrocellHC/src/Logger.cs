/*
 * Writes timestamped messages to the trace listeners only when their level passes the LogLevel
 * filter. LogLevel starts as Off, so nothing is written until a caller raises it.
 */
#define TRACE

using System;
using System.Diagnostics;

namespace BRILATO.MicrocellHC
{
    internal static class Logger
    {
        static Logger()
        {
            LogLevel = TraceLogLevel.Off;
        }

        internal static TraceLogLevel LogLevel { get; set; }

        public static void WriteLine(string message, TraceLogLevel level)
        {
            if (!LevelOK(level)) return;

            Trace.WriteLine($"[{DateTime.Now:yyyy-MM-dd HH-mm-ss.fff}] {message}");
        }

        private static bool LevelOK(TraceLogLevel level)
        {
            if (LogLevel == TraceLogLevel.Off) return false;
            // A message passes when its level compares at or below LogLevel, so a higher LogLevel
            // lets more messages through.
            return level <= LogLevel;
        }
    }
}
