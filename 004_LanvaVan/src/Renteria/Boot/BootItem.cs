/*
 * Groups the boot settings for one connection: processor type, Windows type, USB driver, ISA I/O
 * mode and an optional base address. A new item starts as USB_IF030 with the ECOUSB driver and an
 * unknown Windows type. TraceShow writes every setting to the trace log, but only at debug level.
 */
using System;
using LanvaVan.Renteria;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using LanvaVan.Utils;

namespace LanvaVan.Renteria.Boot
{
    [Serializable]
    [ComVisible(false)]
    public class BootItem: ICloneable
    {
        public BootItem()
            :this(ProcessorType.USB_IF030)
        {

        }
        /// <summary>
        /// -1 marks "no explicit address". Assigning -1 through BaseAddres brings back the
        /// processor-based fallback.
        /// </summary>
        private Int16 _baseAddress = -1;

        public BootItem(ProcessorType processorType)
        {
            WindowsType = LanvaVan.Renteria.WindowsType.Unknown;
            ProcessorType = processorType;
            // No base address is set here: until one is, BaseAddres follows the processor type
            // (0x280 for ISA_IF020, 0 for every other type).
            Driver = UsbDriverType.ECOUSB;
        }

        internal  void TraceShow()
        {
            // Returns without logging unless the trace level is at least Debug.
            if (EcoTrace.TraceLevel < LogLevel.Debug)
            {
                return;
            }
            EcoTrace.TraceInfo("Processor\t: " + ProcessorType);
            EcoTrace.TraceInfo("Windows\t: " + WindowsType);
            EcoTrace.TraceInfo("BaseAddr.\t: " + BaseAddres);
            EcoTrace.TraceInfo("ByteIOMode\t: " + IOMode);
        }

        public ISAIOMode IOMode { get; set; }

        public Int16 BaseAddres 
        {
            get
            {
                // An explicit address wins over the processor type. For example, ISA_IF020 with
                // nothing set reads 0x280, but after setting 0x300 it reads 0x300.
                if (_baseAddress != -1)
                {
                    return _baseAddress;
                }
                if (ProcessorType == ProcessorType.ISA_IF020)
                {
                    return 0x280;
                }
                return 0x0;
            }
            set
            {
                _baseAddress = value;
            }
        }
        public ProcessorType ProcessorType { get; set; }
        public WindowsType WindowsType { get; set; }

        public UsbDriverType Driver { get; set; }

        #region ICloneable Members

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone also keeps the raw _baseAddress
        /// sentinel rather than the resolved address.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
    }
}
