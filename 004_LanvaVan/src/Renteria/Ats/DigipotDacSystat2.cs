/*
 * Writes gain or offset settings to one channel of a digital potentiometer through an IRWAts
 * handle that is reference-counted with AddRef and Release. The constructors store the handle,
 * channel and register; if the selection data is not null, they replace the handle with one
 * created from it. Each assignment to Value packs register, channel and value into one word and
 * sends it as serial bits at once. Dispose drops the held handle reference.
 */
using System;

namespace LanvaVan.Renteria.Ats
{
    public class DigipotDacSystat2 : IDisposable
    {
        #region Constants
        public const byte GainRegister = 0x04;
        public const byte OffsetRegister = 0x05;
        #endregion // Constants

        #region Member Variables
        private bool _disposed = false;

        private AtsSelectionData _atsSelectionData;
        private IRWAts _ats;
        private byte _register;
        private int _channel;
        private byte _value;
        #endregion //Member Variables

        #region Constructor/Destructor
        public DigipotDacSystat2(IRWAts ats, AtsSelectionData atsSelectionData, int channel, byte register)
        {
            // If atsSelectionData is not null, its setter on the next line releases this handle
            // and replaces it, so the ats argument is kept only when the selection data is null.
            this.Ats = ats;
            this.AtsSelectionData = atsSelectionData;
            this.Channel = channel;
            this.Register = register;
        }

        /// <summary>
        /// Chaining runs first, so the handle, Channel and Register are set before the Value setter
        /// writes to the device.
        /// </summary>
        public DigipotDacSystat2(IRWAts ats, AtsSelectionData atsSelectionData, int channel, byte register, byte value)
            : this(ats, atsSelectionData, channel, register)
        {
            this.Value = value;
        }
        #endregion

        #region IDisposable Members
        ~DigipotDacSystat2()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Assigning null through the Ats setter releases the one reference this object
                    // holds.
                    this.Ats = null;
                }
            }

            _disposed = true;
        }
        #endregion

        #region Private Methods

        private void WriteSerialData(int value)
        {
            // Sends the packed word over the serial interface with 0 and 24 as the other
            // arguments; PackData keeps the word within 24 bits when register is below 0x20.
            this.Ats.WriteSerialBits1(value, 0, 24);
        }

        /// <summary>
        /// Example: register 0x04, channel 1, value 0x20 gives 0x200000 + 0x10000 + 0x20 =
        /// 0x210020. Channel values 0 to 7 fit bits 16 to 18; larger values add into the register
        /// bits.
        /// </summary>
        internal static int PackData(byte register, byte channel, byte value)
        {
            //Sequencing for two poti
            //WORD is defined as follows:
            //DigiPoti1
            //	first data byte: XXXAAAAA (AAAAA=address)
            //	second data byte: XXXXDDDD (DDDD= value)
            //DigiPoti2
            //	first data byte: XXXBAAAA (AAA=address)  
            //	second data byte: XXXXDDDD (DDDD= value)
            int dataWord = (register << 19) + (channel << 16) + value;
            return dataWord;
        }
        #endregion

        #region Properties
        public AtsSelectionData AtsSelectionData
        {
            get 
            { 
                return _atsSelectionData; 
            }
            private set 
            {
                _atsSelectionData = value;
                if (value != null)
                {
                    // Releases the old handle first; CreateAts returns a handle that the Ats
                    // setter AddRefs, and the local reference is then released, so this object
                    // ends up holding exactly one reference.
                    this.Ats = null;
                    IRWAts ats = value.CreateAts();
                    this.Ats = ats;
                    ats.Release();
                }
            }
        }

        public IRWAts Ats
        {
            get 
            { 
                return _ats; 
            }
            private set 
            {
                // Release comes before AddRef, so assigning the same handle again keeps one
                // reference, and assigning null only releases.
                if (_ats != null)
                    _ats.Release();
                _ats = value; 
                if (_ats != null)
                    _ats.AddRef();
            }
        }

        public byte Register
        {
            get { return _register; }
            private set { _register = value; }
        }

        public int Channel
        {
            get { return _channel; }
            private set { _channel = value; }
        }

        public byte Value
        {
            get { return _value; }
            set 
            { 
                // Each assignment writes to the device, even when the value has not changed.
                _value = value;
                WriteSerialData(PackData(Register, (byte)Channel, value));
            }
        }
        #endregion //Properties
    }   // DigipotDacSystat2
}
