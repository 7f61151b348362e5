using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Maths.Commands.Generators;
using System.IO;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Shared.Properties;

namespace LanvaVan.Shared.Commands
{
    /// <summary>
    /// Simulator for <see cref="ExportToZViewCommand"/>
    /// </summary>
    public class ExportToZViewSimulator : SimulatorBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExportToZViewSimulator"/> class.
        /// </summary>
        /// <param name="command">The command.</param>
        public ExportToZViewSimulator(ExportToZViewCommand command)
            : base(command)
        { }

        /// <summary>
        /// Typed view of the command this simulator was built with; null if ExecCommand is some
        /// other type, which the constructor's signature rules out for normal use.
        /// </summary>
        private ExportToZViewCommand ExportToZViewCommand
        {
            get { return this.ExecCommand as ExportToZViewCommand; }
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <param name="simulatorData"></param>
        /// <param name="fix"></param>
        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            ExportToZViewCommand cmd = ExportToZViewCommand;
            

            ICommandParameter cp_filename = this.ExportToZViewCommand.CommandParameters13["Filename"];

            // The null-conditional reads let a missing command yield an empty path here, so the
            // first branch reports it instead of throwing.
            string filepath = MathSignalAsciiWriter.Filepath(cmd?.Foldername, cmd?.Filename);

            // empty filepath
            if (String.IsNullOrEmpty(filepath) || filepath.Equals("Filename"))
            {
                // The checks below are an if/else chain: only the first matching condition among
                // missing name, overwrite of an existing file and a standalone directory check is
                // reported.
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resources.FileNotSpecified, this.ExecCommand));
            }
            // if file exists and filemode is overwrite then show only warning
            else if (File.Exists(filepath) && this.ExportToZViewCommand.FileMode == AsciiFileMode.Overwrite)
            {
                // Only a warning: overwriting is what the chosen file mode asks for, so the run
                // may still proceed.
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, string.Format(Resources.FileExistsWillBeOverwritten, filepath), this.ExecCommand));
            }
            // validate if command parameter filename is linked
            // if is not linked then command works standalone and you should validate it
            else if (CommandModel.FindAllReferencingCommandParameters(ExportToZViewCommand, cp_filename).Count <= 1)
            {
                // check the existence of directory                                
                try
                {
                    // GetFullPath resolves a relative name against the current directory before
                    // the folder is tested, so "data.txt" is checked in the working folder.
                    if(!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(filepath))))
                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resources.ValidationString_InvalidDirectory, this.ExportToZViewCommand));

                }
                catch (ArgumentException ex)
                {
                    // Raised by GetFullPath or GetDirectoryName for empty or badly formed paths;
                    // the framework message is shown as an unresolvable result.
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, ex.Message, this.ExportToZViewCommand));
                }
                catch (NotSupportedException ex)
                {
                    // Raised for paths with an unsupported format, such as a colon inside the
                    // name; reported the same way as an argument error.
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, ex.Message, this.ExportToZViewCommand));
                }

            }
            // always check on invalid filemode
            if (this.ExportToZViewCommand.FileMode == AsciiFileMode.Undefined)
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resources.ValidationString_InvalidFileMode, this.ExecCommand));

            // frequency, Z_Real and Z_Imaginary should be linked
            // frequency
            CheckParameterIsLinked(this.ExecCommand.CommandParameters13["Frequency"], "Frequency not linked.", simulatorData, fix);
            // real part of impedance (Z')
            CheckParameterIsLinked(this.ExecCommand.CommandParameters13["H_Real"], "Z\' not linked.", simulatorData, fix);
            // imaginary part of impedance (-Z'')
            CheckParameterIsLinked(this.ExecCommand.CommandParameters13["H_Imaginary"], "-Z\'\' not linked.", simulatorData, fix);
        }

        /// <summary>
        /// Adds the linking results for one parameter; the validation string is the message shown
        /// when the parameter has no link.
        /// </summary>
        private void CheckParameterIsLinked(ICommandParameter cp, string validationString, SimulatedData simulatorData, bool fix)
        {
            var results = this.ValidateCommandParameterIsLinked(cp, validationString, fix);
            if (results.Any())
            {
                simulatorData.ResultInfoList.AddRange(results);
            }
        }

    }
}
