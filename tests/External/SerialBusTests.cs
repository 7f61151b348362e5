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
            var receive = Rs232DeviceTests.Command<ExternalDeviceCommandReceive>("Bus", "RATE {0}");
            var close = new ExternalDeviceCommandClose();
            close.CommandParameters13[ExternalDeviceCommandClose.ParameterNames.DeviceName].Value = "Bus";

            OemDeviceTests.Run(initialize, send, receive, close);

            Assert.Equal("12", receive.CommandParameters13["{0}"].ValueAsString);
        }
    }
}
