namespace LanvaVan.Renteria.RenteriaHardware
{
    /// <summary>
    /// Swallows every left-button double-click so the base tree view never sees it. Any toggle or
    /// expand it would have caused on a double-click does not happen. Other messages pass through
    /// unchanged.
    /// </summary>
    public class TreeViewNoCheckOnDblClick : System.Windows.Forms.TreeView
    {
        private const int LBUTTONDBLCLK = 0x0203;

        // This method traps the double-click message (WM_LBUTTONDBLCLK)   
        // received by the window.
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // Look for the double-click message.   
            if (m.Msg == LBUTTONDBLCLK)
            {
                m.Result = System.IntPtr.Zero; // If so, set the result to zero.   
                return; // And return without giving the message to the tree.   
            }
            // Otherwise (for any other message), pass the message to    
            // the tree view. Doing it this way for all other messages    
            // ensures proper handling.   
            base.WndProc(ref m);
        }
    }
}
