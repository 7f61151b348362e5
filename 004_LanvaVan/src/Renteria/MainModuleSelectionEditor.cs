/*
 * Provides a drop-down property editor that shows every main module as a checkbox, with checked
 * meaning excluded. The current property value is a string that
 * TestProcedure.GetExcludedMainModules parses into modules, which are pre-checked. After the user
 * closes the drop-down, the checked items are turned back into a string by
 * TestProcedure.ExcludedMainModulesToString. That string becomes the new property value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Serves as editor for the MainModuleSelection property of the TestProcedure control.
    /// Displays a list of main modules which can be excluded from the procedure.
    /// </summary>
    public class MainModuleSelectionEditor : UITypeEditor
    {
        /// <summary>
        /// <inheritdoc cref="UITypeEditor.GetEditStyle"/>
        /// </summary>
        /// <param name="context"><inheritdoc cref="UITypeEditor.GetEditStyle"/></param>
        /// <returns><inheritdoc cref="UITypeEditor.GetEditStyle"/></returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// <inheritdoc cref="UITypeEditor.EditValue"/>
        /// </summary>
        /// <param name="context"><inheritdoc cref="UITypeEditor.EditValue"/></param>
        /// <param name="provider"><inheritdoc cref="UITypeEditor.EditValue"/></param>
        /// <param name="value"><inheritdoc cref="UITypeEditor.EditValue"/></param>
        /// <returns><inheritdoc cref="UITypeEditor.EditValue"/></returns>
        public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
        {
            // The editor service only exists when the host supports drop-downs; without it the
            // base editor returns the value unchanged.
            IWindowsFormsEditorService service = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

            if (service == null)
            {
                return base.EditValue(context, provider, value);
            }
            else
            {
                SystemSignalTypeConverter converter = new SystemSignalTypeConverter();
                CheckedListBox checkedListBox = new CheckedListBox();
                checkedListBox.BorderStyle = BorderStyle.None;
                checkedListBox.CheckOnClick = true;
                // Only main modules from the RenteriaModule enum are listed, in enum declaration
                // order.
                foreach (RenteriaModule availableModule in Enum.GetValues(typeof(RenteriaModule)))
                {
                    if (RenteriaModuleConvert.IsMainModule(availableModule))
                    {
                        checkedListBox.Items.Add(availableModule);
                    }
                }
                // Each excluded module has to be one of the listed main modules, because its index
                // from IndexOf is used directly to check it.
                foreach (RenteriaModule deselectedModule in TestProcedure.GetExcludedMainModules(value as string))
                {
                    checkedListBox.SetItemChecked(checkedListBox.Items.IndexOf(deselectedModule), true);
                }
                // The list is sized to show every item without scrolling; for example, 6 modules
                // with an ItemHeight of 16 give a height of 96.
                checkedListBox.Height = checkedListBox.Items.Count * checkedListBox.ItemHeight;
                // DropDownControl blocks until the drop-down closes, so CheckedItems is read only
                // after the user has finished.
                service.DropDownControl(checkedListBox);

                return TestProcedure.ExcludedMainModulesToString(new List<RenteriaModule>(checkedListBox.CheckedItems.Cast<RenteriaModule>()));
            }
        }
    }
}
