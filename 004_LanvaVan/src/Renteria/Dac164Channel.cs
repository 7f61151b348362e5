namespace LanvaVan.Renteria {
    /// <summary>
    /// Gives access to the DAC on the PGSTAT Hardware.
    /// </summary>
    public class Dac164Channel {
        /// <summary>
        /// A channel stores no value itself. Every read and write goes to the parent Dac164 with
        /// this channel number.
        /// </summary>
        readonly Dac164 _parent;

        internal Dac164Channel(Dac164 parent, int channelnr) {
            _parent = parent;
            ChannelNumber = channelnr;
        }

        /// <summary>
        /// Reading and writing a voltage that is sent to one of the hardware DAC channels. 
        /// Please use this property for writing and reading if possible.
        /// </summary>
        public double Voltage { 
            // Voltage and AsInt16 address the same channel output in different units.
            get { return _parent.GetVoltage(ChannelNumber); }
            set { _parent.WriteVoltage(ChannelNumber, value); }
        }

        /// <summary>
        /// Reading and writing a 16 bits integer for setting Voltage in a digital to analog converter(DAC) of the PGSTAT Hardware
        /// </summary>
        public short AsInt16 {
            get { return _parent.GetWord(ChannelNumber); }
            set { _parent.SetWord(ChannelNumber, value); }
        }

        /// <summary>
        /// Channel number for the dac.
        /// </summary>
        public int ChannelNumber { get; }

    }
}
