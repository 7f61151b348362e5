using System;

namespace LanvaVan.Utils.Controls
{
	/// <summary>
	/// Carries the current range that was clicked.
	/// </summary>
	public class CurrentRangeClickEventArgs : EventArgs
	{
		public CurrentRangeClickEventArgs(CurrentRange currentRange)
		{
			CurrentRange = currentRange;
		}

		public CurrentRange CurrentRange { get; private set; }
	}
}
