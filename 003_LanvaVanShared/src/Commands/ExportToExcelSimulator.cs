/*
 * Checks an ExportToExcelCommand before it runs and adds its findings to the SimulatedData result
 * list. Validate first reports at most one file-path finding: a missing name, a file about to be
 * overwritten, or a bad directory. It then flags Append mode, and finally checks through
 * CheckParameterIsLinked that each column parameter is linked.
 */
using System.IO;
using System.Linq;
using LanvaVan.Maths.Commands.Generators;
using LanvaVan.Shared.Properties;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Shared.Commands
{
    public class ExportToExcelSimulator : SimulatorBase
    {
        public ExportToExcelSimulator(ExportToExcelCommand command) : base(command) { }

        /// <summary>
        /// Typed view of the command under validation; the as-cast yields null if ExecCommand is of
        /// another type.
        /// </summary>
        private ExportToExcelCommand ExportToExcelCommand
        {
            get { return ExecCommand as ExportToExcelCommand; }
        }

        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            var filename = ExportToExcelCommand.CommandParameters13[ExportToExcelCommand.FilenameParameter];
            var filepath = MathSignalAsciiWriter.Filepath(ExportToExcelCommand.Foldername, ExportToExcelCommand.Filename);

            // A path equal to the literal parameter name Filename is reported the same way as an
            // empty path.
            if (string.IsNullOrEmpty(filepath) || filepath.Equals(ExportToExcelCommand.FilenameParameter))
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Information,
                    Resources.FileNotSpecified, ExecCommand));
            }
            else if (File.Exists(filepath) && ExportToExcelCommand.FileMode == AsciiFileMode.Overwrite)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Information,
                    string.Format(Resources.FileExistsWillBeOverwritten, filepath), ExecCommand));
            }
            else if (CommandModel.FindAllReferencingCommandParameters(ExportToExcelCommand, filename).Count <= 1)
            {
                try
                {
                    // Path.GetFullPath throws ArgumentException or NotSupportedException for
                    // malformed paths; both are turned into warnings carrying the exception
                    // message, so validation goes on.
                    if (!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(filepath))))
                    {
                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning,
                                                                        Resources.ValidationString_InvalidDirectory, ExportToExcelCommand));
                    }
                }
                catch (System.ArgumentException e)
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, e.Message, ExportToExcelCommand));
                }
                catch (System.NotSupportedException e)
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, e.Message, ExportToExcelCommand));
                }
            }

            // Checked apart from the path chain, so Append is flagged whatever the path result;
            // OnStart always writes a fresh blank workbook.
            if (ExportToExcelCommand.FileMode == AsciiFileMode.Append)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning,
                                                                Resources.ValidationString_InvalidFileMode, ExecCommand));
            }

            // Column messages are numbered from 1, matching the Column N names given by
            // SetNrOfSignals.
            for (var i = 0; i < ExportToExcelCommand.NumberOfSignals; i++)
            {
                CheckParameterIsLinked(ExecCommand.CommandParameters13[ExportToExcelCommand.SignalNames[i]],
                    string.Format("Column {0} not linked.", i + 1), simulatorData, fix);
            }
        }


        /// <summary>
        /// Adds whatever ValidateCommandParameterIsLinked returns, passing fix through unchanged.
        /// </summary>
        private void CheckParameterIsLinked(ICommandParameter cp, string validationString, SimulatedData simulatorData, bool fix)
        {
            var results = ValidateCommandParameterIsLinked(cp, validationString, fix);
            if (results.Any())
            {
                simulatorData.ResultInfoList.AddRange(results);
            }
        }
    }
}
