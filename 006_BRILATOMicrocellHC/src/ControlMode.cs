namespace BRILATO.MicrocellHC
{
	// Manual translation from mode byte returned from register User 1014
	public enum ControlMode : int
	{
		/// <summary>
		/// The numeric values are meant to match the mode byte read from the controller.
		/// </summary>
		Off = 0,		// Safety Stop
		Manual = 1,		// Controlled by setting manual output percentage
		Auto = 2		// Controlled by setting the setpoint temperature
	}
}
