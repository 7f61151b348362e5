using System;

namespace LanvaVan.Shared.ViewControllers
{
	/// <summary>
	/// A text display (status line) the realtime behaviors write to while a command runs.
	/// </summary>
	public interface IViewtext
	{
		string Text { get; set; }

		event EventHandler TextChanged;
	}
}
