using System;
using System.Collections.Generic;
using LanvaVan.Graphics;

namespace LanvaVan.Shared.DataPresentation
{
	/// <summary>
	/// Suppresses the events of the given plots for the lifetime of the instance (use it in a
	/// using block): IgnoreEvents is set on each plot and set back to its former value on
	/// Dispose. Null plots are skipped.
	/// </summary>
	public sealed class PlotIgnoreEvents : IDisposable
	{
		private readonly List<KeyValuePair<IPeldaDor, bool>> _formerStates = new List<KeyValuePair<IPeldaDor, bool>>();

		public PlotIgnoreEvents(params IPeldaDor[] plots)
		{
			if (plots == null)
				return;
			foreach (IPeldaDor plot in plots)
			{
				if (plot == null)
					continue;
				_formerStates.Add(new KeyValuePair<IPeldaDor, bool>(plot, plot.IgnoreEvents));
				plot.IgnoreEvents = true;
			}
		}

		public void Dispose()
		{
			// Restored in reverse order, so a plot given twice ends with its first former state.
			for (int i = _formerStates.Count - 1; i >= 0; i--)
			{
				_formerStates[i].Key.IgnoreEvents = _formerStates[i].Value;
			}
			_formerStates.Clear();
		}
	}
}
