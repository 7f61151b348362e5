/*
 * Carries the affected device for the device manager's connect and disconnect events.
 */
using System;

namespace BRILATO
{
    public class BrilatoDeviceEventArgs : EventArgs
    {
        public BrilatoDevice Device { get; set; }
    }
}
