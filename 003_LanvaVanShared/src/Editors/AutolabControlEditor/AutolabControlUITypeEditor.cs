/*
 * Lets a user edit the values of an FHGetSetValues command in a modal WPF dialog opened from a
 * WinForms host. It builds a simulated instrument from the default one, runs the procedure
 * simulation up to that command so the instrument reflects the earlier steps, then shows the
 * dialog through a view model. Changes are applied only if the dialog is accepted.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Shared.Validation;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using System.Windows.Interop;

namespace LanvaVan.Shared.Editors.AutolabControlEditor
{
    internal class AutolabControlUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var getSetCommand = value as FHGetSetValues;
            if (getSetCommand != null)
            {
                InstrumentSimulator simulator = Renteria.TheRenteria.DefaultInstance.Simulator.Clone();

                var simData = new SimulatedData();
                simData.Add("Instrument", simulator);

                var procedureSimulator = new ProcedureSimulator(CommandModel.FindRootOfCommandModel(getSetCommand));
                procedureSimulator.SimulateUntil(getSetCommand, simData);

                var vm = new AutolabControlViewModel(simulator, getSetCommand.GetSetValues);
                var autolabControlEditor = new LanvaVan.Shared.Editors.AutolabControlEditor.AutolabControlEditor { DataContext = vm };
                
                var wih = new WindowInteropHelper(autolabControlEditor);
                // Setting the WPF window's owner to the hosting form's handle keeps the modal
                // dialog above that form.
                wih.Owner = ((Control)context).FindForm().Handle;

                bool? dialogResult = autolabControlEditor.ShowDialog();
                // A false or null result means the dialog was cancelled, so nothing is applied.
                if (dialogResult == true)
                {
                    vm.Apply();
                }
            }
            // The same object is returned in every case, so the property keeps its reference.
            return value;
        }
    }
}
