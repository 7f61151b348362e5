using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Utils.ComponentModel
{
    /// <summary>
    /// A window that shows any object in a property grid, where it can be inspected and edited in
    /// place, with OK and Cancel buttons.
    /// </summary>
    public class QuickWatch : Form
    {
        private readonly PropertyGrid _propertyGrid;

        public QuickWatch()
        {
            Text = "QuickWatch";
            Size = new Size(400, 500);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;

            _propertyGrid = new PropertyGrid { Dock = DockStyle.Fill };

            Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            FlowLayoutPanel buttons = new FlowLayoutPanel
            {
                Dock = DockStyle.Bottom,
                FlowDirection = FlowDirection.RightToLeft,
                AutoSize = true
            };
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(okButton);

            Controls.Add(_propertyGrid);
            Controls.Add(buttons);
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        public QuickWatch(object dataSource)
            : this()
        {
            DataSource = dataSource;
        }

        /// <summary>
        /// Gets or sets the object shown; setting it (again) makes the grid read all values anew.
        /// </summary>
        public object DataSource
        {
            get { return _propertyGrid.SelectedObject; }
            set { _propertyGrid.SelectedObject = value; }
        }

        /// <summary>
        /// Gets the property grid that shows the object.
        /// </summary>
        public PropertyGrid ThePropertyGrid
        {
            get { return _propertyGrid; }
        }

        /// <summary>
        /// Shows the object in a modal quick watch and gives how it was closed.
        /// </summary>
        public static DialogResult ShowDialogStatic(object dataSource)
        {
            using (QuickWatch quickWatch = new QuickWatch(dataSource))
            {
                return quickWatch.ShowDialog();
            }
        }
    }
}
