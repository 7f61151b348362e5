using System;
using LanvaVan.Utils;

namespace LanvaVan.Renteria {
    /// <summary>
    /// HPropert for Scangen 250
    /// </summary>
    [Serializable]
    public class HScangen250Settings : HScangenSettings {
        // Scangen 250 specific properties
        /// <summary>
        /// Property Index for TerminationMode, which is Scan250 specific.
        /// </summary>
        protected const int terminationMode = indexOffsetDerivedClass + 0;
        /// <summary>
        /// Property Index for NrZeroCrossingsLoad, which is Scan250 specific.
        /// </summary>
        protected const int nrZeroCrossingsLoad = indexOffsetDerivedClass + 1;

        /// <summary>
        /// Constructor for default settings of Scangen250.
        /// </summary>
        public HScangen250Settings() {
            // Index 5 (scanRange) is shared with the base class; this overwrites the base default
            // with a 250 range.
            ScanRange250 = Scangen250.ScangenRange250.SR07_1MVps;

            // Appended after the seven base entries, so they land at indexOffsetDerivedClass + 0
            // and + 1, matching terminationMode and nrZeroCrossingsLoad; the order of these Adds
            // must not change.
            Add(new HPropertyElement(52, new EmbValue((ushort)1)));
            Add(new HPropertyElement(53, new EmbValue((ushort)0)));
        }

        /// <summary>
        /// Scangen250 specific.
        /// Scan rates are in Millivolts per second (mVps).
        /// </summary>
        public Scangen250.ScangenRange250 ScanRange250 {
            // The enum is stored as one byte widened to a 16-bit word; values above 255 do not
            // fit.
            get { return (Scangen250.ScangenRange250)((byte)((HPropertyElement)HostList[scanRange]).Value.wordVal); }
            set { ((HPropertyElement)HostList[scanRange]).Value = new EmbValue((ushort)(byte)value); }
        }

        /// <summary>
        /// Termination mode.
        /// </summary>
        public Scangen250.TerminationMode TerminationMode {
            get { return (Scangen250.TerminationMode)((byte)((HPropertyElement)HostList[terminationMode]).Value.wordVal); }
            set { ((HPropertyElement)HostList[terminationMode]).Value = new EmbValue((ushort)(byte)value); }
        }

        /// <summary>
        /// On termination the play or store mode is changed afte this numbers of
        /// zero crossings.
        /// </summary>
		public ushort NrZeroCrossingsLoad {
			// Stored as a raw 16-bit word, range 0 to 65535.
			get { return ((HPropertyElement)HostList[nrZeroCrossingsLoad]).Value.wordVal; }
			set { ((HPropertyElement)HostList[nrZeroCrossingsLoad]).Value = new EmbValue(value); }
		}
    }
}
