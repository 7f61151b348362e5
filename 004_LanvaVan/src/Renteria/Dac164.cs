/*
 * Wraps an embedded DAC object, driven through FunctionCallLayer calls that pass arguments and
 * receive results in an object array. The constructor creates the embedded object to get a handle,
 * initializes it and builds numbered channel objects. Word reads and writes go through a get/set
 * interface that is queried from that handle on first use. Voltages are converted to and from
 * 16-bit words with Dac164Convert. Release deletes the embedded object and releases the get/set
 * interface.
 */
using System;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
    public class Dac164 : EmbObjectBase
    {
        private Dac164Channel[] _channels;
        private Dac164GetSetValue _dac164GetSetValue;

        /// <summary>
        /// Defaults to four channels.
        /// </summary>
        public Dac164(FunctionCallLayer fcl)
            : this(4, fcl)
        { }

        public Dac164(int numberOfChannels, FunctionCallLayer fcl) : base(fcl)
        {
            // New must run first because it sets _handle, which Initialize and the channels rely
            // on.
            New();
            Initialize();
            CreateChannels(numberOfChannels);
        }

        private void New()
        {
            // Slot 0 receives the new handle and slot 1 the status code.
            object[] objArr = { 0, 0 };
            _fcl.CallEmbeddedFunction(FGH.Dac164.GroupId, FGH.Dac164.FunctionId.New, ref objArr);
            EmbRetVal returnValue = (EmbRetVal)Convert.ToInt32(objArr[1]);
            if (returnValue != EmbRetVal.S_OK)
                throw ApkException.CreateException("Error creating embedded Dac164 object.", returnValue);
            _handle = Convert.ToInt32(objArr[0]);
        }

        private bool Initialize()
        {
            object[] objArr = { _handle, (byte)0 };
            _fcl.CallEmbeddedFunction(FGH.Dac164.GroupId, FGH.Dac164.FunctionId.Initialize, ref objArr);
            // The constructor ignores this result.
            return Convert.ToBoolean(objArr[1]);
        }

        private void CreateChannels(int numberOfChannels)
        {
            _channels = new Dac164Channel[numberOfChannels];
            for (var i = 0; i < numberOfChannels; i++)
                _channels[i] = new Dac164Channel(this, i + 1);
        }

        protected override void ReleaseEmbeddedObjects()
        {
            if (_handle != 0)
            {
                object[] objArr = { _handle, (byte)0 };
                _fcl.CallEmbeddedFunction(FGH.Dac164.GroupId, FGH.Dac164.FunctionId.Delete, ref objArr);
                // The handle is cleared only if the delete reports success; otherwise it stays
                // nonzero.
                if (Convert.ToBoolean(objArr[1])) _handle = 0;
            }
        }

        protected override void OnFinalRelease(bool disposing)
        {
            if (!m_Disposed)
                if (disposing)
                {
                    // Going through the setter releases the existing interface before null is
                    // stored.
                    Dac164GetSetValue = null;
                }
            base.OnFinalRelease(disposing);
        }

        public Dac164Channel[] DacChannels
        {
            get { return _channels; }
        }

        public Dac164GetSetValue Dac164GetSetValue
        {
            get
            {
                // The first access makes an embedded call to query the interface and may throw
                // ApkException.
                if (_dac164GetSetValue == null)
                {
                    _dac164GetSetValue = CreateDac164GetSetValue();
                }
                return _dac164GetSetValue;
            }
            private set
            {
                if (_dac164GetSetValue != null)
                {
                    _dac164GetSetValue.Release();
                }
                _dac164GetSetValue = value;
            }
        }

        /// <summary>
        /// Returns the requested voltage, not a value read back, so rounding in the word conversion
        /// is not reflected.
        /// </summary>
        public double WriteVoltage(int channel, double voltage)
        {
            SetWord(channel, CalcWordFromVoltage(voltage));
            return voltage;
        }

        public double GetVoltage(int channel)
        {
            return CalcVoltageFromWord(GetWord(channel));
        }

        public void SetWord(int channel, Int16 word)
        {
            Dac164GetSetValue.WriteWord(channel, word);
        }

        public Int16 GetWord(int channel)
        {
            return Dac164GetSetValue.GetWord(channel);
        }

        /// <summary>
        /// One-based: 0, or a number above the channel count, throws IndexOutOfRangeException.
        /// </summary>
        public Dac164Channel Channel(int channelNr)
        {
            return _channels[channelNr - 1];
        }

        public virtual Int16 CalcWordFromVoltage(double voltage)
        {
            // Throws OverflowException if the setpoint falls outside the Int16 range.
            return Convert.ToInt16(Dac164Convert.RealToSetpointValue(voltage));
        }

        public virtual double CalcVoltageFromWord(Int16 word)
        {
            return Dac164Convert.SetpointToRealValue(Convert.ToInt32(word));
        }

        private Dac164GetSetValue CreateDac164GetSetValue()
        {
            int hDac164 = Handle;
            int hDac164GetSetValue = 0;
            EmbRetVal retVal = EmbRetVal.E_DEFAULT_INIT;
            // Slot 1 receives the interface handle and slot 2 the status code.
            object[] aoParams = { hDac164, hDac164GetSetValue, (int)retVal };
            _fcl.CallEmbeddedFunction(FGH.Dac164.GroupId, FGH.Dac164.FunctionId.QueryInterfaceGetSetValue, ref aoParams);
            int i4Ret = Convert.ToInt32(aoParams[2]);
            retVal = (EmbRetVal)i4Ret;
            if (i4Ret != (int)EmbRetVal.S_OK)
            {
                throw ApkException.CreateException("QueryInterfaceGetSetValue", retVal);
            }
            hDac164GetSetValue = Convert.ToInt32(aoParams[1]);
            // A success status with a zero handle is also rejected.
            if (hDac164GetSetValue == 0)
            {
                throw new ApkException("QueryInterfaceGetSetValue returned null");
            }
            return new Dac164GetSetValue(hDac164GetSetValue, _fcl);
        }
    }
}
