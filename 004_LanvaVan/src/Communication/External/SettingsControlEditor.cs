using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using LanvaVan.Utils.Controls;
using LanvaVan.Utils.Datastore;

namespace LanvaVan.Communication.External
{
	/// <summary>
	/// Edits an external device's settings table in a procedure step: a modal dialog with the
	/// settings control on a copy of the table, which OK hands back once the control finds its
	/// fields valid; Cancel keeps the table as it was.
	/// </summary>
	public class SettingsControlEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService editorService = provider == null ? null :
				provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			SettingsTable settings = value as SettingsTable;
			if (editorService == null || settings == null)
			{
				return value;
			}

			SettingsTable copy = new SettingsTable();
			foreach (string key in settings.Keys)
			{
				copy[key] = settings[key];
			}
			using (Form form = new Form { Text = "Settings", FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, StartPosition = FormStartPosition.CenterParent })
			{
				SettingsControlDefault control = new SettingsControlDefault(copy);
				form.ClientSize = new System.Drawing.Size(control.Width, control.Height + 40);
				control.Dock = DockStyle.Fill;
				form.Controls.Add(control);
				Button ok, cancel;
				DialogButtons.AddOkCancel(form, out ok, out cancel);
				form.FormClosing += (sender, e) =>
				{
					string invalid = form.DialogResult == DialogResult.OK ? control.ValidateSettings() : string.Empty;
					if (invalid.Length > 0)
					{
						MessageBox.Show(form, invalid.Trim(), form.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						e.Cancel = true;
					}
				};
				return editorService.ShowDialog(form) == DialogResult.OK ? control.Settings : value;
			}
		}
	}
}
