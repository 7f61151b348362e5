/*
 * Lets a property grid edit a HighSpeedAdcSettings value in a modal dialog, writing the chosen
 * channel gains back into the same settings object. EditValue shows a HighSpeedAdcSettingsEditor
 * through the grid's editor service, and DisableChannels is the hook that subclasses use to switch
 * channels off before the dialog opens.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace LanvaVan.Renteria
{
    internal class HighSpeedAdcEditorDataSourceTypeEditor : System.Drawing.Design.UITypeEditor
    {
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }

        protected virtual void DisableChannels(HighSpeedAdcSettingsEditor frm)
        {
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a context, a provider or an editor service the dialog cannot be shown, so
            // the base editor's result is returned instead.
            if (context == null || provider == null)
            {
                return base.EditValue(context, provider, value);
            }
            IWindowsFormsEditorService service = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (service == null)
            {
                return base.EditValue(context, provider, value);
            }
            HighSpeedAdcSettingsEditor form = new HighSpeedAdcSettingsEditor();
            HighSpeedAdcSettings settings = value as HighSpeedAdcSettings;

            form.HighSpeedAdcSettings = settings;

            DisableChannels(form);

            // A value that is not HighSpeedAdcSettings still opens the dialog, but with both
            // channels disabled and an error title, and nothing is written back.
            if (settings == null)
            {
                form.Channel1Enable = false;
                form.Channel2Enable = false;
                form.Text = "Error. No high speed ADC available";
            }

            System.Windows.Forms.DialogResult editorResult = service.ShowDialog(form);
            if (settings != null && editorResult == System.Windows.Forms.DialogResult.OK)
            {
                settings.SetGainChannel1Selector(form.GainChannel1Selector);
                settings.SetGainChannel2Selector(form.GainChannel2Selector);

                // The same value reference is returned, so an IExecCommand owner is told of the
                // in-place change explicitly.
                if (context.Instance is LanvaVan.Utils.Sequencer.IExecCommand)
                    ((LanvaVan.Utils.Sequencer.IExecCommand)context.Instance).OnInternalDataChanged(null);
            }
            form.Dispose();
            return value;
        }
    }
}
