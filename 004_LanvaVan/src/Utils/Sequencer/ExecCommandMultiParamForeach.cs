/*
 * A repeat command that runs its children once per row of a table. Each column is exposed as a
 * dynamic output parameter with the column's name, and before each iteration that row's cells are
 * written into those parameters. Assigning Table rebuilds the parameters and loads the first row
 * into them. With ImportTableAtRuntime set, the table is reloaded at start from a delimited file
 * named by the InOut "Filename" parameter, which is in the parameter list only while the flag is
 * on. Duration estimates replay every row through the parameters and sum the children's estimates.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Drawing.Design;
using LanvaVan.Maths.Commands.Generators;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.General;
using LanvaVan.Utils.Sequencer.Simulation;
using System.Runtime.Serialization;
using System.Collections.Generic;


namespace LanvaVan.Utils.Sequencer
{
    [Serializable, MainParameter("Table", false)]
    public class ExecCommandMultiParamForeach : ExecCommandRepeat2, ISimulatable
    {
        /// <summary>
        /// Starts with a single double column, "Parameter 1", and no rows. The Filename parameter
        /// is created here but only joins the list when ImportTableAtRuntime is turned on.
        /// </summary>
        public ExecCommandMultiParamForeach()
        {
            LocalizedText = ViewDataID = Name = "ExecCommandMultiParamForeach";

            _table = new MultiParamDataTable();
            _table.Columns.Add("Parameter 1", typeof(double));
            _filenameParameter = new CommandParameter(FilenameParameterName, FilenameParameterName, new ParameterObject(""), IParameterDirection.InOut)
            {
                Parent = this
            };

            UpdateCommandParameters();
        }

        [Editor(typeof(Utils.Controls.DataTableEditor), typeof(UITypeEditor))]
        public virtual DataTable Table
        {
            get { return _table; }
            // Only assigning a table rebuilds the parameters; editing cells of the current table
            // in place leaves the parameter values as they are.
            set 
            {
                _table = value; 
                UpdateCommandParameters();
            }
        }

        private DataTable _table;

        /// <summary>
        /// One iteration per row, so an empty table repeats zero times.
        /// </summary>
        public override int NrOfRepeats
        {
            get { return _table.Rows.Count; }
        }

        public DelimiterType Delimiter { get; set; } = DelimiterType.Comma;

        public bool ImportTableAtRuntime
        {
            get { return _importTableAtRuntime; }
            set
            {
                // Acts only on a real change, so the Filename parameter is never added twice or
                // removed when it is absent.
                if (_importTableAtRuntime != value)
                {
                    _importTableAtRuntime = value;
                    if (_importTableAtRuntime)
                        CommandParameters13.Add(_filenameParameter);
                    else
                        CommandParameters13.Remove(_filenameParameter);
                }
            }
        }
        private bool _importTableAtRuntime;
        private CommandParameter _filenameParameter;
        public const string FilenameParameterName = "Filename";

        public string Filename
        {
            get
            {
                return _filenameParameter.ValueAsString;
            }
        }

        public DecimalSeparator Separator { get; set; }

        public int NumberOfRowsToSkip { get; set; }

        /// <summary>
        /// The import runs before base.OnStart, so NrOfRepeats already counts the imported rows
        /// when the repeat begins. A missing file throws and stops the start.
        /// </summary>
        protected override void OnStart(object[] args)
        {
            if (ImportTableAtRuntime)
            {
                var filename = _filenameParameter.ValueAsString;
                if (!File.Exists(filename)) throw new Exception("File " + filename + " for repeat table not found.");

                ImportTable(filename);
            }
            base.OnStart(args);
        }

        /// <summary>
        /// Adds to the base estimate the children's totals once per row, after writing that row's
        /// values into the parameters so children estimate with those values. Rows are walked last
        /// to first, so the parameters end up holding row 0. Example: base 2 with two rows of
        /// children totalling 5 each gives 12.
        /// </summary>
        public override double GetEstimatedDuration()
        {
            var duration = base.GetEstimatedDuration();
            for (var i = _table.Rows.Count - 1; i >= 0; --i)
            {
                foreach (DataColumn dc in _table.Columns)
                {
                    if (dc.DataType.IsEnum) //For Enum columns, convert it from its underlying type
                    {
                        // Enum cells hold the underlying number; Enum.ToObject turns it back into
                        // the enum value.
                        CommandParameters13[dc.ColumnName].Value = Enum.ToObject(dc.DataType, _table.Rows[i][dc]);
                    } else
                    {
                        var dataVal = _table.Rows[i][dc];
                        if (dataVal == DBNull.Value)
                            dataVal = DataColumnDefault(dc.DataType);

                        CommandParameters13[dc.ColumnName].Value = dataVal;
                    }
                }
                duration += Commands.OfType<IExecCommand>().Sum((child) => child.GetTotalEstimatedDuration());
            }
            return duration;
        }

        /// <summary>
        /// The own estimate already includes the children once per row, so it is returned
        /// unchanged.
        /// </summary>
        public override double GetTotalEstimatedDuration()
        {
            return GetEstimatedDuration();
        }

        protected override void StartingIteration(ExecCommandSequence sequence)
        {
            base.StartingIteration(sequence);
            // Maps the repeat counter to a row. Example: with 3 rows, Repeat 2 selects row 0 and
            // Repeat 0 selects row 2.
            var tableQueueIndex = NrOfRepeats - Repeat - 1;
            foreach (DataColumn dc in _table.Columns)
            {
                // Enum columns are converted from their underlying type; empty cells are not
                // replaced.
                var value = _table.Rows[tableQueueIndex][dc];
                if (dc.DataType.IsEnum) //For Enum columns, convert it from its underlying type
                    value = Enum.ToObject(dc.DataType, value);
                CommandParameters13[dc.ColumnName].Value = value;
            }
        }

        public override SimulatorBase GetSimulator()
        {
            return new ExecCommandMultiParamForeachSimulator(this);
        }

        /// <summary>
        /// ExtendedProperties.Add throws for an existing key, so a column can be marked only once.
        /// SetColumnHeader uses the indexer and overwrites instead.
        /// </summary>
        public void SetColumnFixed(string columnName, bool isFixed)
        {
            if (!_table.Columns.Contains(columnName))
                throw new ArgumentException("Column doesn't exist.");

            _table.Columns[columnName].ExtendedProperties.Add("Fixed", isFixed ? "true" : "false");
        }

        public void SetColumnHeader(string columnName, string header)
        {
            if (!_table.Columns.Contains(columnName))
                throw new ArgumentException("Column doesn't exist.");

            _table.Columns[columnName].ExtendedProperties["Header"] = header;
        }

        /// <summary>
        /// Rebuilds the dynamic parameters from the columns. Old parameters are first renamed
        /// through changes (old name to new name). A column whose name matches an existing
        /// parameter keeps that parameter object, and so its links, with Text set to the caption.
        /// Other columns get new output parameters. Parameters whose columns are gone are dropped.
        /// Example: changes {"Parameter 1": "Flow"} with a column named Flow keeps the existing
        /// parameter.
        /// </summary>
        public void UpdateCommandParameters(Dictionary<string, string> changes = null)
        {
            var oldParameters = CommandParameters13.RemoveDynamic(this);

            if (changes != null)
                foreach (var param in oldParameters)
                {
                    if (changes.ContainsKey(param.Name))
                        param.Name = changes[param.Name];
                }

            var newParameters = new CommandParameters13();
            foreach (DataColumn dc in _table.Columns)
            {
                var columnKey = dc.ColumnName;
                if (oldParameters.Contains(columnKey))
                {
                    oldParameters[columnKey].Text = dc.Caption;
                    newParameters.Add(oldParameters[columnKey]);
                }
                else
                {
                    // A new column gets an Out parameter with its own value object and an empty
                    // property name.
                    var p = new CommandParameter(columnKey, "", new ParameterObject(), IParameterDirection.Out) { Text = dc.Caption };
                    newParameters.Add(p);
                }
            }
            CommandParameters13.AddDynamic(this, newParameters);
            UpdateCommandParameterValues();
        }

        public void UpdateCommandParameterValues()
        {
            foreach (DataColumn dc in _table.Columns)
            {
                // With no rows, a non-enum column gets 0 and an enum column gets the enum's first
                // declared value.
                var value = _table.Rows.Count > 0 ? _table.Rows[0][dc] : (object) 0;
                if (dc.DataType.IsEnum) //For Enum columns, convert it from its underlying type
                {
                    if (_table.Rows.Count > 0)
                        value = Enum.ToObject(dc.DataType, _table.Rows[0][dc]);
                    else
                        value = Enum.GetValues(dc.DataType).GetValue(0);
                }
                // Empty cells become the column type's default, so parameters never receive
                // DBNull.
                if (value == DBNull.Value)
                    value = DataColumnDefault(dc.DataType);

                CommandParameters13[dc.ColumnName].Value = value;
            }
        }

        /// <summary>
        /// Example: double gives 0.0, bool gives false, string gives "", and other reference types
        /// give null.
        /// </summary>
        object DataColumnDefault(Type columnType)
        {
            object buf = null;
            if (columnType.IsValueType)
            {
                buf = Activator.CreateInstance(columnType); // create the struct
            }
            else if (columnType == typeof(string))
            {
                buf = String.Empty;
            }
            return buf;
        }

        /// <summary>
        /// A table that comes back as a plain DataTable is copied into a MultiParamDataTable by
        /// Merge, which carries over schema and rows. The Table setter then rebuilds the
        /// parameters. A stream without a filename parameter gets a new one.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            if (Table.GetType() != typeof(MultiParamDataTable))
            {
                var newTable = new MultiParamDataTable();
                newTable.Merge(Table);
                Table = newTable;
            }
            if (_filenameParameter == null)
            {
                _filenameParameter = new CommandParameter(FilenameParameterName, FilenameParameterName, new ParameterObject(""), IParameterDirection.InOut)
                {
                    Parent = this
                };
            }
        }

        public void ImportTable(string filename)
        {
            // The delimiter and decimal separator settings are translated by the signal reader
            // helpers. NumberOfRowsToSkip rows are skipped before the data is read.
            var delimiter = MathSignalAsciiReader.DelimiterTypeToCharacter(Delimiter);
            var IFormatProvider = MathSignalAsciiReader.DecimalSeparatorToFormatProvider(Separator);

            List<string> headerList;
            List<List<object>> columns;
            ImportCsvHelper.Import(filename, NumberOfRowsToSkip, delimiter, out headerList, out columns, IFormatProvider);
            ApplyTable(headerList, columns);
        }

        /// <summary>
        /// Builds the new table column by column from the imported lists. Each column's type is
        /// that of its first value, and the row count is the first column's length. Every column
        /// needs at least one value and as many rows as the first column.
        /// </summary>
        void ApplyTable(List<string> headerList, List<List<object>> columns)
        {
            var dt = new MultiParamDataTable();
            for (var hI = 0; hI < headerList.Count; hI++)
            {
                var columnType = columns[hI].First().GetType();
                dt.Columns.Add(headerList[hI], columnType);
            }
            var rowCount = columns.First().Count;
            for (var rowI = 0; rowI < rowCount; rowI++)
            {
                var row = dt.NewRow();
                for (var cI = 0; cI < headerList.Count; cI++)
                {
                    var value = columns[cI][rowI];
                    row[headerList[cI]] = value;
                }

                dt.Rows.Add(row);
            }

            var updatedParams = CommandParameters13.GetDynamic(this);
            // When the column count is unchanged, the existing parameters are renamed by position
            // to the new headers. The rebuild triggered by assigning Table then reuses them by
            // name and keeps their links. Example: parameters "Parameter 1" and "Parameter 2" with
            // headers "Flow" and "Temp" become Flow and Temp.
            if (updatedParams.Count == dt.Columns.Count)
            {
                for (var i = 0; i < dt.Columns.Count; i++)
                {
                    var columnName = dt.Columns[i].ColumnName;
                    updatedParams[i].Name = columnName;
                    updatedParams[i].Text = dt.Columns[i].Caption;
                }
            }

            Table = dt;
        }
    }
}
