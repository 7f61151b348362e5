/*
 * Builds a reference determination handler from view data. Its pre-run settings are given a single
 * entry that switches the cell off in read-write mode.
 */
using System.Collections.Generic;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Maths.Commands.Generators;
using LanvaVan.Maths.Commands.Filters;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using System.Windows.Input;
using ICommand = LanvaVan.Utils.Sequencer.ICommand;
using LanvaVan.Utils;
using System.Windows;

namespace LanvaVan.Shared.ProcedureEditor
{
    public static partial class DefaultCommandFactory
    {
        private static ICommand RefDetermination(string viewdata)
        {
            LanvaVan.Renteria.FunctionHandlers.FHRefDetermination fhref = DefaultFromViewData(viewdata) as LanvaVan.Renteria.FunctionHandlers.FHRefDetermination;

            // The definitions come from the current instrument's electrochemical interface, so one
            // must be available here.
            GetSetValues GSVDefinitions = TheRenteria.DefaultInstance.GetInstrument().ElectrochemicalInterface.GetGetSetValueDescriptor().GetSetValues();

            // Assigning a new list replaces any pre-run settings the view data default carried,
            // leaving only Cell.
            fhref.PreGetSetValues = new List<GetSetValue>();
            AddGetSetValue(GSVDefinitions["Cell"] as GetSetValue<OnOff>, OnOff.Off, GetSetValue.EnumReadWriteMode.ReadWrite, fhref.PreGetSetValues);

            return fhref;
        }
    }
}
