/*
 * Lets a property grid edit a Connection value in a modal dialog. EditValue picks one of two
 * editors. When EcoEnvironment.IsSpecialKeyCombination reports true, it opens a CircuitDialog
 * filled from the FitAndSimulationSettingsTable being edited; otherwise it opens a
 * CircuitEditorForm. The property value is replaced only when the chosen dialog closes with OK.
 */
using System;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using LanvaVan.Renteria;
using LanvaVan.Shared.Analysis.EquivalentCircuitEditor;

namespace LanvaVan.Shared.Analysis.FitAndSimulation
{
    class CircuitEditorHelper : System.Drawing.Design.UITypeEditor
    {
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            // The modal style is offered only when the grid supplies an instance being edited;
            // otherwise the base editor's style applies.
            if (context != null && context.Instance != null)
            {
                return System.Drawing.Design.UITypeEditorEditStyle.Modal;
            }

            return base.GetEditStyle(context);
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context == null || context.Instance == null || provider == null) return base.EditValue(context, provider, value);

            // The editor service is what shows the dialog for the grid. Without it no dialog can
            // be opened, so the value goes to the base implementation.
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (edSvc == null) return base.EditValue(context, provider, value);

            
            Connection circuit = value as Connection;

            if (LanvaVan.Utils.EcoEnvironment.IsSpecialKeyCombination())
            {
                FitAndSimulationSettingsTable settings = context.Instance as FitAndSimulationSettingsTable;
                CircuitDialog cd = new CircuitDialog();

                if (settings != null)
                {
                    // EditResult is set only when the settings hold an AfterFitConnection, and it
                    // is true when that connection equals the value being edited.
                    if (settings.AfterFitConnection != null)
                        cd.EditResult = settings.AfterFitConnection.Equals(value);

                    cd.ChiSquare = settings.ChiSquareFinal;
                    cd.Iterations = settings.NumberOfIterationsPerformed;
                }

                if (circuit != null)
                {
                    // The dialog receives the result of SerializeHelper.Clone for the circuit, not
                    // the edited instance itself.
                    cd.DataSource = LanvaVan.Utils.SerializeHelper.Clone<Connection>(circuit, default(System.Runtime.Serialization.StreamingContextStates), null);
                }

                if (edSvc.ShowDialog(cd) == DialogResult.OK)
                {
                    // With UseAsCircuit, a second clone of the edited circuit is also stored as
                    // the settings' InConnection, in addition to being returned as the new value.
                    if (cd.UseAsCircuit)
                    {
                        settings.InConnection = LanvaVan.Utils.SerializeHelper.Clone<Connection>(cd.DataSource, default(System.Runtime.Serialization.StreamingContextStates), null);
                    }
                    return cd.DataSource;
                }
            }
            else
            {
                CircuitEditorForm form = new CircuitEditorForm(circuit);
                if (edSvc.ShowDialog(form) == DialogResult.OK)
                {
                    return form.GetConnection();
                }
            }

            // Any close other than OK, in either branch, returns the incoming value. A value that
            // is not a Connection comes back as null.
            return value as Connection;
        }
    }
}
