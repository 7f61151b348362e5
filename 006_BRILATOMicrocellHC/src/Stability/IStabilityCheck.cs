/*
 * Takes setpoint and process-value updates and exposes whether the process is stable.
 */
namespace BRILATO.MicrocellHC.Stability
{
	public interface IStabilityCheck
	{
		bool IsStable { get; }

		void RegisterNewSetpoint(double value);

		void RegisterNewProcessValue(double value);
	}
}
