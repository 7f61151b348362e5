/*
 * Wraps one embedded ADC750 function that starts a timed measurement. The constructor picks a
 * per-processor correction in microseconds (or other firmware units), which TimedMeasurement
 * subtracts before forwarding the handle, time and a sync byte through the function call layer.
 * The firmware writes its result back into the third argument slot.
 */
using System;

namespace LanvaVan.Renteria.TestAdvanced
{
    using LanvaVan.Renteria.Apk;
    using LanvaVan.Utils;

    public class Adc750r5Test : TestAdvBase
    {
        private readonly int _overheadCorrection;

        public Adc750r5Test(RenteriaConnection connection, ProcessorType processorType)
            : base(connection)
        {
            // Only IF030 gets a nonzero correction. Other processor types listed here get 0, and
            // unlisted types make construction fail.
            switch (processorType)
            {
            case ProcessorType.USB_IF030:
                _overheadCorrection = 10;
                break;
            case ProcessorType.USB_IF040:
                _overheadCorrection = 0;
                break;
            case ProcessorType.USB_IF050:
                _overheadCorrection = 0;
                break;
            case ProcessorType.USB_IF041:
                _overheadCorrection = 0;
                break;
            default:
                throw new NotSupportedException("This function is only supported for the IF030.\n\nThe overhead time correction for the IF020 has yet to be determined!");
            }
        }

        public bool TimedMeasurement(int AdcHandle, int MeasTime)
        {
            byte SyncStart = Convert.ToByte(0);
            object[] args = new Object[3];

            // For example, a requested 100 on an IF030 is sent as 90.
            MeasTime -= _overheadCorrection;

            args[0] = AdcHandle;
            args[1] = MeasTime;
            args[2] = SyncStart;

            _fcl.CallEmbeddedFunction(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.Adc750r5_TimedMeas, ref args);

            // args is passed by ref, so slot 2 holds the value written back by the embedded call
            // rather than the initial sync byte; any positive value means success.
            return Convert.ToInt32(args[2]) > 0 ? true : false;
        }
    }
}
