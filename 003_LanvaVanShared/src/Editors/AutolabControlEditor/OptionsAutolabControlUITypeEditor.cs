using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Interop;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Options;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Shared.Validation;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Shared.Editors.AutolabControlEditor
{
    /// <summary>
    /// Edits the control values of a get/set values option (HOptionGetSetValues.GetSetValuesEditor)
    /// in the instrument control dialog, as AutolabControlUITypeEditor does for the get/set values
    /// command. The dialog shows the instrument as it is when the command owning the option comes
    /// up.
    /// </summary>
    internal class OptionsAutolabControlUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var getSetValues = value as IList<GetSetValue>;
            var option = context?.Instance as HOptionGetSetValues;
            if (getSetValues == null || option == null)
                return value;

            // Work on a clone so simulating up to the option leaves the default instance's
            // simulator state untouched.
            InstrumentSimulator simulator = TheRenteria.DefaultInstance.Simulator.Clone();

            var simData = new SimulatedData();
            simData.Add("Instrument", simulator);

            IExecCommand owner = option.Parent ?? option;
            var procedureSimulator = new ProcedureSimulator(CommandModel.FindRootOfCommandModel(owner));
            procedureSimulator.SimulateUntil(owner, simData);

            var vm = new AutolabControlViewModel(simulator, getSetValues);
            var autolabControlEditor = new AutolabControlEditor { DataContext = vm };

            // Owning the WPF window by the property form's handle keeps the dialog modal over
            // that form.
            var control = context as Control;
            if (control != null && control.FindForm() != null)
            {
                var wih = new WindowInteropHelper(autolabControlEditor);
                wih.Owner = control.FindForm().Handle;
            }

            if (autolabControlEditor.ShowDialog() == true)
            {
                vm.Apply();
            }
            // The list is edited in place; the grid assigns it back to the option.
            return getSetValues;
        }
    }
}
