/*
 * Declares notifications for entering and leaving a repeat command during simulation.
 */
namespace LanvaVan.Utils.Sequencer.Simulation
{
#pragma warning disable 1591

	interface IRepeatSimulator
	{
		void EnterRepeat(ExecCommandRepeat2 repeat);
		void LeaveRepeat(ExecCommandRepeat2 repeat);
	}
}
