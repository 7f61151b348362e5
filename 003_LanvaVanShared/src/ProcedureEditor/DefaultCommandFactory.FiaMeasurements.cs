/*
 * Builds the default commands for frequency-response measurements in the procedure editor.
 * FIAMeasurement fills per-input-selection label and unit defaults and names the variables that
 * some parameters must auto-link to. ForEachFIASetting puts one measurement inside an FIAScan,
 * with instrument writes before and after the scan and links from scan variables to measurement
 * parameters. The potentiostatic and galvanostatic builders take a factory-made FIAScan, fill its
 * table with a 10-point log sweep from 100000 to 0.1, and add a signal builder, a hidden indexer
 * command and the standard plots. The two sequences differ only in the interface mode, the
 * amplitude and, for galvanostatic, an amplitude unit of "A" on the nested measurement.
 */
using System.Collections.Generic;
using LanvaVan.Renteria;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.ProcedureEditor
{
    public static partial class DefaultCommandFactory
    {
        private static ICommand FIAMeasurement(string viewdata)
        {
            // The view data must yield an FIAMeasurement: if it does not, the as cast gives null
            // and the first dereference below throws NullReferenceException.
            var fiaMeasurement = DefaultFromViewData(viewdata) as FIAMeasurement;

            // defaults for Potentiostatic Mode
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.Internal].DsgAmplitudeUnit = "V";
            // FIAInputSelectionProperties is indexed by InputSelection, and each of the three
            // blocks sets the same ten properties for one key, so a new display property has to be
            // set in every block to keep the selections consistent.
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.Internal].ChannelXText = Properties.Resources.Potential;
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.Internal].ChannelXUnit = "V";
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.Internal].ChannelYText = Properties.Resources.Current;
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.Internal].ChannelYUnit = "A";
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.Internal].TransferText = Properties.Resources.DisplayZModulus;
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.Internal].TransferUnit = Symbols.Ohm;
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.Internal].RealText = Properties.Resources.DisplayZReal;
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.Internal].ImaginaryText = Properties.Resources.DisplayZImaginary;
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.Internal].PhaseText = Properties.Resources.DisplayZPhase;

            // defaults for Galvanostatic Mode
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.ECI10M].DsgAmplitudeUnit = "V";
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.ECI10M].ChannelXText = Properties.Resources.Potential;
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.ECI10M].ChannelXUnit = "V";
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.ECI10M].ChannelYText = Properties.Resources.Current;
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.ECI10M].ChannelYUnit = "A";
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.ECI10M].TransferText = Properties.Resources.DisplayZModulus;
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.ECI10M].TransferUnit = Symbols.Ohm;
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.ECI10M].RealText = Properties.Resources.DisplayZReal;
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.ECI10M].ImaginaryText = Properties.Resources.DisplayZImaginary;
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.ECI10M].PhaseText = Properties.Resources.DisplayZPhase;

            // defaults for external input A
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.External].DsgAmplitudeUnit = "V";
            // External input measures two voltages, so the channel labels are generic, both
            // channel units are "V", and the transfer is shown as H with an empty unit because a
            // voltage over a voltage has no unit.
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.External].ChannelXText = Properties.Resources.DisplayChannelX;
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.External].ChannelXUnit = "V";
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.External].ChannelYText = Properties.Resources.DisplayChannelY;
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.External].ChannelYUnit = "V";
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.External].TransferText = Properties.Resources.DisplayHModulus;
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.External].TransferUnit = "";
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.External].RealText = Properties.Resources.DisplayHReal;
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.External].ImaginaryText = Properties.Resources.DisplayHImaginary;
            fiaMeasurement.FIASampler.FIAInputSelectionProperties[InputSelection.External].PhaseText = Properties.Resources.DisplayHPhase;
            
            // Set before the property self-assignment below, so that assignment runs with the
            // complete sampler configuration.
            fiaMeasurement.FIASampler.SampleDC = true;

            // Necessary: to adapt internal in/out selection according to the variables in the table
            fiaMeasurement.FIASampler = fiaMeasurement.FIASampler; 
            // Runs after the self-assignment so the parameters are renamed for InputSelectionEx as
            // it stands once the sampler has been reassigned; reordering these two lines or
            // dropping the self-assignment changes what this call sees.
            fiaMeasurement.RenameChannelParameters(fiaMeasurement.InputSelectionEx);

            // Automated linking: some command parameters must always be linked to the same variables
            fiaMeasurement.CommandParameters13["DsgFrequency"].AutoLinkNeeded = true;
            // Each pair marks a parameter as needing an auto-link and names its variable, e.g.
            // DsgFrequency goes to Frequency; these seven names match the SafeLinkTo calls in
            // ForEachFIASetting, so a change in one list needs the same change in the other.
            fiaMeasurement.CommandParameters13["DsgFrequency"].AutoLink.Add("Frequency");
            fiaMeasurement.CommandParameters13["DsgAmplitude"].AutoLinkNeeded = true;
            fiaMeasurement.CommandParameters13["DsgAmplitude"].AutoLink.Add("Amplitude");
            fiaMeasurement.CommandParameters13["DsgWaveShape"].AutoLinkNeeded = true;
            fiaMeasurement.CommandParameters13["DsgWaveShape"].AutoLink.Add("Wavetype");
            fiaMeasurement.CommandParameters13["IntegrationTime"].AutoLinkNeeded = true;
            fiaMeasurement.CommandParameters13["IntegrationTime"].AutoLink.Add("IntegrationTime");
            fiaMeasurement.CommandParameters13["IntegrationCycles"].AutoLinkNeeded = true;
            fiaMeasurement.CommandParameters13["IntegrationCycles"].AutoLink.Add("IntegrationCycles");
            fiaMeasurement.CommandParameters13["AmplitudeUnit"].AutoLinkNeeded = true;
            fiaMeasurement.CommandParameters13["AmplitudeUnit"].AutoLink.Add("AmplitudeUnit");
            fiaMeasurement.CommandParameters13["AmplitudeRms"].AutoLinkNeeded = true;
            fiaMeasurement.CommandParameters13["AmplitudeRms"].AutoLink.Add("AmplitudeRms");

            return fiaMeasurement;
        }

        /// <summary>
        /// Builds an FIAScan whose only child is a default FIAMeasurement, with generator and
        /// interface switch writes around the scan and the seven scan-to-measurement links.
        /// </summary>
        private static ICommand ForEachFIASetting(string viewdata)
        {
            // COMMANDS PART
            var fRAScan = DefaultFromViewData(viewdata) as FIAScan;

            // hei is the electrochemical interface of the current instrument and fia is the
            // analyzer found by TheRenteria; both expose their settable values through
            // GetGetSetValueDescriptor.
            var hei = TheRenteria.DefaultInstance.GetInstrument().ElectrochemicalInterface;
            var fia = (IGetSetValueDescriptor)TheRenteria.DefaultInstance.FindFIA();
            var heiGetSetValues = hei.GetGetSetValueDescriptor().GetSetValues();
            fRAScan.PreGetSetValues = new List<GetSetValue>();
            var fiaGetSetValues = fia.GetGetSetValueDescriptor().GetSetValues();
            // Before the scan, the interface's E_Dsg is written On; the cast throws
            // InvalidCastException if that entry is not an OnOff value.
            AddGetSetValue(((GetSetValue<OnOff>)heiGetSetValues["E_Dsg"]), OnOff.On, GetSetValue.EnumReadWriteMode.Write, fRAScan.PreGetSetValues);
            // The value tables are fetched again before the post list is built, so post entries
            // come from their own GetSetValues calls rather than the ones used for the pre list.
            heiGetSetValues = hei.GetGetSetValueDescriptor().GetSetValues();
            fRAScan.PostGetSetValues = new List<GetSetValue>();
            fiaGetSetValues = fia.GetGetSetValueDescriptor().GetSetValues();
            // After the scan both E_Dsg on the interface and Dsg on the analyzer are written Off,
            // in that order.
            AddGetSetValue(((GetSetValue<OnOff>)heiGetSetValues["E_Dsg"]), OnOff.Off, GetSetValue.EnumReadWriteMode.Write, fRAScan.PostGetSetValues);
            AddGetSetValue(((GetSetValue<OnOff>)fiaGetSetValues["Dsg"]), OnOff.Off, GetSetValue.EnumReadWriteMode.Write, fRAScan.PostGetSetValues);

            // The measurement is built through the factory by name and becomes the scan's single
            // child, so each scan row runs this one measurement.
            var fiaMeasurement = DefaultFromFactory("FIAMeasurement") as FIAMeasurement;
            fRAScan.Commands.Add(fiaMeasurement);

            // Add AutoLinks to FRA Commands
            SafeLinkTo(fRAScan, "Frequency", fiaMeasurement, "DsgFrequency");
            // Each call pairs a scan variable (second argument) with a parameter of the child
            // measurement (fourth argument), using the same names that FIAMeasurement registered
            // as auto-links.
            SafeLinkTo(fRAScan, "Amplitude", fiaMeasurement, "DsgAmplitude");
            SafeLinkTo(fRAScan, "Wavetype", fiaMeasurement, "DsgWaveShape");
            SafeLinkTo(fRAScan, "IntegrationTime", fiaMeasurement, "IntegrationTime");
            SafeLinkTo(fRAScan, "IntegrationCycles", fiaMeasurement, "IntegrationCycles");
            SafeLinkTo(fRAScan, "AmplitudeUnit", fiaMeasurement, "AmplitudeUnit");
            SafeLinkTo(fRAScan, "AmplitudeRms", fiaMeasurement, "AmplitudeRms");

            return fRAScan;
        }

        /// <summary>
        /// Assembles a sequence of a potentiostatic scan, a signal builder, a hidden indexer
        /// command and the standard FRA plots.
        /// </summary>
        private static ICommand FIAMeasPotentiostatic(string viewdata)
        {
            var command = DefaultFromViewData(viewdata) as ExecCommandSequence;
            var hei = TheRenteria.DefaultInstance.GetInstrument().ElectrochemicalInterface;
            // The scan is taken from the factory by name and then has its pre and post lists
            // replaced below, so any lists the factory set are dropped.
            var fRAScan = (FIAScan)DefaultFromFactory("FIAScan");
            var fia = (IGetSetValueDescriptor)TheRenteria.DefaultInstance.FindFIA();


            var heiGetSetValues = hei.GetGetSetValueDescriptor().GetSetValues();
            fRAScan.PreGetSetValues = new List<GetSetValue>();
            var fiaGetSetValues = fia.GetGetSetValueDescriptor().GetSetValues();
            // The pre list runs in insertion order: the interface is switched to potentiostatic
            // mode first, then E_Dsg is turned On.
            AddGetSetValue(((GetSetValue<Mode>)heiGetSetValues["Mode"]), Mode.Potentiostatic, GetSetValue.EnumReadWriteMode.Write, fRAScan.PreGetSetValues);
            AddGetSetValue(((GetSetValue<OnOff>)heiGetSetValues["E_Dsg"]), OnOff.On, GetSetValue.EnumReadWriteMode.Write, fRAScan.PreGetSetValues);

            heiGetSetValues = hei.GetGetSetValueDescriptor().GetSetValues();
            fRAScan.PostGetSetValues = new List<GetSetValue>();
            fiaGetSetValues = fia.GetGetSetValueDescriptor().GetSetValues();
            AddGetSetValue(((GetSetValue<OnOff>)heiGetSetValues["E_Dsg"]), OnOff.Off, GetSetValue.EnumReadWriteMode.Write, fRAScan.PostGetSetValues);
            AddGetSetValue(((GetSetValue<OnOff>)fiaGetSetValues["Dsg"]), OnOff.Off, GetSetValue.EnumReadWriteMode.Write, fRAScan.PostGetSetValues);

            // These table properties record the sweep settings that GenerateScan receives as
            // literals below; if one set is changed, the other must be changed to the same values
            // or the stored settings will not describe the rows.
            fRAScan.Table.ExtendedProperties["FirstFrequency"] = 100000.0;
            fRAScan.Table.ExtendedProperties["LastFrequency"] = 0.1;
            fRAScan.Table.ExtendedProperties["NumberOfFrequencies"] = 10;
            fRAScan.Table.ExtendedProperties["RangeType"] = LanvaVan.Maths.Generators.RangeGenerator.RangeType.Log;

            // RoundSignificant keeps five significant digits, so 0.01 is stored unchanged as 0.01.
            fRAScan.Table.ExtendedProperties["Amplitude"] = Round.RoundSignificant(0.01, 5);
            fRAScan.Table.ExtendedProperties["WaveType"] = LanvaVan.Renteria.Fra2.WaveType.Sine;
            fRAScan.Table.ExtendedProperties["MaxIntegrationTime"] = 0.125;
            fRAScan.Table.ExtendedProperties["MinIntegrationCycles"] = 1;

            // Fills the table from the same values stored above: 100000 to 0.1 over 10 points on a
            // log range, amplitude 0.01, sine wave, 0.125 and 1 matching MaxIntegrationTime and
            // MinIntegrationCycles; if log spacing includes both ends, each step divides the
            // frequency by 10^(6/9), about 4.64.
            FIAScan.GenerateScan(
                fRAScan.Table, 100000.0, 0.1, 10, LanvaVan.Maths.Generators.RangeGenerator.RangeType.Log, 5, 0.01,
                LanvaVan.Renteria.Fra2.WaveType.Sine, 0.125, 1, true);

            // Called after the table is filled, so parameters are updated from the generated rows.
            fRAScan.UpdateCommandParameters(null);

            command.Commands.Add(fRAScan);
            // The signal builder searches one level deep and sorts arrays high to low, which puts
            // the 100000 row before the 0.1 row.
            var signalBuilderCommand = new SignalBuilderCommand();
            signalBuilderCommand.ViewDataID = "SignalBuilderCommand";
            signalBuilderCommand.SearchDepth = 1;
            signalBuilderCommand.SortArraysHighToLow = true;
            // The filter picks FIAMeasurement commands and selects six parameters; the Z resources
            // label the H_ parameters because this sequence is potentiostatic impedance.
            var filter = new FilterAndSelect.Filters.CommandTypeFilter(ViewData.Resources.FIAMeasurement, typeof(FIAMeasurement));
            filter.Selectors.Add(new FilterAndSelect.CommandParameterSelector(Properties.Resources.Frequency, "Frequency"));
            filter.Selectors.Add(new FilterAndSelect.CommandParameterSelector(Properties.Resources.DisplayZReal, "H_Real"));
            filter.Selectors.Add(new FilterAndSelect.CommandParameterSelector(Properties.Resources.DisplayZImaginary, "H_Imaginary"));
            filter.Selectors.Add(new FilterAndSelect.CommandParameterSelector(Properties.Resources.DisplayZModulus, "H_Modulus"));
            filter.Selectors.Add(new FilterAndSelect.CommandParameterSelector(Properties.Resources.DisplayZPhase, "H_Phase"));
            filter.Selectors.Add(new FilterAndSelect.CommandParameterSelector(Properties.Resources.DisplayTime, "Time"));
            command.Commands.Add(signalBuilderCommand);
            // The filter is attached after the builder has been added to the sequence; both are
            // set before the sequence is returned.
            signalBuilderCommand.Filter = filter;
            // The indexer command carries the view data id "HiddenMathParser" and follows the
            // signal builder, so the order is scan, builder, indexer, then plots.
            var indexerCommand = new IndexerCommand();
            indexerCommand.ViewDataID = "HiddenMathParser";
            command.Commands.Add(indexerCommand);
            // Plots are appended after the three commands, so they come last in the sequence.
            AddStandardFraPlots(command, false);
            return command; ;
        }

        /// <summary>
        /// Same build as FIAMeasPotentiostatic, except that the mode is Galvanostatic, the
        /// amplitude is 0.00001, and the nested measurement's internal amplitude unit becomes "A".
        /// </summary>
        private static ICommand FIAMeasGalvanostatic(string viewdata)
        {
            var command = DefaultFromViewData(viewdata) as ExecCommandSequence;
            var hei = TheRenteria.DefaultInstance.GetInstrument().ElectrochemicalInterface;
            var fRAScan = (FIAScan)DefaultFromFactory("FIAScan");
            var fia = (IGetSetValueDescriptor)TheRenteria.DefaultInstance.FindFIA();


            var heiGetSetValues = hei.GetGetSetValueDescriptor().GetSetValues();
            fRAScan.PreGetSetValues = new List<GetSetValue>();
            var fiaGetSetValues = fia.GetGetSetValueDescriptor().GetSetValues();
            // In galvanostatic mode the pre list writes Mode.Galvanostatic first, then E_Dsg On.
            AddGetSetValue(((GetSetValue<Mode>)heiGetSetValues["Mode"]), Mode.Galvanostatic, GetSetValue.EnumReadWriteMode.Write, fRAScan.PreGetSetValues);
            AddGetSetValue(((GetSetValue<OnOff>)heiGetSetValues["E_Dsg"]), OnOff.On, GetSetValue.EnumReadWriteMode.Write, fRAScan.PreGetSetValues);

            heiGetSetValues = hei.GetGetSetValueDescriptor().GetSetValues();
            fRAScan.PostGetSetValues = new List<GetSetValue>();
            fiaGetSetValues = fia.GetGetSetValueDescriptor().GetSetValues();
            AddGetSetValue(((GetSetValue<OnOff>)heiGetSetValues["E_Dsg"]), OnOff.Off, GetSetValue.EnumReadWriteMode.Write, fRAScan.PostGetSetValues);
            AddGetSetValue(((GetSetValue<OnOff>)fiaGetSetValues["Dsg"]), OnOff.Off, GetSetValue.EnumReadWriteMode.Write, fRAScan.PostGetSetValues);

            fRAScan.Table.ExtendedProperties["FirstFrequency"] = 100000.0;
            fRAScan.Table.ExtendedProperties["LastFrequency"] = 0.1;
            fRAScan.Table.ExtendedProperties["NumberOfFrequencies"] = 10;
            fRAScan.Table.ExtendedProperties["RangeType"] = LanvaVan.Maths.Generators.RangeGenerator.RangeType.Log;

            // RoundSignificant(0.00001, 5) keeps 0.00001 as is; the same value is passed to
            // GenerateScan below and the two must match.
            fRAScan.Table.ExtendedProperties["Amplitude"] = Round.RoundSignificant(0.00001, 5);
            fRAScan.Table.ExtendedProperties["WaveType"] = LanvaVan.Renteria.Fra2.WaveType.Sine;
            fRAScan.Table.ExtendedProperties["MaxIntegrationTime"] = 0.125;
            fRAScan.Table.ExtendedProperties["MinIntegrationCycles"] = 1;

            // Same sweep as the potentiostatic version, 10 log points from 100000 to 0.1, with
            // amplitude 0.00001 in place of 0.01.
            FIAScan.GenerateScan(
                fRAScan.Table, 100000.0, 0.1, 10, LanvaVan.Maths.Generators.RangeGenerator.RangeType.Log, 5, 0.00001,
                LanvaVan.Renteria.Fra2.WaveType.Sine, 0.125, 1, true);

            fRAScan.UpdateCommandParameters(null);
            // Takes the first FIAMeasurement found in the scan and overrides its "V" default for
            // the internal amplitude unit with "A"; indexing [0] fails if the scan has no
            // FIAMeasurement, and this must follow UpdateCommandParameters so the override is the
            // last change.
            CommandModel.CollectCommands<FIAMeasurement>(fRAScan, null, null)[0].FIASampler.FIAInputSelectionProperties[InputSelection.Internal].DsgAmplitudeUnit = "A";
            // The parameters are renamed for InputSelection.Internal after the unit change, so the
            // new "A" unit is present when they are renamed.
            CommandModel.CollectCommands<FIAMeasurement>(fRAScan, null, null)[0].RenameChannelParameters(InputSelection.Internal);
            // The scan is added only after its nested measurement has been adjusted, so the
            // sequence holds the final configuration.
            command.Commands.Add(fRAScan);
            var signalBuilderCommand = new SignalBuilderCommand();
            signalBuilderCommand.ViewDataID = "SignalBuilderCommand";
            signalBuilderCommand.SearchDepth = 1;
            signalBuilderCommand.SortArraysHighToLow = true;
            // Selects the same six parameters as the potentiostatic sequence, so both sequences
            // share one layout for the signal builder.
            var filter = new FilterAndSelect.Filters.CommandTypeFilter(ViewData.Resources.FIAMeasurement, typeof(FIAMeasurement));
            filter.Selectors.Add(new FilterAndSelect.CommandParameterSelector(Properties.Resources.Frequency, "Frequency"));
            filter.Selectors.Add(new FilterAndSelect.CommandParameterSelector(Properties.Resources.DisplayZReal, "H_Real"));
            filter.Selectors.Add(new FilterAndSelect.CommandParameterSelector(Properties.Resources.DisplayZImaginary, "H_Imaginary"));
            filter.Selectors.Add(new FilterAndSelect.CommandParameterSelector(Properties.Resources.DisplayZModulus, "H_Modulus"));
            filter.Selectors.Add(new FilterAndSelect.CommandParameterSelector(Properties.Resources.DisplayZPhase, "H_Phase"));
            filter.Selectors.Add(new FilterAndSelect.CommandParameterSelector(Properties.Resources.DisplayTime, "Time"));
            command.Commands.Add(signalBuilderCommand);
            signalBuilderCommand.Filter = filter;
            var indexerCommand = new IndexerCommand();
            indexerCommand.ViewDataID = "HiddenMathParser";
            command.Commands.Add(indexerCommand);
            // Adds the standard plots last, as in the potentiostatic sequence, after scan, signal
            // builder and indexer.
            AddStandardFraPlots(command, false);
            return command; ;


        }
    }
}
