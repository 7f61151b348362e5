using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Communication.External;
using Stubs;
using Tests.Commands;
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
                var initialize = Catalogue.Create<ExternalDeviceCommandInitialize>("ExternalDeviceCommandInitialize");
                initialize.CommandParameters13[ExternalDeviceCommandInitialize.ParameterNames.DeviceName].Value = "Meter";
                // The port typed into the Settings row's editor, as the editor's cell opens it.
                var settings = initialize.CommandParameters13[ExternalDeviceCommandInitialize.ParameterNames.Settings];
                var editor = (UITypeEditor)TypeDescriptor.GetProperties(initialize)[settings.Name].GetEditor(typeof(UITypeEditor));
                settings.Value = editor.EditValue(null, new Tests.Shared.ProcedureEditorTests.EditorDialog(dialog =>
                {
                    var boxes = dialog.Controls.OfType<SettingsControlBase>().Single().Controls[0].Controls.OfType<TextBox>();
                    boxes.Single(b => (b.Tag as Label)?.Text == "PortName").Text = standIn.PortPath;
                }), settings.Value);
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
