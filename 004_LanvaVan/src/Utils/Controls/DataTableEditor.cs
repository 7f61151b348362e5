using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace LanvaVan.Utils.Controls
{
	/// <summary>
	/// Property grid editor for a data table: edits a copy of the table in a grid and gives the
	/// copy back on OK (so the owner sees a new table), or the table unchanged on Cancel.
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

			DataTable copy = table.Copy();
			using (Form form = new Form())
			{
				form.Text = string.IsNullOrEmpty(table.TableName) ? "Table" : table.TableName;
				form.ClientSize = new Size(600, 400);
				form.StartPosition = FormStartPosition.CenterParent;
				form.ShowInTaskbar = false;
				DataGridView grid = new DataGridView { Dock = DockStyle.Fill, DataSource = copy };
				form.Controls.Add(grid);
				DialogButtons.AddOkCancel(form, out _, out _);

				if (editorService.ShowDialog(form) != DialogResult.OK)
				{
					return value;
				}
				grid.EndEdit();
				return copy;
			}
		}
	}
}
