/*
 * A property-grid editor that edits HEISampler values in a modal SamplerEditorWindow. EditValue
 * replaces a null value with a new sampler and hands it to EditSampler. EditSampler edits a clone
 * and returns that result only when the dialog ends with OK. DialogResult keeps the outcome of the
 * last dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using LanvaVan.Renteria;

namespace LanvaVan.Renteria.SamplerEditor
{
    public class SamplerEditorHelper : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a context, provider or editor service, the value goes to the base editor
            // without being edited.
            if (context == null || provider == null)
                return base.EditValue(context, provider, value);

            IWindowsFormsEditorService service = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (service == null)
                return base.EditValue(context, provider, value);

            // A null property value gets a new, empty sampler so that the dialog always has
            // something to edit.
            if (value == null)
            {
                value = new HEISampler();
            }

            // Values of any other type pass through unedited.
            HEISampler editSampler = value as HEISampler;

            if (editSampler != null)
            {
                value = EditSampler(editSampler);
            }

            return base.EditValue(context, provider, value);
        }

        public HEISampler EditSampler(HEISampler sampler)
        {
            if (sampler == null)
            {
                sampler = new HEISampler();
            }
            // The window receives a clone, so cancelling leaves the caller's sampler unchanged.
            // The instrument comes from the default TheRenteria instance.
            SamplerEditorWindow samplerEditorWindow = new SamplerEditorWindow(TheRenteria.DefaultInstance.GetInstrument(), sampler.Clone());

            this.DialogResult = samplerEditorWindow.ShowDialog();
            // On any result other than OK, the sampler that was passed in is returned.
            if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                return samplerEditorWindow.Sampler;
            }
            return sampler;
        }

        public System.Windows.Forms.DialogResult DialogResult { get; private set; }
    }
}
