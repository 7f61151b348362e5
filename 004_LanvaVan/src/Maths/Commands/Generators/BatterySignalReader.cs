/*
 * Loads time, voltage, current and charge samples from a binary file when a sequencer command
 * starts, and exposes them as output signal parameters. The constructor registers a filename
 * parameter and four signal parameters in CommandParameters13. The public properties read and
 * write those parameter values rather than fields of their own. At start, OnStart checks that the
 * file exists: if it does not, an Error goes into ResultInfo; otherwise LoadBinaryBatteryFile
 * reads the records and appends them to the four lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using LanvaVan.Properties;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Maths.Commands.Generators
{
    /// <summary>
    /// Reads battery signals from a binary file.
    /// </summary>
    [Serializable]
    [MainParameter(ParameterNames.Filename, ParameterNames.Filename, false)]
    public class BatterySignalReader : ExecCommandBase, IResultInfoSupport
    {
        /// <summary>
        /// Parameters names
        /// </summary>
        public class ParameterNames
        {
            /// <summary>
            /// Parameters name
            /// </summary>
            public const string Filename = "Filename";

            /// <summary>
            /// Parameter name
            /// </summary>
            public const string Time = "Time";

            /// <summary>
            /// Parameter name
            /// </summary>
            public const string Voltage = "Voltage";

            /// <summary>
            /// Parameter name
            /// </summary>
            public const string Current = "Current";

            /// <summary>
            /// Parameter name
            /// </summary>
            public const string Charge = "Charge";
        }

        /// <summary>
        /// List of errors and warning discovered when running.
        /// </summary>
        public List<ResultInfo> ResultInfo { get; } = new List<ResultInfo>();

        /// <summary>
        /// Create an instance.
        /// </summary>
        public BatterySignalReader()
        {
            // Name and ViewDataID share the same string.
            Name = "BatterySignalReader";
            ViewDataID = Name;

            // The filename is registered as a Result-type parameter. The four signal parameters
            // below are Out signals, each starting as an empty List<double> that
            // LoadBinaryBatteryFile later appends to.
            CommandParameters13.Add(new CommandParameter(ParameterNames.Filename, ParameterNames.Filename,
                                                       new ParameterObject(ParameterNames.Filename),
                                                       ParameterType.Result));

            CommandParameters13.Add(new CommandParameter(ParameterNames.Time, ParameterNames.Time,
                                                       new ParameterObject(new List<double>()),
                                                       IParameterDirection.Out,
                                                       ParameterType.Signal));

            CommandParameters13.Add(new CommandParameter(ParameterNames.Voltage, ParameterNames.Voltage,
                                                       new ParameterObject(new List<double>()),
                                                       IParameterDirection.Out,
                                                       ParameterType.Signal));

            CommandParameters13.Add(new CommandParameter(ParameterNames.Current, ParameterNames.Current,
                                                       new ParameterObject(new List<double>()),
                                                       IParameterDirection.Out,
                                                       ParameterType.Signal));

            CommandParameters13.Add(new CommandParameter(ParameterNames.Charge, ParameterNames.Charge,
                                                       new ParameterObject(new List<double>()),
                                                       IParameterDirection.Out,
                                                       ParameterType.Signal));

            // Called only after all five parameters have been added.
            CommandParameters13.SetParent(this);
        }

        /// <summary>
        /// Gets or sets the name of the file with write/read data
        /// </summary>
        [Description("Filename.")]
        [Category("Configuration")]
        [Editor(typeof(FileSelectionEditor), typeof(UITypeEditor))]
        public string Filename
        {
            // Filename and the signal properties below keep no state of their own: each reads and
            // writes the value stored in CommandParameters13 under its ParameterNames key.
            get { return CommandParameters13[ParameterNames.Filename].Parameter.ValueAsString; }
            set { CommandParameters13[ParameterNames.Filename].Parameter.ValueAsString = value; }
        }

        [Description("Time.")]
        [Category("Data")]
        public List<double> Time
        {
            // The `as` cast returns null when the stored value is anything other than a
            // List<double>.
            get { return CommandParameters13[ParameterNames.Time].Parameter.Value as List<double>; }
            set { CommandParameters13[ParameterNames.Time].Parameter.Value = value; }
        }

        [Description("Voltage.")]
        [Category("Data")]
        public List<double> Voltage
        {
            get { return CommandParameters13[ParameterNames.Voltage].Parameter.Value as List<double>; }
            set { CommandParameters13[ParameterNames.Voltage].Parameter.Value = value; }
        }

        [Description("Current.")]
        [Category("Data")]
        public List<double> Current
        {
            get { return CommandParameters13[ParameterNames.Current].Parameter.Value as List<double>; }
            set { CommandParameters13[ParameterNames.Current].Parameter.Value = value; }
        }

        [Description("Charge.")]
        [Category("Data")]
        public List<double> Charge
        {
            get { return CommandParameters13[ParameterNames.Charge].Parameter.Value as List<double>; }
            set { CommandParameters13[ParameterNames.Charge].Parameter.Value = value; }
        }

        /// <summary>
        /// Gets the type of the command.
        /// </summary>
        public override EnumCommandType Type
        {
            get { return EnumCommandType.Math; }
        }

        /// <summary>
        /// Return the simulator used to verify the script.
        /// </summary>
        /// <returns>Simulator instance</returns>
        public override SimulatorBase GetSimulator()
        {
            // The simulator receives the current Filename at Warning level, while OnStart reports
            // a missing file at Error level.
            return new FilenameSimulator(this, Filename, LanvaVan.Utils.Sequencer.ResultInfo.ResultLevel.Warning);
        }

        /// <summary>
        /// Verify filename.
        /// </summary>
        /// <param name="args">Additional arguments</param>
        protected override void OnStart(object[] args)
        {
            // Null, empty and nonexistent paths all take this branch: one Error entry is added and
            // nothing is loaded.
            if (string.IsNullOrEmpty(Filename) || !System.IO.File.Exists(Filename))
            {
                string reason = string.Format(Resource.FileDoesNotExistSpecified, Filename);
                ResultInfo.Add(new ResultInfo(LanvaVan.Utils.Sequencer.ResultInfo.ResultLevel.Error, reason, this));
            }
            else
            {
                LoadBinaryBatteryFile(Filename);
            }
            // base.OnStart runs on both branches, but only after loading has finished; an
            // exception thrown by LoadBinaryBatteryFile leaves OnStart before this call.
            base.OnStart(args);
        }

        private void LoadBinaryBatteryFile(string filePath)
        {
            const int Version1SignalCount = 4; //time, voltage, current, charge

            int formatVersion;
            long rest;
            // The layout is an Int32 format version followed by records of four doubles in the
            // order time, voltage, current, charge. Values are appended to whatever the four lists
            // already hold.
            using (var reader = new System.IO.BinaryReader(new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read)))
            {
                formatVersion = reader.ReadInt32();
                if (formatVersion != 1)
                {
                    throw new InvalidOperationException("Cannot load data, Format version does not match for binary file " + filePath);
                }
                // rest counts the whole doubles after the version int, and integer division drops
                // any remainder shorter than 8 bytes. Example: a 68-byte file gives (68 - 4) / 8 =
                // 8 doubles, which is two records. A 44-byte file gives 5 doubles, and since 5 % 4
                // = 1 the check below throws.
                rest = (reader.BaseStream.Length - sizeof(int)) / sizeof(double);
                if (rest % Version1SignalCount != 0)
                {
                    throw new InvalidOperationException("Cannot load data, incomplete record for binary file " + filePath);
                }
                // Each pass consumes one record and lowers rest by four, so the loop ends exactly
                // at zero.
                while (rest > 0)
                {
                    Time.Add(reader.ReadDouble());
                    Voltage.Add(reader.ReadDouble());
                    Current.Add(reader.ReadDouble());
                    Charge.Add(reader.ReadDouble());
                    rest -= Version1SignalCount;
                }
            }
        }
    }
}
