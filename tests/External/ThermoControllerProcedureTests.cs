using System.Threading.Tasks;
using BRILATO;
using LanvaVan.Shared.Commands;
using Tests.Brilato;
using Tests.Commands;
using Xunit;

namespace Tests.External
{
    /// <summary>
    /// The thermo controller's procedure commands run by the sequencer, on the controller stand-in
    /// that tests/Brilato sets up on a pseudo-terminal.
    /// </summary>
    [Collection(BrilatoThermoControllerTests.Collection)]
    public class ThermoControllerProcedureTests
    {
        [Fact]
        public async Task AProcedureSetsTheTemperatureAndThenReadsIt()
        {
            using (var rig = new BrilatoThermoControllerTests.ControllerOnSerialPort(1, 10))
            {
                await BrilatoDeviceManager.Instance.Refresh();
                // The steps as the editor's Commands tree makes them.
                var set = Catalogue.Create<BrilatoSetTemperatureCommand>("BrilatoSetTemperatureCommand");
                var get = Catalogue.Create<BrilatoGetTemperatureCommand>("BrilatoGetTemperatureCommand");
                set.DeviceName = get.DeviceName = BrilatoThermoControllerTests.Name;
                set.Temperature = 31;

                OemDeviceTests.Run(set, get);

                Assert.Equal(31.0, rig.StandIn.Setpoint, 3);
                Assert.InRange(get.Temperature, 30.9, 31.1);
            }
        }
    }
}
