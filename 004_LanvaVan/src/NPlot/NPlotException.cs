using System;

namespace LanvaVan.NPlot
{
	/// <summary>
	/// Raised by the plot classes for misuse (an axis that cannot be mapped, a missing Clone).
	/// </summary>
	[Serializable]
	public class NPlotException : Exception
	{
		public NPlotException()
		{
		}

		public NPlotException(string message) : base(message)
		{
		}

		public NPlotException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
