using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Renteria.Forms
{
    /// <summary>
    /// Small dialog the Renteria property-grid editors open: the edited object in a property grid
    /// with a Close button. Changes go straight to the object, so there is nothing to cancel.
    /// </summary>
    internal class PropertyGridEditorDialog : Form
    {
        public PropertyGridEditorDialog(object selectedObject, string caption)
        {
            PropertyGrid propertyGrid = new PropertyGrid();
            propertyGrid.Dock = DockStyle.Fill;
            propertyGrid.SelectedObject = selectedObject;

            Button btnClose = new Button();
            btnClose.Text = LanvaVan.Properties.Resource.ButtonOK;
            btnClose.DialogResult = DialogResult.OK;
            btnClose.Dock = DockStyle.Bottom;

            Controls.Add(propertyGrid);
            Controls.Add(btnClose);
            AcceptButton = btnClose;
            CancelButton = btnClose;
            ClientSize = new Size(400, 480);
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = caption;
        }
    }
}
