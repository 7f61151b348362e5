// Stand-in for the IME663 drop electrode interface (group 25, create 20), which the embedded
// application drives through the DIO48 port it is given (its DIO handle, connector and port): it
// keeps its purge and stirrer switches and the time between drops as set, knocks the drops a new
// drop asks for (counted), is initialized with purge and stirrer off, and is released by reading
// its release value. The cell stays the dummy cell: a new drop changes nothing on a resistor.
// Beside it, the application's wait (group 2, handle 0), which the program sets after new drops:
// it keeps its milliseconds and microseconds as set (the model takes no time).
using System;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        private const short Ime663Group = 25, Ime663Create = 20;
        // IME663 values (IME663.ValueId; get 16, set 17, as the group's voltammetric pulses, see Pulse.cs).
        private const int ImeRelease = 1, ImePurge = 2, ImeStirrer = 3, ImeNewDrop = 5, ImeInitialize = 6;
        // Kept beside its values: the drops knocked.
        private const int ImeDrops = -1;

        private void AddIme663Functions()
        {
            AddCreate(Ime663Group, Ime663Create, 0);
            // The wait: values get 6/set 7.
            AddGetSet(2, 6, 7);
        }

        private static bool IsIme663(EmbeddedObject o)
        {
            return o.Group == Ime663Group && o.CreateFunction == Ime663Create;
        }

        private bool GetIme663Value(EmbeddedObject o, int index, ref byte[] value)
        {
            if (!IsIme663(o) || index != ImeRelease)
                return false;
            Release(o.Handle);
            value = new byte[8];
            return true;
        }

        private bool SetIme663Value(EmbeddedObject o, int index, byte[] value)
        {
            if (!IsIme663(o))
                return false;
            if (index == ImeInitialize)
            {
                o.Values[ImePurge] = new byte[8];
                o.Values[ImeStirrer] = new byte[8];
            }
            else if (index == ImeNewDrop)
            {
                o.Values[ImeDrops] = BitConverter.GetBytes(o.IntValue(ImeDrops) + Math.Max(0, BitConverter.ToInt32(value, 0)));
            }
            return true;
        }
    }
}
