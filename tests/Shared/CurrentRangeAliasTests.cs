/*
 * Uses the instrument simulator to check which actual current range the simulated electrochemical
 * interface takes when a procedure sets an alias. ILIMIT must become the highest of the
 * interface's ranges and m15 the lowest. The constructor ensures the shared setup before each
 * test.
 */
using System.Linq;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Shared;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using Xunit;

namespace Tests.Shared
{
    /// <summary>The current ranges the constant power and resistance procedures hold that name no range of their own.</summary>
    [Collection(SharedSetup.Collection)]
    public class CurrentRangeAliasTests
    {
        public CurrentRangeAliasTests() => SharedSetup.Ensure();

        [Fact]
        public void TheSimulatedInterfaceTakesTheHighestRangeForTheLimitAndTheLowestForM15()
        {
            HEI hei = TheRenteria.DefaultInstance.GetInstrument().ElectrochemicalInterface;
            // Sorted by multiplier, so First is the lowest range and Last the highest.
            var ranges = hei.CurrentRanges.OrderBy(CurrentRangeConverter.ConvertToMultiplier).ToList();
            var simulator = new LanvaVan.Renteria.Simulation.InstrumentSimulator(TheRenteria.DefaultInstance.GetInstrument(), false);
            var command = (FHGetSetValues)LanvaVan.Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FHGetSetValues");
            // Entry 0 of the command is the interface's CurrentRange value, prepared with
            // CurrentRange.ILIMIT. The same entry is set to m15 further down and simulated again.
            command.GetSetValues.Add(DefaultSequences.GetAndPrepare(hei.GetGetSetValueDescriptor().GetSetValues(), "CurrentRange", CurrentRange.ILIMIT));

            simulator.SimulateGetSetValue(command.GetSetValues[0]);
            Assert.Equal(ranges.Last(), simulator.GetSetValue_Get<CurrentRange>(hei, "CurrentRange").ValueT);

            ((GetSetValue<CurrentRange>)command.GetSetValues[0]).ValueT = CurrentRange.m15;
            simulator.SimulateGetSetValue(command.GetSetValues[0]);
            Assert.Equal(ranges.First(), simulator.GetSetValue_Get<CurrentRange>(hei, "CurrentRange").ValueT);
        }
    }
}
