/*
 * Provides the property-grid editor for an FIASampler, plus an options helper that disables three
 * property pages. The editor opens a modal dialog through the Windows Forms editor service.
 * Normally it edits a serialized clone in frmFIASampler and returns that clone only when the user
 * confirms. Under a special key combination it instead shows the sampler itself in a QuickWatch,
 * after removing two calculator keys from its ECI10M entry.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel;
using System.Runtime.Serialization;

using LanvaVan.Utils;
using LanvaVan.Renteria.Options;
using LanvaVan.Utils.ComponentModel;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Disables the Definition, Global and Device pages. A new list is built on each get, so
    /// callers cannot change the set.
    /// </summary>
    public class FIAOptionsTypeEditorHelper
        : OptionsTypeEditorHelper
    {
        public override List<int> DisabledPages
        {
            get { return new List<int> { 
                    (int)OptionsTypeEditorHelper.PropertyPageType.Definition,
					(int)OptionsTypeEditorHelper.PropertyPageType.Global,
					(int)OptionsTypeEditorHelper.PropertyPageType.Device,
					}; }
        }
    }

	/// <summary>
	/// Summary description for FIASamplerEditor.
	/// </summary>
	public class FIASamplerEditor: UITypeEditor
	{
		/// <summary>
		/// Offers a modal dialog only when a descriptor context exists; otherwise the base style
		/// applies.
		/// </summary>
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			if(context != null)
				return UITypeEditorEditStyle.Modal;
			return base.GetEditStyle (context);
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Without the editor service no dialog can be shown, so the value goes back through
			// the base editor.
			IWindowsFormsEditorService wfes = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (wfes == null)
				return base.EditValue(context, provider, value);
			
            if (context != null && context.Instance != null && provider != null && wfes != null)
            {
                if(EcoEnvironment.IsSpecialKeyCombination())
                {
                    // This path changes the sampler passed in rather than a copy, so the two key
                    // removals stay even if the dialog is cancelled.
                    FIASampler oldSampler = value as FIASampler;
                    if (oldSampler != null && oldSampler.FIAInputSelectionProperties.ContainsKey(InputSelection.ECI10M))
			        {
                        var properties = oldSampler.FIAInputSelectionProperties[InputSelection.ECI10M];
                        if (properties.ChannelXCalculators.ContainsKey("POTENTIALAMPLITUDEFFT"))
                            properties.ChannelXCalculators.Remove("POTENTIALAMPLITUDEFFT");
                        if (properties.ChannelYCalculators.ContainsKey("CURRENTAMPLITUDEFFT"))
                            properties.ChannelYCalculators.Remove("CURRENTAMPLITUDEFFT");
			        }

                    QuickWatch watch = new QuickWatch(value);
                    if (wfes.ShowDialog(watch) == DialogResult.OK)
                    {
                        return watch.DataSource;
                    }
                }
                else
                {
                    // Cloning through serialization runs OnDeserialized on the copy, and the form
                    // edits only the clone, so a cancelled dialog leaves the original sampler
                    // unchanged.
                    frmFIASampler form = new frmFIASampler(SerializeHelper.Clone<FIASampler>(value as FIASampler, default(StreamingContextStates), null));
                    if (wfes.ShowDialog(form) == DialogResult.OK)
                    {
                        return form.FIASampler;
                    }
                }
                // Returning the original value signals no change to the property grid when either
                // dialog is cancelled.
                return value;
            }
			return base.EditValue(context, provider, value);
		}
	}
}
