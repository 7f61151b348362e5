using System;
using System.Windows.Forms;

namespace LanvaVan.Utils.Controls
{
	/// <summary>
	/// Gives the handle of a WPF window as a Windows Forms owner window.
	/// </summary>
	public class WpfWindowWrapper : IWin32Window
	{
		public WpfWindowWrapper(IntPtr handle)
		{
			Handle = handle;
		}

		public IntPtr Handle { get; private set; }
	}
}
