/*
 * Declares a GPIB class with only an empty constructor and no state or behavior.
 */
using System.Windows.Interop;
using System.Windows.Threading;
using System.IO.Ports;

namespace LanvaVan.Communication.Serial
{
    public class GPIB
    {
        public GPIB ()
        {
        }
    }
}
