using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Utils.Controls;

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

            Controls.Add(_propertyGrid);
            DialogButtons.AddOkCancel(this, out Button okButton, out Button cancelButton);
            okButton.Anchor = cancelButton.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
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
