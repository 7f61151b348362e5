using System;

namespace LanvaVan.Shared.ViewData
{
	/// <summary>
	/// Where an element of a command's view description is shown: nowhere, in the normal views
	/// (procedure editor, data presentation), in the signal builder, or in both.
	/// </summary>
	[Flags]
	public enum ViewMode
	{
		None = 0,
		Normal = 1,
		SignalBuilder = 2
	}
}
