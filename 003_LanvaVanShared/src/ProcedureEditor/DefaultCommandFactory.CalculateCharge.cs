/*
 * Builds a charge calculation sequence from view data. A signal builder gathers applied potential,
 * current and time columns. An integration of current over time follows, and then a parser copies
 * the integrated Y result into a Charge column in coulombs. Two plots are added last: charge
 * against potential, and charge against time. Children are added to the sequence in that order,
 * and the links are set with SafeLinkTo after each command exists.
 */
using LanvaVan.Utils.Sequencer;
using LanvaVan.Maths.Commands.Filters;
using LanvaVan.Maths;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Shared.FilterAndSelect.Filters;
using LanvaVan.Shared.FilterAndSelect;
using LanvaVan.Shared.Properties;

namespace LanvaVan.Shared.ProcedureEditor
{
    public static partial class DefaultCommandFactory
    {
        private static ICommand CalculateCharge(string viewdata)
        {
            // These column names are reused by the links and plots below, so changing one here
            // changes every place that refers to it.
            string PotentialColumn = SystemSignal.SetpointApplied.ToString();
            string CurrentColumn = "EI_0.CalcCurrent";
            string TimeColumn = "CalcTime";
            string SourceName = "Potential and Current data";

            ExecCommandSequence ECS = DefaultFromViewData(viewdata) as ExecCommandSequence;

            #region preprocessing

            // SearchDepth is set to 2 on the factory default before the filter is attached.
            SignalBuilderCommand sbc = DefaultFromFactory("SignalBuilderCommand") as SignalBuilderCommand;
            sbc.SearchDepth = 2;

            // Each selector pairs a localized label with one of the three column names, so the
            // builder offers exactly these three signals under SourceName.
            ParameterProviderFilter potcur = new ParameterProviderFilter(SourceName);
            potcur.Selectors.Add(new CommandParameterSelector(Resources.Potential_applied, PotentialColumn));
            potcur.Selectors.Add(new CommandParameterSelector(Resources.Current, CurrentColumn));
            potcur.Selectors.Add(new CommandParameterSelector(Resources.Time, TimeColumn));
            ECS.Commands.Add(sbc);
            sbc.Filter = potcur;

            #endregion preprocessing


            MathIntegration ic = new MathIntegration() { ViewDataID = "HiddenMathParser" };
            ECS.Commands.Add(ic);

            ExpressionParserArray eparray = new ExpressionParserArray();

            // Variables parses the function text to get the parser's keys, here from ResY, which
            // is the key linked to IntegratedResultY below.
            MathParser getlastitem = new MathParser() { ViewDataID = "HiddenMathParser" };
            getlastitem.Function = "ResY";
            getlastitem.SetKeys(eparray.Variables(getlastitem.Function));
            getlastitem.DestinationName = "Charge";
            getlastitem.DestinationUnit = "C";
            // AddOrRenameDestination registers the Charge/C destination that the two plots later
            // link to by the literal "Charge", so both strings must stay equal.
            getlastitem.AddOrRenameDestination(getlastitem.DestinationName, getlastitem.DestinationUnit);
            ECS.Commands.Add(getlastitem);


            SafeLinkTo(ECS, TimeColumn, ic, "InputX");
            SafeLinkTo(ECS, CurrentColumn, ic, "InputY");
            SafeLinkTo(getlastitem, "ResY", ic, "IntegratedResultY");

            SignalSetCommand PlotQE = DefaultFromFactory("PlotsQvsE") as SignalSetCommand;
            // In the Q-E plot, X is potential and Y is charge, and time is carried as Z.
            SafeLinkTo(PlotQE, "X", ECS, PotentialColumn);
            SafeLinkTo(PlotQE, "Y", ECS, "Charge");
            SafeLinkTo(PlotQE, "Z", ECS, TimeColumn);
            ECS.Commands.Add(PlotQE);

            SignalSetCommand PlotQt = DefaultFromFactory("PlotsQvst") as SignalSetCommand;
            SafeLinkTo(PlotQt, "X", ECS, TimeColumn);
            SafeLinkTo(PlotQt, "Y", ECS, "Charge");
            SafeLinkTo(PlotQt, "Z", ECS, TimeColumn);
            ECS.Commands.Add(PlotQt);

            return ECS;
        }
    }
}
