using System.Data;
using System.Windows.Forms;

namespace LanvaVan.Utils.Controls
{
    /// <summary>
    /// A grid that shows and edits one DataTable.
    /// </summary>
    public class DataTableGridView : DataGridView
    {
        /// <summary>
        /// The table shown; the grid is bound to it, so edits go straight into the table.
        /// </summary>
        public DataTable Table
        {
            get { return DataSource as DataTable; }
            set { DataSource = value; }
        }
    }
}
