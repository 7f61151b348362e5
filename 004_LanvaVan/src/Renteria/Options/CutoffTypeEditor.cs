/*
 * Edits cutoff-on-calculated-property options in a list dialog. EditValue sends a single option or
 * null to the HOption overload, which wraps it in an HOptionList, and sends a collection to the
 * collection overload. Both overloads clone the input first and return that clone when the dialog
 * is cancelled. EditOptionCollection wraps each cutoff option in a CutOffData, shows the dialog,
 * and on OK merges additions and deletions back into the collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;

namespace LanvaVan.Renteria.Options
{
  public class CutoffTypeEditor : CollectionEditor
  {
    public CutoffTypeEditor()
      : base(typeof (CutOffDataCollection))
    {
    }

    /// <summary>
    /// Without a context, a provider or a forms editor service there is no dialog host, so the
    /// stock collection editor handles the value.
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      if (context == null || provider == null)
        return base.EditValue(context, provider, value);
      if (!(provider.GetService(typeof (IWindowsFormsEditorService)) is IWindowsFormsEditorService))
        return base.EditValue(context, provider, value);
      if (value is HOption || value == null)
        return this.EditValue(context, provider, (HOption) value);
      if (value is HOptionCollection)
        return this.EditValue(context, provider, (HOptionCollection) value);
      return base.EditValue(context, provider, value);
    }

    /// <summary>
    /// On OK, options that are new in the edited list are appended, and cutoff options no longer in
    /// the list are removed; options of other types in the collection are left untouched. On any
    /// other result this method returns before changing the collection.
    /// </summary>
    private DialogResult EditOptionCollection(ITypeDescriptorContext context, IServiceProvider provider, HOptionCollection optionCollection)
    {
      CutOffDataCollection cutOffDataCollection = new CutOffDataCollection();
      foreach (HOptionCutoffOnCalculatedProperty cutoffOnCalculatedProperty in optionCollection.CollectOptions<HOptionCutoffOnCalculatedProperty>())
        cutOffDataCollection.Add(new CutOffData(cutoffOnCalculatedProperty));
      GenericListEditorForm listEditorForm = new GenericListEditorForm(typeof (CutOffData));
      listEditorForm.Text = "Specify cutoff.";
      listEditorForm.PropertyGrid.ToolbarVisible = false;
      listEditorForm.PropertyGrid.HelpVisible = false;
      listEditorForm.ButtonDown.Visible = listEditorForm.ButtonUp.Visible = false;
      listEditorForm.Source = (System.Collections.IList) cutOffDataCollection;
      if (cutOffDataCollection.Count > 0)
        listEditorForm.SelectedIndex = 0;
      DialogResult dialogResult = listEditorForm.ShowDialog();
      if (dialogResult != DialogResult.OK)
        return dialogResult;
      foreach (CutOffData cutOffData in cutOffDataCollection)
      {
        if (!optionCollection.Contains(cutOffData.CutoffOption))
          optionCollection.Add(cutOffData.CutoffOption);
      }
      // Removals are gathered first and applied afterwards, so optionCollection is not modified
      // inside the loop that reads it.
      List<HOptionCutoffOnCalculatedProperty> calculatedPropertyList = new List<HOptionCutoffOnCalculatedProperty>();
      foreach (HOptionCutoffOnCalculatedProperty cutoffOnCalculatedProperty in optionCollection.CollectOptions<HOptionCutoffOnCalculatedProperty>())
      {
        if (!cutOffDataCollection.Contains(cutoffOnCalculatedProperty))
          calculatedPropertyList.Add(cutoffOnCalculatedProperty);
      }
      foreach (HOptionCutoffOnCalculatedProperty optionOnAction in calculatedPropertyList)
        optionCollection.Remove((HOption) optionOnAction);
      return dialogResult;
    }

    /// <summary>
    /// optionCollection is edited in place, so the clone taken beforehand is what a cancel returns.
    /// </summary>
    private HOptionCollection EditValue(ITypeDescriptorContext context, IServiceProvider provider, HOptionCollection optionCollection)
    {
      HOptionCollection obj = SerializeHelper.Clone(optionCollection);
      if (this.EditOptionCollection(context, provider, optionCollection) != DialogResult.OK)
        return obj;
      return optionCollection;
    }

    /// <summary>
    /// Example: a lone cutoff option X becomes a new list with OnAction [X]. If the user deletes
    /// every entry, null is returned and the property is cleared. On cancel the clone of X, or
    /// null, comes back.
    /// </summary>
    private HOption EditValue(ITypeDescriptorContext context, IServiceProvider provider, HOption value)
    {
      HOption obj = value;
      if (value != null)
        obj = SerializeHelper.Clone(value);
      HOptionList hoptionList = value as HOptionList;
      if (hoptionList == null)
      {
        hoptionList = new HOptionList();
        if (value != null)
          hoptionList.OnAction.Add(value);
      }
      if (this.EditOptionCollection(context, provider, hoptionList.OnAction) != DialogResult.OK)
        return obj;
      if (hoptionList.OnAction.Count == 0)
        hoptionList = (HOptionList) null;
      return (HOption) hoptionList;
    }
  }
}
