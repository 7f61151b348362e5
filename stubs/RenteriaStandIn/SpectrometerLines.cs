// Stand-in for the cable from the instrument's DIO48 connector P1 to the spectrometer's light
// source: port A's bit 1 drives its shutter (open while high), which the program's shutter control
// sets before a dark or reference spectrum. The port's state as the program writes it is put where
// the spectrometer's stand-in (stubs/AVS5216), in the same process, reads it: the application
// domain's data named DioP1PortALine.
using System;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        private const short DioGroup = 11, DioCreate = 18;
        // The value id of connector P1, port A, write (connector << 8 | port << 4 | function).
        private const int DioP1PortAWrite = (1 << 8) | (1 << 4) | 2;

        /// <summary>The name of the application domain's data the spectrometer's stand-in reads.</summary>
        public const string DioP1PortALine = "RenteriaStandIn.DioP1PortA";

        private bool SetDioLineValue(EmbeddedObject o, int index, byte[] value)
        {
            if (o.Group != DioGroup || o.CreateFunction != DioCreate || index != DioP1PortAWrite)
                return false;
            AppDomain.CurrentDomain.SetData(DioP1PortALine, value[0]);
            return true;
        }
    }
}
