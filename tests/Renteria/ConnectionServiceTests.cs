using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.RenteriaConnectionService;
using LanvaVan.Renteria.Sdk.MultiRenteria;
using Start;
using Xunit;

namespace Tests.Renteria
{
    /// <summary>
    /// The connection service: the firmware upload manager finds the instruments through
    /// WMI (stubs/System.Management), which lists the stand-in instruments of stubs/RenteriaStandIn.
    /// </summary>
    [Collection("Console")]
    public class ConnectionServiceTests
    {
        [Fact]
        public void TheManagerReportsTheStandInInstrumentsConnectedAndOneRemovedDisconnected()
        {
            Environment.SetEnvironmentVariable("RENTERIA_STANDIN", "2");
            var connected = new List<RenteriaConnectionInfo>();
            var disconnected = new List<RenteriaConnectionInfo>();
            var removed = new ManualResetEventSlim();
            using (var manager = new FirmwareUploadManager { AutomaticUpload = false })
            {
                manager.DeviceConnected += (s, e) => connected.Add(e.Value);
                manager.DeviceDisconnected += (s, e) => { disconnected.Add(e.Value); removed.Set(); };
                try
                {
                    // The connected list is checked right after Start with no wait, so both
                    // DeviceConnected events must have been raised by the time Start returns.
                    manager.Start();

                    Assert.Equal(new short[] { 0, 1 }, connected.Select(i => i.Address).OrderBy(a => a).ToArray());
                    Assert.All(connected, i => Assert.Equal(ProcessorType.USB_IF040, i.Processor));
                    // ConnectedDevices must hold the same instances, in the same order, as the
                    // events delivered.
                    Assert.Equal(connected, manager.ConnectedDevices);

                    // The manager has to notice the drop on its own, so the test waits on the
                    // event that DeviceDisconnected sets.
                    Environment.SetEnvironmentVariable("RENTERIA_STANDIN", "1"); // the second one unplugged
                    Assert.True(removed.Wait(15000));
                    // Exactly one disconnect, and it carries the same instance that was reported
                    // connected at address 1.
                    Assert.Equal(new[] { connected.Single(i => i.Address == 1) }, disconnected);
                    Assert.Equal(new[] { connected.Single(i => i.Address == 0) }, manager.ConnectedDevices);
                }
                finally
                {
                    // Stop runs even when an assertion fails.
                    manager.Stop();
                    Environment.SetEnvironmentVariable("RENTERIA_STANDIN", "1");
                }
            }
        }
    
        [Fact]
        public void TheFirmwareUploadSettingsKeepTheRequiredVersionThroughASaveAndLoad()
        {
            var settings = FirmwareUploadSettings.CreateFirmwareUploadSettings(true, "AST", new Version(1, 2, 3), true);
            // A fresh Guid name keeps the file from clashing with any existing file.
            string fileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                settings.Save(fileName);

                Assert.Equal(new Version(1, 2, 3), FirmwareUploadSettings.Load<FirmwareUploadSettings>(fileName).RequiredVersion);
            }
            finally
            {
                // The file is deleted even when the save or the load throws.
                System.IO.File.Delete(fileName);
            }
        }

        [Fact]
        public void TheMainWindowListsTheInstrumentsOfItsConnectionServiceAndConnectsTheOneChosen()
        {
            Environment.SetEnvironmentVariable("RENTERIA_STANDIN", "2");
            // The previous default instance is kept here and restored in the finally block.
            TheRenteria before = TheRenteria.DefaultInstance;
            TheRenteria.DefaultInstance = null; // as at a program start
            Program.SetUpEnvironment();
            try
            {
                using (var form = new MainForm())
                {
                    form.Show();
                    // These casts rely on the menu layout: the third top-level item, and the first
                    // entry of its drop-down.
                    var instrument = (ToolStripMenuItem)form.MainMenuStrip.Items[2];
                    var connect = (ToolStripMenuItem)instrument.DropDownItems[0];
                    instrument.ShowDropDown();
                    connect.ShowDropDown();

                    Assert.Equal(new[] { "AUT81000", "AUT81001" }, connect.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray());
                    connect.DropDownItems[1].PerformClick();
                    // Choosing the second entry connects that instrument and puts its serial
                    // number into the window title.
                    Assert.Equal("LanvaVan - AUT81001", form.Text);
                    form.Disconnect();
                }
            }
            finally
            {
                // The start's profiles and default instance are process wide: put back for the other tests.
                LanvaVan.Shared.Profiles.ProfileStack.Current.RemoveProfile(MainForm.HardwareProfile);
                LanvaVan.Shared.Profiles.ProfileStack.Current.RemoveProfile(LanvaVan.Shared.Profiles.Profile.Manual);
                TheRenteria.DefaultInstance = before;
                Environment.SetEnvironmentVariable("RENTERIA_STANDIN", "1");
            }
        }
    
        [Fact]
        public void TheSdksConnectToInstrumentsConnectsEveryStandInInstrument()
        {
            Environment.SetEnvironmentVariable("RENTERIA_STANDIN", "2");
            var serials = new[] { "AUT81000", "AUT81001" };
            // One connection record is built per serial number and passed in with "AST" and the
            // program's base directory.
            var instruments = MultiRenteria.ConnectToInstruments(serials.Select(s => new RenteriaConnectionData { SerialNr = s }), "AST", AppDomain.CurrentDomain.BaseDirectory);
            try
            {
                // The serial numbers are sorted before the comparison, so the test does not depend
                // on the order in which instruments are returned.
                Assert.Equal(serials, instruments.Select(i => i.GetSerialNumber()).OrderBy(s => s).ToArray());
                Assert.All(instruments, i => Assert.True(i.RenteriaConnection.IsConnected));
            }
            finally
            {
                // Every instrument is disconnected even when an assertion fails.
                instruments.ForEach(i => i.Disconnect());
                Environment.SetEnvironmentVariable("RENTERIA_STANDIN", "1");
            }
        }
    }
}
