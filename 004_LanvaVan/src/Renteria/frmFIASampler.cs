using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Edits the settings of an impedance sampler in a property grid; OK keeps them.
    /// </summary>
    public class frmFIASampler : Form
    {
        public frmFIASampler(FIASampler fiaSampler)
        {
            FIASampler = fiaSampler;
            Text = "Sampler";
            Size = new Size(420, 480);
            StartPosition = FormStartPosition.CenterParent;
            var grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = fiaSampler };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(grid);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// The sampler being edited.
        /// </summary>
        public FIASampler FIASampler { get; private set; }
    }
}
