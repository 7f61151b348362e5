/*
 * Opens the chrono-methods dialog modally from a property grid for a LevelBase value. It first
 * clones the default instrument simulator and runs the procedure from its root up to the edited
 * level. This gives the view model the instrument state at that point without changing the shared
 * simulator. Edits reach the original object only through Apply after OK, and the same reference
 * is always returned.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows;
using System.Windows.Interop;
using System.Drawing.Design;
using LanvaVan.Renteria;
using LanvaVan.Utils;
using LanvaVan.Renteria.Levels;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Shared.Validation;

namespace LanvaVan.Shared.Editors.ChronoMethodsEditor
{
    /// <summary>
    /// <see cref="UITypeEditor"/> für die Chrono-Methoden
    /// </summary>
    class ChronoMethodsUITypeEditor : UITypeEditor
    {
        /// <summary>
        /// Gibt den Stil des Editors zurück
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the property grid show an ellipsis button that calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Ruft den Editor auf.
        /// </summary>
        /// <param name="context">Der Kontext</param>
        /// <param name="provider">Serviceprovider</param>
        /// <param name="value">Der zu bearbeitende Wert.</param>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var levels = value as Renteria.Levels.LevelBase;
            // Values that are not LevelBase come back unchanged, and no dialog is shown.
            if (levels != null)
            {
                // A cloned instrument keeps the simulation run from changing the default
                // simulator.
                InstrumentSimulator simulatedInstrument = SerializeHelper.Clone<InstrumentSimulator>(TheRenteria.DefaultInstance.Simulator);
                SimulatedData simData = new SimulatedData
                {
                    { "Instrument", simulatedInstrument }
                };
                // The simulation starts at the root of the command model and stops at the edited
                // levels.
                var simulator = new ProcedureSimulator(Utils.Sequencer.CommandModel.FindRootOfCommandModel(levels));
                simulator.SimulateUntil(levels, simData);

                var viewModel = new LevelViewModel(levels, simulatedInstrument);
                var view = new ChronoMethodsEditor();
                view.DataContext = viewModel;

                var helper = new WindowInteropHelper(view);
                // The context is cast to a Windows Forms control, and its form becomes the owner
                // of the WPF window.
                helper.Owner = ((System.Windows.Forms.Control)context).FindForm().Handle;

                if (view.ShowDialog() == true)
                {
                    // Cancel skips Apply, so the edited objects keep their previous values.
                    viewModel.Apply();

                    // For a record container still in the NotReady state, its current sampler is
                    // passed back through SetSampler.
                    if (levels is RecordLevelsContainer && ((RecordLevelsContainer)levels).CommandState == CommandState.NotReady)
                        ((RecordLevelsContainer)levels).SetSampler(((RecordLevelsContainer)levels).Sampler);
                }
            }
            return value;
        }
    }
}
