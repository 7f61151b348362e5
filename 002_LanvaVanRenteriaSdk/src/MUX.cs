using System;
using System.Runtime.InteropServices;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Sdk
{
    /// <summary>
    /// Wraps the multiplexer. It exposes only the channel count, read from the instrument object on
    /// every access.
    /// </summary>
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
    }
}
