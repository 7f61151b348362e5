using LanvaVan.Communication.External;
using LanvaVan.Utils.Datastore;
using Stubs;
using Xunit;

namespace Tests.External
{
    /// <summary>
    /// An RS-232 device as a procedure drives it: ExternalDeviceCommandInitialize opens the port
    /// named in the device's settings (a pseudo-terminal with the line stand-in on its other end),
    /// Send and Receive steps talk to it, Close closes it.
    /// </summary>
    [Collection(OemDeviceTests.Collection)]
    public class Rs232DeviceTests
    {

        [Fact]
        public void AnRs232DeviceIsInitialisedSentACommandAndItsReplyReceived()
        {
            using (var standIn = new LineDeviceStandIn())
            {
                var initialize = new ExternalDeviceCommandInitialize();
                initialize.CommandParameters13[ExternalDeviceCommandInitialize.ParameterNames.DeviceName].Value = "Meter";
                var settings = (SettingsTable)initialize.CommandParameters13[ExternalDeviceCommandInitialize.ParameterNames.Settings].Value;
                settings["PortName"] = standIn.PortPath;
                var source = Command<ExternalDeviceCommandSend>("Meter", "SOUR:VOLT {0}");
                source.CommandParameters13["{0}"].Value = 1.25;
                var measure = Command<ExternalDeviceCommandSend>("Meter", "MEAS:VOLT?");
                var reply = Command<ExternalDeviceCommandReceive>("Meter", "{0}");
                var close = new ExternalDeviceCommandClose();
                close.CommandParameters13[ExternalDeviceCommandClose.ParameterNames.DeviceName].Value = "Meter";

                OemDeviceTests.Run(initialize, source, measure, reply, close);

                Assert.Equal("1.25", reply.CommandParameters13["{0}"].ValueAsString);
                Assert.Null(ExternalDeviceRepository.Find("Meter"));
            }
        }

        internal static T Command<T>(string device, string command) where T : ExternalDeviceCommand, new()
        {
            var step = new T();
            step.CommandParameters13[ExternalDeviceCommand.ParameterNames.DeviceName].Value = device;
            step.CommandParameters13[ExternalDeviceCommand.ParameterNames.Command].Value = command;
            return step;
        }
    }
}
