/*
 * Edits a level's command collection in a modal dialog from a property grid. EditValue takes the
 * owning LevelsContainer from the collection's Parent, fills a LevelCollectionUITypeEditor with
 * add commands chosen by the container's type, and shows it through the Windows Forms editor
 * service. Afterwards, a root record container still in NotReady state has its sampler set again.
 * The incoming value is returned as the same object.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

using LanvaVan.Properties;

namespace LanvaVan.Renteria.Levels
{
    /// <summary>
    /// Helps to create the UITypeEditor for the level collection
    /// </summary>
    public class LevelCollectionUITypeEditorHelper: UITypeEditor
    {
        /// <summary>
        /// Overrides GetEditStyle
        /// </summary>
        /// <param name="context">ITypeDescriptorContext</param>
        /// <returns>UITypeEditorEditStyle</returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the property grid offer an ellipsis button that calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Overrides EditValue
        /// </summary>
        /// <param name="context">ITypeDescriptorContext</param>
        /// <param name="provider">IServiceProvider</param>
        /// <param name="value">object</param>
        /// <returns>object</returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a context or provider there is no dialog service to use, so the base editor
            // handles the call.
            if(context == null || provider == null)
            {
                return base.EditValue(context, provider, value);
            }
            IWindowsFormsEditorService serv = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if(serv == null)
            {
                return base.EditValue(context, provider, value);
            }

            // Level stays null when the value is not a CommandCollection or its Parent is not a
            // LevelsContainer, and the dialog title is then just " editor".
            LevelsContainer level = null;
            if(value is LanvaVan.Utils.Sequencer.CommandCollection)
            {
                level = ((LanvaVan.Utils.Sequencer.CommandCollection)value).Parent as LevelsContainer;
            }

            LevelCollectionUITypeEditor editor = new LevelCollectionUITypeEditor();
            editor.DataSource = level;
            editor.Text = (level != null ? level.Text : string.Empty) + " editor";
            // Any other container type, including null, gets no add commands.
            if(level is HighspeedLevelsContainer)
            {
                editor.AddLevelCommand(Resource.Step, new LevelShortSetpoint());
                editor.AddLevelCommand(Resource.MeasurementCollection, new LevelsContainer());
            }
            else if(level is RecordLevelsContainer)
            {
                editor.AddLevelCommand(Resource.Step, new LevelShortSetpoint());
                editor.AddLevelCommand(Resource.Level, new LevelShort());
                editor.AddLevelCommand(Resource.ConditioningCollection, new LevelsContainer());
                editor.AddLevelCommand(Resource.MeasurementCollection, new RecordLevelsContainer());
            }
            // ShowDialog blocks until the dialog closes, so Dispose runs only after editing ends.
            serv.ShowDialog(editor);
            editor.Dispose();
            if(level != null) // although this shouln't happen hard to tell
            {
                RecordLevelsContainer rec_level = LevelBase.FindRootLevel(level) as RecordLevelsContainer;
                // The sampler is passed back to SetSampler only for a root record container in
                // NotReady state.
                if(rec_level != null && rec_level.CommandState == LanvaVan.Utils.Sequencer.CommandState.NotReady)
                {
                    rec_level.SetSampler(rec_level.Sampler);
                }
            }
            return value;
        }
    }
}
