using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Options
{
  /// <summary>
  /// Edits the options of a command in a list dialog: the options of the command's option list
  /// are shown one by one in a property grid, and new options are added by kind. The kinds are
  /// grouped in pages; a derived helper hides pages through DisabledPages. Automatic current
  /// ranging belongs to no page and is always offered.
  /// </summary>
  public class OptionsTypeEditorHelper : UITypeEditor
  {
    /// <summary>
    /// Groups of option kinds offered in the dialog.
    /// </summary>
    public enum PropertyPageType
    {
      /// <summary>Conditions defined on the command's signals: cutoffs, counters, function handler actions.</summary>
      Definition,
      /// <summary>Nested option lists.</summary>
      Global,
      /// <summary>Instrument control: control values, delays and pulses.</summary>
      Device
    }

    /// <summary>
    /// The pages (PropertyPageType values) not offered by this helper; none by default.
    /// </summary>
    public virtual List<int> DisabledPages
    {
      get { return new List<int>(); }
    }

    /// <summary>
    /// Result of the last dialog; Cancel until a dialog closed with OK.
    /// </summary>
    public DialogResult DialogResult { get; private set; } = DialogResult.Cancel;

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      if (context != null)
        return UITypeEditorEditStyle.Modal;
      return base.GetEditStyle(context);
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      if (context == null || provider == null || !(provider.GetService(typeof (IWindowsFormsEditorService)) is IWindowsFormsEditorService))
        return base.EditValue(context, provider, value);
      return this.EditOptions(context.Instance, value as HOption);
    }

    /// <summary>
    /// Shows the dialog for the options of owner. A single option that is no list is wrapped in a
    /// new HOptionList. On OK the edited list is returned, or null when it holds no options; on
    /// cancel the options passed in are returned unchanged.
    /// </summary>
    public HOption EditOptions(object owner, HOption options)
    {
      HOption edited = options != null ? SerializeHelper.Clone(options) : (HOption) null;
      HOptionList optionList = edited as HOptionList;
      if (optionList == null)
      {
        optionList = new HOptionList(owner as IExecCommand);
        if (edited != null)
          optionList.OnAction.Add(edited);
      }

      GenericListEditorForm listEditorForm = new GenericListEditorForm(this.GetOptionTypes());
      listEditorForm.Text = "Options";
      listEditorForm.Source = (System.Collections.IList) optionList.OnAction;
      if (optionList.OnAction.Count > 0)
        listEditorForm.SelectedIndex = 0;
      this.DialogResult = listEditorForm.ShowDialog();
      if (this.DialogResult != DialogResult.OK)
        return options;
      if (optionList.OnAction.Count == 0)
        return (HOption) null;
      return (HOption) optionList;
    }

    /// <summary>
    /// The option kinds of the pages that are not disabled, then automatic current ranging.
    /// </summary>
    private List<Type> GetOptionTypes()
    {
      List<int> disabledPages = this.DisabledPages;
      List<Type> types = new List<Type>();
      if (!disabledPages.Contains((int) PropertyPageType.Definition))
      {
        types.Add(typeof (HOptionCutoffOnCalculatedProperty));
        types.Add(typeof (HOptionCounter));
        types.Add(typeof (HOptionFunctionHandler));
      }
      if (!disabledPages.Contains((int) PropertyPageType.Global))
        types.Add(typeof (HOptionList));
      if (!disabledPages.Contains((int) PropertyPageType.Device))
      {
        types.Add(typeof (HOptionGetSetValues));
        types.Add(typeof (HOptionGetSetValuesDelay));
        types.Add(typeof (HOptionGetSetValuesPulse));
      }
      types.Add(typeof (HOptionAutomaticCurrentRanging));
      return types;
    }
  }
}
