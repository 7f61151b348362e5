using System.Threading.Tasks;
using BRILATO;
using LanvaVan.Shared.Commands;
using Tests.Brilato;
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
                var set = new BrilatoSetTemperatureCommand { DeviceName = BrilatoThermoControllerTests.Name, Temperature = 31 };
                var get = new BrilatoGetTemperatureCommand { DeviceName = BrilatoThermoControllerTests.Name };

                OemDeviceTests.Run(set, get);

                Assert.Equal(31.0, rig.StandIn.Setpoint, 3);
                Assert.InRange(get.Temperature, 30.9, 31.1);
            }
        }
    }
}
