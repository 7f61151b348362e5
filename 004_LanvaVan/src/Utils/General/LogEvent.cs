/*
 * Serializable log entry: a numeric time stamp plus a description.
 */
using System;

namespace LanvaVan.Utils.General
{
    [Serializable]
    public class LogEvent
    {
        public double TimeStamp { get; set; }
        public string Description { get; set; }
    }
}
