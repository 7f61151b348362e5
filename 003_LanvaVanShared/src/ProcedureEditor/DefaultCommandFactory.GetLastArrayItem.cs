/*
 * Configures a MathParser from view data to return one value taken from an array: the item at the
 * index equal to the array's length. The result goes into a single-value destination with the
 * localized last-item name and no unit.
 */
using LanvaVan.Utils.Sequencer;
using LanvaVan.Maths.Commands.Generators;
using LanvaVan.Maths.Commands.Filters;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using System.Windows.Input;
using ICommand = LanvaVan.Utils.Sequencer.ICommand;
using LanvaVan.Utils;
using System.Windows;
using System.Runtime.Remoting.Contexts;
using LanvaVan.Maths;
using LanvaVan.Shared.ViewData;

namespace LanvaVan.Shared.ProcedureEditor
{
    public static partial class DefaultCommandFactory
    {
        private static ICommand GetLastArrayItem(string viewdata)
        {
            MathParser MP = DefaultFromViewData(viewdata) as MathParser;
            ExpressionParserArray XEP = new ExpressionParserArray();
            // For an array of 5 values this evaluates ITEM(array;5).
            MP.Function = "ITEM(array;LENGTH(array))";
            // The keys come from parsing the function, so the parser's input key is array.
            MP.SetKeys(XEP.Variables(MP.Function));
            MP.DestinationName = LanvaVan.Shared.ViewData.Resources.GetArray_LastItem;
            MP.DestinationUnit = "";
            MP.AddOrRenameDestination(MP.DestinationName, MP.DestinationUnit);
            // The flag marks the destination as one value rather than a column.
            MP.DestinationSingleValue = true;

            return MP;
        }
    }
}
