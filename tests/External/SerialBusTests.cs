using System;
using LanvaVan.Communication.External;
using Xunit;

namespace Tests.External
{
    /// <summary>
    /// The USB serial bus device as a procedure drives it, over the metr_770 stand-in, whose
    /// device is a loop-back: what is sent comes back.
    /// </summary>
    [Collection(OemDeviceTests.Collection)]
    public class SerialBusTests
    {
        [Fact]
        public void ACommandSentOverTheSerialBusIsReceivedBack()
        {
            Environment.SetEnvironmentVariable("METR770_DEVICES", "770");
            var initialize = new ExternalDeviceCommandInitialize();
            initialize.CommandParameters13[ExternalDeviceCommandInitialize.ParameterNames.DeviceName].Value = "Bus";
            initialize.CommandParameters13[ExternalDeviceCommandInitialize.ParameterNames.DeviceType].Value = ExternalDeviceRepository.DeviceType.VelvivelSerialBus;
            var send = Rs232DeviceTests.Command<ExternalDeviceCommandSend>("Bus", "RATE {0}");
            send.CommandParameters13["{0}"].Value = 12;
            // The echoed "RATE 12" is matched against the template "RATE {0}", so {0} gets "12".
            var receive = Rs232DeviceTests.Command<ExternalDeviceCommandReceive>("Bus", "RATE {0}");
            var close = new ExternalDeviceCommandClose();
            close.CommandParameters13[ExternalDeviceCommandClose.ParameterNames.DeviceName].Value = "Bus";

            OemDeviceTests.Run(initialize, send, receive, close);

            Assert.Equal("12", receive.CommandParameters13["{0}"].ValueAsString);
        }

        /// <summary>Nothing is plugged in at bus index 5, so neither a send nor a receive goes through.</summary>
        [Fact]
        public void ASendOrReceiveToABusIndexWithoutDeviceFailsTheStep()
        {
            Environment.SetEnvironmentVariable("METR770_DEVICES", "770");
            var initialize = new ExternalDeviceCommandInitialize();
            initialize.CommandParameters13[ExternalDeviceCommandInitialize.ParameterNames.DeviceName].Value = "Bus5";
            initialize.CommandParameters13[ExternalDeviceCommandInitialize.ParameterNames.DeviceType].Value = ExternalDeviceRepository.DeviceType.VelvivelSerialBus;
            // Settings["Device"] picks the bus index; 5 is an index with no device.
            initialize.Settings["Device"] = 5;
            OemDeviceTests.Run(initialize);
            try
            {
                // Each step gets its own procedure, so the receive is tried even after the send
                // fails; Run is not used, as it asserts no error.
                foreach (ExternalDeviceCommand step in new ExternalDeviceCommand[] {
                    Rs232DeviceTests.Command<ExternalDeviceCommandSend>("Bus5", "RATE 12"), Rs232DeviceTests.Command<ExternalDeviceCommandReceive>("Bus5", "RATE {0}") })
                {
                    var procedure = new LanvaVan.Utils.Sequencer.ExecCommandSequence("procedure");
                    procedure.Commands.Add(step);
                    Exception error = null;
                    procedure.ExceptionOccured += (s, e) => error = e.Exception;
                    procedure.Start();
                    Assert.NotNull(error);
                }
            }
            finally { ExternalDeviceRepository.RemoveDevice(ExternalDeviceRepository.Find("Bus5")); }
        }
    }
}
