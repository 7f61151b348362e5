using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace LanvaVan.Utils.Controls
{
	/// <summary>
	/// Property grid editor for a data table: edits the table's rows in a grid and gives a copy
	/// holding them back on OK (so the owner sees a new table), or the table unchanged on Cancel.
	/// </summary>
	public class DataTableEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			DataTable table = value as DataTable;
			IWindowsFormsEditorService editorService = provider == null ? null :
				provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (table == null || editorService == null)
			{
				return value;
			}

			using (Form form = new Form())
			{
				form.Text = string.IsNullOrEmpty(table.TableName) ? "Table" : table.TableName;
				form.ClientSize = new Size(600, 400);
				form.StartPosition = FormStartPosition.CenterParent;
				form.ShowInTaskbar = false;
				// The grid holds the rows itself: bound to a table, Mono's grid leaves a row typed
				// into its new row pending in the table and drops it as the edit ends (Enter, or the
				// EndEdit below), failing with an ArgumentOutOfRangeException.
				DataGridView grid = new DataGridView { Dock = DockStyle.Fill };
				foreach (DataColumn column in table.Columns)
				{
					grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = column.ColumnName, ValueType = column.DataType });
				}
				foreach (DataRow row in table.Rows)
				{
					grid.Rows.Add(row.ItemArray);
				}
				form.Controls.Add(grid);
				DialogButtons.AddOkCancel(form, out _, out _);

				if (editorService.ShowDialog(form) != DialogResult.OK)
				{
					return value;
				}
				grid.EndEdit();
				DataTable copy = table.Clone();
				foreach (DataGridViewRow row in grid.Rows)
				{
					if (!row.IsNewRow)
					{
						copy.Rows.Add(row.Cells.Cast<DataGridViewCell>().Select(cell => cell.Value ?? DBNull.Value).ToArray());
					}
				}
				return copy;
			}
		}
	}
}
