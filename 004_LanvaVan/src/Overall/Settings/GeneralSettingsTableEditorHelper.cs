/*
 * Provides a modal property-grid editor for a GeneralSettingsTable's plot settings. EditValue gets
 * the Windows Forms editor service, makes sure a table exists, and builds an OptionsDialog through
 * CreateDialog. On OK it copies the dialog's tables back with ApplyGraphicalSettings. CreateDialog
 * fills in any missing sub-table, merges in Settings.GraphicalSettingsOverall, and gives the
 * dialog clones rather than the merged tables.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using LanvaVan.Utils.Datastore;
using LanvaVan.Graphics.Settings;

namespace LanvaVan.Overall.Settings
{
    public class GeneralSettingsTableEditorHelper : UITypeEditor
    {
        /// <summary>
        /// Holds the table being edited from the start of EditValue until it is returned. It is
        /// replaced on every call.
        /// </summary>
        private GeneralSettingsTable _generalTable;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a context and a provider no dialog can be shown, so the value goes back
            // through the base editor unchanged.
            if ((context == null) || (provider == null)) return base.EditValue(context, provider, value);

            IWindowsFormsEditorService edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (edSvc == null) return base.EditValue(context, provider, value);

            // A null value or one of another type gives a fresh table. The editor therefore still
            // returns a table when the property was unset.
            this._generalTable = value as GeneralSettingsTable;

            if (this._generalTable == null)
            {
                this._generalTable = new GeneralSettingsTable();
            }

            OptionsDialog dialog = CreateDialog(this._generalTable);

            // Only OK writes the dialog's tables into the table. Cancel returns the table without
            // them, though CreateDialog has already merged into its own sub-tables.
            if (edSvc.ShowDialog(dialog) == DialogResult.OK)
            {
                ApplyGraphicalSettings(this._generalTable, dialog);
            }

            // The dialog is disposed on both paths, after ApplyGraphicalSettings has read its
            // properties.
            dialog.Dispose();
            dialog = null;
            return _generalTable;
        }

        public static OptionsDialog CreateDialog(GeneralSettingsTable generalTable )
        {
            OptionsDialog dialog = new OptionsDialog();
            // Each sub-table is looked up with "as", so a missing one or one of another type
            // becomes a new default. This means none of the MergeWithTable calls below run on
            // null.
            NPlotSettingsTable2D nPlotSettings2D = generalTable.NPlotSettingsTable2D as NPlotSettingsTable2D;
            
            if (nPlotSettings2D == null)
            {
                nPlotSettings2D = new NPlotSettingsTable2D();
            }

            NPlotSettingsTable3D nPlotSettings3D = generalTable.NPlotSettingsTable3D as NPlotSettingsTable3D;

            if (nPlotSettings3D == null)
            {
                nPlotSettings3D = new NPlotSettingsTable3D();
            }

            NPlotDatasetSettingsTable datasetSettings2D = generalTable.NPlotDatasetSettingsTable2D as NPlotDatasetSettingsTable;

            if (datasetSettings2D == null)
            {
                datasetSettings2D = new NPlotDatasetSettingsTable2D();
            }

            NPlotDatasetSettingsTable datasetSettings3D = generalTable.NPlotDatasetSettingsTable3D as NPlotDatasetSettingsTable;

            if (datasetSettings3D == null)
            {
                datasetSettings3D = new NPlotDatasetSettingsTable3D();
            }

            NPlotDrawableSettingsTable drawableSettings2D = generalTable.NPlotDrawableSettingsTable2D as NPlotDrawableSettingsTable;

            if (drawableSettings2D == null)
            {
                drawableSettings2D = new NPlotDrawableSettingsTable();
            }

            NPlotDrawableSettingsTable drawableSettings3D = generalTable.NPlotDrawableSettingsTable3D as NPlotDrawableSettingsTable;

            if (drawableSettings3D == null)
            {
                drawableSettings3D = new NPlotDrawableSettingsTable();
            }

            TreeViewSettingsTable treeSettings = generalTable.TreeViewSettingsTable as TreeViewSettingsTable;

            if(treeSettings == null)
            {
                treeSettings = new TreeViewSettingsTable();
            }

            // These merges act on the objects taken from generalTable when they were present, so
            // that table's sub-tables are changed even if the dialog is later cancelled.
            datasetSettings2D.MergeWithTable(Settings.GraphicalSettingsOverall.NPlotDatasetSettingsTable2D);
            datasetSettings3D.MergeWithTable(Settings.GraphicalSettingsOverall.NPlotDatasetSettingsTable3D);

            nPlotSettings2D.MergeWithTable(Settings.GraphicalSettingsOverall.NPlotSettingsTable2D);
            nPlotSettings3D.MergeWithTable(Settings.GraphicalSettingsOverall.NPlotSettingsTable3D);

            drawableSettings2D.MergeWithTable(Settings.GraphicalSettingsOverall.NPlotDrawableSettingsTable2D);
            drawableSettings3D.MergeWithTable(Settings.GraphicalSettingsOverall.NPlotDrawableSettingsTable3D);

            // The dialog receives clones, so edits inside it land on copies. They reach the table
            // only when ApplyGraphicalSettings assigns the dialog's tables.
            NPlotDatasetSettingsTable npDatasetSettings2D = datasetSettings2D.Clone() as NPlotDatasetSettingsTable;
            NPlotDatasetSettingsTable npDatasetSettings3D = datasetSettings3D.Clone() as NPlotDatasetSettingsTable;

            NPlotSettingsTable2D np2D = nPlotSettings2D.Clone() as NPlotSettingsTable2D;
            NPlotSettingsTable3D np3D = nPlotSettings3D.Clone() as NPlotSettingsTable3D;

            NPlotDrawableSettingsTable nPlotDrawableSettings2D = drawableSettings2D.Clone() as NPlotDrawableSettingsTable;
            NPlotDrawableSettingsTable nPlotDrawableSettings3D = drawableSettings3D.Clone() as NPlotDrawableSettingsTable;

            dialog.SetNPlotSettings(npDatasetSettings2D, npDatasetSettings3D,np2D, np3D, nPlotDrawableSettings2D, nPlotDrawableSettings3D);
            // The Apply control is hidden, so committing happens only through the OK result
            // checked in EditValue.
            dialog.ApplyVisible = false;
            return dialog;
        }

        /// <summary>
        /// Replaces each of the six references on the table with the dialog's objects rather than
        /// copying values into the existing tables.
        /// </summary>
        public static void ApplyGraphicalSettings(GeneralSettingsTable table, OptionsDialog dialog)
        {
            table.NPlotDatasetSettingsTable2D = dialog.DatasetSettings2D;
            table.NPlotDatasetSettingsTable3D = dialog.DatasetSettings3D;
            table.NPlotSettingsTable2D = dialog.NPlotSettings2D;
            table.NPlotSettingsTable3D = dialog.NPlotSettings3D;
            table.NPlotDrawableSettingsTable2D = dialog.DrawableSettings2D;
            table.NPlotDrawableSettingsTable3D = dialog.DrawableSettings3D;
        }
    }
}
