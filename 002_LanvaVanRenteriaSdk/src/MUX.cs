/*
 * Exposes a multiplexer module to COM. The channel count comes from the handle, and the active
 * channel is read and written through one GetSetValue looked up by name.
 */
using System;
using System.Runtime.InteropServices;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Sdk
{
    [ComDefaultInterface(typeof(IMUX))]
    [ClassInterface(ClassInterfaceType.None)]
    public class MUX : EcoObjectBase<HMux>, IMUX
    {
        public MUX(HMux hMUX_eco)
			: base(hMUX_eco)
        {
        }
		
        public Int32 MuxMaxChannel
        {
            get
            {
                return EcoObject.MaxNrOfChannels;
            }
        }

        private GetSetValue<int> _channel;
        /// <summary>
        /// Reads the channel last written; a write is sent to the instrument at once.
        /// </summary>
        public Int32 MuxChannel
        {
            get
            {
                return ChannelValue.ValueT;
            }
            set
            {
                ChannelValue.ValueT = value;
                ChannelValue.Execute();
            }
        }

        /// <summary>
        /// Looks the channel value up on first use and caches it in _channel, so every later read
        /// and write goes through the same object.
        /// </summary>
        private GetSetValue<int> ChannelValue
        {
            get
            {
                if (_channel == null)
                    _channel = EcoObject.GetGetSetValueDescriptor().GetSetValues()
                        .Find<int>(HMux.MuxGetSetValueDescriptor.ValueNames.Channel);
                return _channel;
            }
        }
    }
}
