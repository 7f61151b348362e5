/*
 * Holds a Windows Forms ContextMenu and ContextMenuStrip for a plot element as plain get/set
 * pairs. Both are marked Hidden for designer serialization, so the Forms designer does not write
 * them into generated code.
 */
namespace LanvaVan.NPlot
{
    using System.ComponentModel;
    using System.Windows.Forms;

    public abstract class ControlOnNPlot
    {
        private System.Windows.Forms.ContextMenu _contextMenu;

        private System.Windows.Forms.ContextMenuStrip _contextMenuStrip;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Windows.Forms.ContextMenu ContextMenu
        {
            get { return _contextMenu; }
            set { _contextMenu = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Windows.Forms.ContextMenuStrip ContextMenuStrip
        {
            get { return _contextMenuStrip; }
            set { _contextMenuStrip = value; }
        }
    }
}
