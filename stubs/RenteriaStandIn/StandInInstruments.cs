// Stand-in for the instruments attached over USB: the environment variable RENTERIA_STANDIN asks
// for them ("1" or a count of instruments; unset, empty or 0: none, as on a machine with nothing
// attached). Each instrument keeps its state for the life of the process, as a powered device
// does between connections.
using System;
using System.Collections.Generic;

namespace RenteriaStandIn
{
    /// <summary>The instruments the setting RENTERIA_STANDIN asks for.</summary>
    public static class StandInInstruments
    {
        public const string Setting = "RENTERIA_STANDIN";

        /// <summary>Device interface class the instrument's USB interface registers under.</summary>
        public static readonly Guid DeviceGuid = new Guid("6E8D4B5A-2F1C-4C37-9A7E-0B5D3C21F48E");

        /// <summary>USB product id of an interface whose firmware runs.</summary>
        public const int Pid = 0x0040;

        private static readonly List<UsbInterface> _instruments = new List<UsbInterface>();

        /// <summary>Number of instruments asked for by the setting.</summary>
        public static int Count
        {
            get
            {
                int count;
                string setting = Environment.GetEnvironmentVariable(Setting);
                if (string.IsNullOrEmpty(setting) || !int.TryParse(setting, out count) || count < 0)
                    return 0;
                return count;
            }
        }

        /// <summary>The instrument at a position among the attached ones (serial 1000 + position).</summary>
        public static UsbInterface Get(int index)
        {
            lock (_instruments)
            {
                if (index < 0 || index >= Count)
                    throw new System.IO.IOException("No stand-in instrument at position " + index + ".");
                while (_instruments.Count <= index)
                    _instruments.Add(new UsbInterface(new EmbeddedApplication(1000 + _instruments.Count)));
                return _instruments[index];
            }
        }
    }
}
