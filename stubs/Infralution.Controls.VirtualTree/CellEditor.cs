// Stand-in for the Infralution VirtualTree grid control: a cell editor (the control placed over
// a cell while it is edited), written from what the callers use.
using System;
using System.Windows.Forms;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>Holds the control used to edit a cell.</summary>
    public class CellEditor
    {
        public CellEditor()
        {
        }

        public CellEditor(Control control)
        {
            Control = control;
        }

        public Control Control { get; set; }

        /// <summary>Raised each time the control is made ready for an edit.</summary>
        public event EventHandler<CellEditorInitializeEventArgs> InitializeControl;

        internal void OnInitializeControl(CellEditorInitializeEventArgs e)
        {
            InitializeControl?.Invoke(this, e);
        }
    }

    public class CellEditorInitializeEventArgs : EventArgs
    {
        public CellEditorInitializeEventArgs(Control control, bool newControl)
        {
            Control = control;
            NewControl = newControl;
        }

        /// <summary>The editor control.</summary>
        public Control Control { get; private set; }

        /// <summary>True the first time the tree uses this control.</summary>
        public bool NewControl { get; private set; }
    }

    /// <summary>The cell editors registered with a tree.</summary>
    public class CellEditorList : System.Collections.ObjectModel.Collection<CellEditor>
    {
    }
}
