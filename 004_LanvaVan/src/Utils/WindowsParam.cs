namespace LanvaVan.Utils
{
	///<summary>The WindowsParam decribes the parameters needed for the WM_SYSCOMMAND message.</summary>
	public enum WindowsParam
	{
		///<summary>Resizes the window.</summary>
		SC_SIZE = 0xF000,
		///<summary>Moves the window.</summary>
		SC_MOVE = 0xF010,
		///<summary>Minimizes the window.</summary>
		SC_MINIMIZE = 0xF020,
		///<summary>Maximizes the window.</summary>
		SC_MAXIMIZE = 0xF030,
		///<summary>Maximizes the window.</summary>
		SC_MAXIMIZE2 = 0xF032,
		///<summary>Moves to the next window.</summary>
		SC_NEXTWINDOW = 0xF040,
		///<summary>Moves to the previous window.</summary>
		SC_PREVWINDOW = 0xF050,
		///<summary>Closes the window.</summary>
		SC_CLOSE = 0xF060,
		///<summary>Scrolls vertically.</summary>
		SC_VSCROLL = 0xF070,
		///<summary>Scrolls horizontally.</summary>
		SC_HSCROLL = 0xF080,
		///<summary>Retrieves or sets the menu for the window, depending on the value of the lParam parameter.</summary>
		SC_KEYMENU = 0xF100,
		///<summary>Arranges icon windows.</summary>
		SC_ARRANGE = 0xF110,
		///<summary>Restores the window originally to the position and size a window had before the user clicked the Minimize or Maximize button.</summary>
		SC_RESTORE = 0xF120,
		///<summary>Restores the window originally to the position and size a window had before the user clicked the Minimize or Maximize button.</summary>
		SC_RESTORE2 = 0xF122,
		///<summary>Retrieves Task List information from the user.</summary>
		SC_TASKLIST = 0xF130,
		///<summary>The SC_HOTKEY flag is reserved by Microsoft and its hex value is 0xF150.</summary>
		SC_HOTKEY = 0xF150,
	}
}
