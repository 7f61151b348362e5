using System;
using System.Drawing.Design;
using LanvaVan.Utils;

namespace LanvaVan.Renteria {
    /// <summary>
    /// HPropert for Scangen
    /// </summary>
    [Serializable]
    public class HScangenSettings : HPropertyBag {
        // Scangen specific
        /// <summary>
        /// HPropert Index for UpperVertex.
        /// </summary>
        private const int upperVertex = 0;
        /// <summary>
        /// HPropert Index for LowerVertex.
        /// </summary>
        private const int lowerVertex = 1;
        /// <summary>
        /// HPropert Index for initialDirection1.
        /// </summary>
        private const int initialDirection = 2;
        /// <summary>
        /// HPropert Index for SlopeUp.
        /// </summary>
        private const int slopeUp = 3;
        /// <summary>
        /// HPropert Index for SlopeDown.
        /// </summary>
        private const int slopeDown = 4;
        /// <summary>
        /// HPropert Index for ScanRange.
        /// </summary>
        protected const int scanRange = 5;
        /// <summary>
        /// HPropert Index for NrVerticesLoad.
        /// </summary>
        private const int nrVerticesLoad = 6;

        // Base index offset of derived class like Scangen250 
        /// <summary>
        /// Defines the offset for derived imlementation.
        /// </summary>
        protected const int indexOffsetDerivedClass = 7;

        /// <summary>
        /// Constructor for default Scangen settings.
        /// </summary>
        public HScangenSettings() {
            // Calls Add();
            Add(new HPropertyElement(2, new EmbValue(ScangenSettingsConv.CalcLimitFromVoltage(1.0))));
            // Add order fixes each element's position in HostList: upperVertex 0, lowerVertex 1,
            // initialDirection 2, slopeUp 3, slopeDown 4, scanRange 5, nrVerticesLoad 6.
            // Reordering breaks every property here and in derived settings.
            Add(new HPropertyElement(3, new EmbValue(ScangenSettingsConv.CalcLimitFromVoltage(-1.0))));
            Add(new HPropertyElement(19, new EmbValue(true)));
            Add(new HPropertyElement(4, new EmbValue((ushort)16384)));
            Add(new HPropertyElement(5, new EmbValue((ushort)16384)));
            // scanRange (position 5), stored as a word and read back through a byte cast.
            Add(new HPropertyElement(12, new EmbValue((ushort)5)));
            // nrVerticesLoad defaults to 0; Start rewrites the device value before its readiness
            // check.
            Add(new HPropertyElement(15, new EmbValue((ushort)0)));
        }

        /// <summary>
        /// Upper vertex value.
        /// </summary>
        public ushort UpperLimit {
            get { return ((HPropertyElement)HostList[upperVertex]).Value.wordVal; }
            set { ((HPropertyElement)HostList[upperVertex]).Value = new EmbValue(value); }
        }

        /// <summary>
        /// Lower vertex value.
        /// </summary>
        public ushort LowerLimit {
            get { return ((HPropertyElement)HostList[lowerVertex]).Value.wordVal; }
            set { ((HPropertyElement)HostList[lowerVertex]).Value = new EmbValue(value); }
        }

        /// <summary>
        /// InitialDirection1.
        /// </summary>
        public bool InitialDirection { // InitialDirection
            get { return ((HPropertyElement)HostList[initialDirection]).Value.BooleanValue; }
            set { ((HPropertyElement)HostList[initialDirection]).Value = new EmbValue(value); }
        }

        /// <summary>
        /// Upper slope.
        /// </summary>
        public ushort SlopeUp {
            get { return ((HPropertyElement)HostList[slopeUp]).Value.wordVal; }
            set { ((HPropertyElement)HostList[slopeUp]).Value = new EmbValue(value); }
        }

        /// <summary>
        /// Lower slope.
        /// </summary>
        public ushort SlopeDown {
            get { return ((HPropertyElement)HostList[slopeDown]).Value.wordVal; }
            set { ((HPropertyElement)HostList[slopeDown]).Value = new EmbValue(value); }
        }

        /// <summary>
        /// Scan rate.
        /// </summary>
        public Scangen.ScangenRange ScanRange {
            // Truncated to a byte on write, so enum values above 255 would wrap.
            get { return (Scangen.ScangenRange)((byte)((HPropertyElement)HostList[scanRange]).Value.wordVal); }
            set { ((HPropertyElement)HostList[scanRange]).Value = new EmbValue((ushort)(byte)value); }
        }

        /// <summary>
        /// Number of scan vertices (number of cycles = this value / 4)
        /// </summary>
        public ushort NrVerticesLoad { // NrVerticesLoad
            // Cycles equal this value / 4, e.g. 8 vertices give 2 cycles.
            get { return ((HPropertyElement)HostList[nrVerticesLoad]).Value.wordVal; }
            set { ((HPropertyElement)HostList[nrVerticesLoad]).Value = new EmbValue(value); }
        }
    }
}
