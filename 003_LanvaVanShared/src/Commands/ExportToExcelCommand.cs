/*
 * Exports a variable number of list-valued input columns to an Excel workbook when the command
 * runs in a sequence. The constructor registers the fixed configuration parameters and then sets
 * NumberOfSignals. Setting it rebuilds the dynamic column parameters and keeps _signalNames
 * aligned with them by index. At start, OnStart resolves the target path, overwrites it with an
 * embedded blank workbook, and hands the column names and the rows from GetDataAsRows to the Excel
 * exporter. Design-time checks come from ExportToExcelSimulator through GetSimulator, and
 * OnDeserialized adds the folder parameter when a stored command lacks it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using LanvaVan.Maths.Commands.Generators;
using LanvaVan.Shared.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.General;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Shared.Commands
{

    [Serializable]
    public class ExportToExcelCommand : ExecCommandBase, IResultInfoSupport
    {
        /// <summary>
        /// Names of the fixed parameters; the properties below, OnDeserialized and the simulator
        /// look the parameters up in CommandParameters13 by these strings.
        /// </summary>
        public const string FilenameParameter = "Filename";
        public const string FoldernameParameter = "Foldername";
        public const string FileModeParameter = "FileMode";
        public const string NumberOfSignalsParameter = "NumberOfSignals";
        public const string WriteColumnHeadersParameter = "WriteColumnHeaders";

        /// <summary>
        /// Column names, one per dynamic signal parameter and in the same order. Each name is also
        /// the key of its parameter in CommandParameters13, and GetDataAsRows and the simulator
        /// index this list from 0 to NumberOfSignals - 1.
        /// </summary>
        protected List<string> _signalNames;

        private readonly List<ResultInfo> _resultInfo;

        public ExportToExcelCommand()
        {
            _resultInfo = new List<ResultInfo>();
            LocalizedText = ViewDataID = Name = "ExportToExcelCommand";

            CommandParameters13.Add(new CommandParameter(FilenameParameter, FilenameParameter,
                                                        new ParameterObject(string.Empty),
                                                        IParameterDirection.In, ParameterType.None));

            CommandParameters13.Add(new CommandParameter(FoldernameParameter, FoldernameParameter,
                                                        new ParameterObject(string.Empty),
                                                        IParameterDirection.In, ParameterType.None));

            CommandParameters13.Add(new CommandParameter(FileModeParameter, FileModeParameter,
                                                        new ParameterObject(AsciiFileMode.Overwrite),
                                                        IParameterDirection.In, ParameterType.None));

            CommandParameters13.Add(new CommandParameter(WriteColumnHeadersParameter, WriteColumnHeadersParameter,
                                                         new ParameterObject(true), IParameterDirection.In,
                                                         ParameterType.None));

            // Stored as 0 at first, so the constructor's later NumberOfSignals = 2 makes
            // SetNrOfSignals count up from no columns.
            CommandParameters13.Add(new CommandParameter(NumberOfSignalsParameter, NumberOfSignalsParameter,
                                                         new ParameterObject(0), IParameterDirection.In, ParameterType.None));

            CommandParameters13.SetParent(this);

            // Must exist before NumberOfSignals is set, because SetNrOfSignals appends the column
            // names to it; going from the stored 0 to 2 adds Column 1 and Column 2.
            _signalNames = new List<string>();
            NumberOfSignals = 2;
        }
        #region properties
        /// <summary>
        /// Filename of the export.
        /// </summary>
        [Description("Filename of the export.")]
        [Category("Configuration")]
        public string Filename
        {
            get { return CommandParameters13[FilenameParameter].Parameter.ValueAsString; }
            set { CommandParameters13[FilenameParameter].Parameter.ValueAsString = value; }
        }

        /// <summary>
        /// Foldername of the export.
        /// </summary>
        [Description("Foldername of the export.")]
        [Category("Configuration")]
        public string Foldername
        {
            get { return CommandParameters13[FoldernameParameter].Parameter.ValueAsString; }
            set { CommandParameters13[FoldernameParameter].Parameter.ValueAsString = value; }
        }

        /// <summary>
        /// File mode
        /// </summary>
        [Description("File mode")]
        [Category("Configuration")]
        public AsciiFileMode FileMode
        {
            get { return (AsciiFileMode)CommandParameters13[FileModeParameter].Parameter.Value; }
            set { CommandParameters13[FileModeParameter].Parameter.Value = value; }
        }

        /// <summary>
        /// The setter swaps the list without touching the dynamic parameters, so a new list must
        /// hold the same names in the same order for the lookups in GetDataAsRows and the simulator
        /// to find them.
        /// </summary>
        public List<string> SignalNames
        {
            get { return _signalNames; }
            set { _signalNames = value; }
        }

        /// <summary>
        /// Whether column headers should be written to the file or not.
        /// </summary>
        [Description("Whether column headers should be written to the file or not.")]
        [Category("Configuration")]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool WriteColumnHeaders
        {
            get { return CommandParameters13[WriteColumnHeadersParameter].ValueAsBoolean; }
            set { CommandParameters13[WriteColumnHeadersParameter].Value = value; }
        }

        [Description("Number of columns")]
        [Category("Data")]
        public int NumberOfSignals
        {
            get { return (int)CommandParameters13[NumberOfSignalsParameter].Parameter.Value; }
            set
            {
                // Values below 2 are ignored without an error, leaving the column count and
                // parameters unchanged.
                if (value < 2)
                {
                    return;
                }

                // Must run before the new value is stored, since SetNrOfSignals reads the current
                // NumberOfSignals as the old count.
                SetNrOfSignals(value);

                CommandParameters13[NumberOfSignalsParameter].Parameter.Value = value;
            }
        }
        #endregion
        #region Commmand methods
        /// <summary>
        /// Sets the number of (dynamic) command parameters of this command
        /// </summary>
        /// <param name="newCount"></param>
        private void SetNrOfSignals(int newCount)
        {
            // Current amount
            var count = NumberOfSignals;
            
            // Removes all dynamic parameters
            CommandParameters13 cmdParameters = CommandParameters13.RemoveDynamic(this);
            
            // Remove parameters if too many
            for (; count > newCount; count--)
            {
                // Trims from the end so the remaining entries keep their positions: going from 4
                // to 2 removes index 3 and then index 2 from both the parameter set and
                // _signalNames, leaving Column 1 and Column 2.
                cmdParameters.RemoveAt(count - 1);
                _signalNames.RemoveAt(count - 1);
            }

            // Add new parameters if too few
            for (; count < newCount; count++)
            {
                // New columns are numbered from 1, so going from 2 to 3 adds Column 3; the name
                // doubles as the key of the list parameter created next, which starts as an empty
                // list of doubles.
                _signalNames.Add(string.Format("Column {0}", count + 1));
                cmdParameters.Add(new CommandParameter(_signalNames.Last(), string.Empty,
                    new ParameterObject(new List<double>()), IParameterDirection.In, ParameterType.List) {CopyUnitWhenLinking = true});
            }
            // Reattaches the edited dynamic set to the command after the adds and removals.
            CommandParameters13.AddDynamic(this, cmdParameters);
        }

        /// <summary>
        /// Output, not None: a sequence runs no command of type None (it only expands its children).
        /// </summary>
        public override EnumCommandType Type
        {
            get
            {
                return EnumCommandType.Output;
            }
        }

        protected override void OnStart(object[] args)
        {
            base.OnStart(args);

            // Folder and file name are combined into one path; in Unique mode the path is passed
            // through FilePath.CreateUniqueFileName before the blank workbook is written to it.
            var fullpath = MathSignalAsciiWriter.Filepath(Foldername, Filename);

            if (FileMode == AsciiFileMode.Unique)
                fullpath = FilePath.CreateUniqueFileName(fullpath);

            // Make sure its an empty Excel file
            File.WriteAllBytes(fullpath, Resources.blankExcel);

            var data = GetDataAsRows();
            // The blank workbook written just before replaces any existing file in every mode,
            // including Append. The column names are passed together with the WriteColumnHeaders
            // flag and the row data.
            Excel.ExportExcel(fullpath, WriteColumnHeaders, SignalNames.Cast<object>().ToList(), data);

        }

        /// <summary>
        /// Turns the column lists into rows of width NumberOfSignals: a first pass finds the
        /// longest list, and a second copies element j of each column into row j. Shorter columns
        /// and values that are not an IList are padded with empty strings. For example, columns of
        /// 3 and 1 values give 3 rows, the last two holding an empty string in column 2. If every
        /// column is empty, no rows are returned.
        /// </summary>
        private List<object[]> GetDataAsRows()
        {
            var excelData = new List<object[]>();
            var maxLength = 0;
            for (int i = 0; i < NumberOfSignals; i++)
            {
                var values = CommandParameters13[_signalNames[i]].Parameter.Value as IList;
                if ((values != null) && (values.Count > maxLength))
                {
                    maxLength = values.Count;
                }
            }
            for (int j = 0; j < maxLength; j++)
            {
                var row = new Object[NumberOfSignals];
                for (int i = 0; i < NumberOfSignals; i++)
                {
                    var values = CommandParameters13[_signalNames[i]].Parameter.Value as IList;
                    if (values != null && j < values.Count)
                    {
                        row[i] = values[j];
                    }
                    else
                    {
                        row[i] = string.Empty;
                    }
                }
                excelData.Add(row);
            }
            return excelData;
        }

        public override SimulatorBase GetSimulator()
        {
            return new ExportToExcelSimulator(this);
        }
        /// <summary>
        /// Created once in the constructor and returned by reference, so callers add to the same
        /// list.
        /// </summary>
        public List<ResultInfo> ResultInfo
        {
            get { return _resultInfo; }
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Runs after deserialization. A command that already has Foldername is left as is;
            // otherwise the parameter is added and its value is reset to an empty string through
            // the property. Its parent is set by hand because the constructor's SetParent call
            // does not run on deserialization.
            if (CommandParameters13.Contains(FoldernameParameter))
                return;

            CommandParameters13.Add(new CommandParameter(FoldernameParameter, FoldernameParameter,
                                                         new ParameterObject(AsciiFileMode.Overwrite),
                                                         IParameterDirection.In, ParameterType.None));

            Foldername = "";
            CommandParameters13[FoldernameParameter].Parent = this;
        }


        #endregion

    }
}
