/*
 * Exposes a digital I/O module to COM by forwarding to the wrapped HDio handle. The P1 and P2
 * arrays come straight from the module's port groups. A caller stores one of those ports in
 * DioPort, and DioPortDirection and Value then read and write that selected port.
 */
using System.Runtime.InteropServices;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Sdk
{
    [ComDefaultInterface(typeof(IDIO))]
    [ClassInterface(ClassInterfaceType.None)]
    public class DIO : EcoObjectBase<HDio>, IDIO
    {
        public DIO(HDio hDIO_eco)
            : base(hDIO_eco)
        {
        }

        public DioPort[] DioPortsP1
        {
            get
            {
                return EcoObject.Dio.P1.DioPortArray;
            }
        }

        public DioPort[] DioPortsP2
        {
            get
            {
                return EcoObject.Dio.P2.DioPortArray;
            }
        }

        /// <summary>
        /// Null until DioPort is set. DioPortDirection and Value dereference it with no check, so
        /// using either one first throws NullReferenceException.
        /// </summary>
        private DioPort _dioPort;
        public DioPort DioPort
        {
            get
            {
                return _dioPort;
            }
            set
            {
                _dioPort = value;
            }
        }

        public DioPortDirection DioPortDirection
        {
            get
            {
                return _dioPort.PortDirection;
            }
            set
            {
                _dioPort.PortDirection = value;
            }
        }

        public byte Value
        {
            get
            {
                return _dioPort.Value;
            }
            set
            {
                _dioPort.Value = value;
            }
        }
    }
}
