/*
 * Loads a frequency-response file into output lists for the sequencer. When the command starts,
 * OnStart checks that Filename names an existing file. It then asks
 * SignalGenerator.GetFraDataFromFile for frequencies, complex impedances and scan numbers, and
 * splits each impedance into real, imaginary, modulus, argument and phase lists. Every value lives
 * in the CommandParameters13 collection, which the properties read and write. A missing file is
 * reported through ResultInfo instead of being thrown. OnDeserialized brings a deserialized
 * instance back to the Filename flag, result list and Scan parameter that the constructor sets up.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.Serialization;
using LanvaVan.Maths.Commands;
using LanvaVan.Maths.Generators;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Properties;
using ResultLevel = LanvaVan.Utils.Sequencer.ResultInfo.ResultLevel;

namespace LanvaVan.Maths.Commands.Generators
{
        /// <summary>
        /// Reads in frequencies and the appretated signal response (complex impedance) from the specified file.
        /// </summary>
        [Serializable, MainParameter("Filename", "Filename", false)]
        public class FraSignalReader : ExecCommandBase, IResultInfoSupport
        {
            #region Constructor
            /// <summary>
            /// Initializes a new instance of the <see cref="FraSignalReader"/> class.
            /// </summary>
            public FraSignalReader()
            {
                Name = "FraSignalReader";
                ViewDataID = Name;

                // Filename must be added first and Frequency second, because their properties
                // index the collection by ParameterIndices positions 0 and 1; the later outputs
                // are looked up by name instead. Filename carries the Result flag, which
                // OnDeserialized also enforces.
                CommandParameters13.Add(new CommandParameter("Filename", "Filename", new ParameterObject("Filename"),
                    ParameterType.Result));
                CommandParameters13.Add(new CommandParameter("Frequency", "Frequency",
                    new ParameterObject(new List<double>()),
                    IParameterDirection.Out, ParameterType.Signal));
                CommandParameters13.Add(new CommandParameter("H_Real", "H_Real", new ParameterObject(new List<double>()),
                    IParameterDirection.Out, "", ParameterType.Signal));
                CommandParameters13.Add(new CommandParameter("H_Imaginary", "H_Imaginary",
                    new ParameterObject(new List<double>()),
                    IParameterDirection.Out, "", ParameterType.Signal));
                CommandParameters13.Add(new CommandParameter("H_Modulus",
                    "H_Modulus", new ParameterObject(new List<double>()),
                    IParameterDirection.Out, "", ParameterType.Signal));
                // H_Argument is the only output registered with ParameterType.None instead of
                // ParameterType.Signal.
                CommandParameters13.Add(new CommandParameter("H_Argument",
                    "H_Argument", new ParameterObject(new List<double>()),
                    IParameterDirection.Out, "", ParameterType.None));
                CommandParameters13.Add(new CommandParameter("H_Phase", "H_Phase",
                    new ParameterObject(new List<double>()),
                    IParameterDirection.Out, "", ParameterType.Signal));

                CommandParameters13.Add(new CommandParameter("Scan", "Scan",
                    new ParameterObject(new List<int>()),
                    IParameterDirection.Out, "", ParameterType.Signal));
                // SetParent links each parameter added above back to this command; a parameter
                // added later, as in OnDeserialized, needs its Parent set directly.
                CommandParameters13.SetParent(this);
            }
            #endregion

            #region Private members

            /// <summary>
            /// Positions in CommandParameters13 used by the properties that read by index: Filename
            /// is 0 and Frequencies is 1.
            /// </summary>
            private enum ParameterIndices
            {
                Filename,
                Frequencies,
                Impedances
            }

            /// <summary>
            /// Parameter names
            /// </summary>
            public class ParameterNames
            {
                /// <summary>
                /// These strings must equal the names passed to the CommandParameter constructors,
                /// since the H_* and Scan properties and OnDeserialized look parameters up by them.
                /// </summary>
                public const string Filename = "Filename";
                public const string Frequency = "Frequency";
                public const string H_Real = "H_Real";
                public const string H_Imaginary = "H_Imaginary";
                public const string H_Argument = "H_Argument";
                public const string H_Modulus = "H_Modulus";
                public const string H_Phase = "H_Phase";
                public const string Scan = "Scan";
            }
            #endregion

            #region Overridden methods

            /// <summary>
            /// Called when starts.
            /// </summary>
            /// <param name="args">The args.</param>
            protected override void OnStart(object[] args)
            {
                // Both an empty name and a path that does not exist add one Error entry and leave
                // every output as it was, yet base.OnStart still runs afterwards.
                if (string.IsNullOrEmpty(Filename) || !System.IO.File.Exists(Filename))
                {
                    var message = string.Format(Resource.FileDoesNotExistSpecified, Filename);
                    ResultInfo.Add(new ResultInfo(ResultLevel.Error, message, this));
                }
                else
                {
                    List<double> frequencies;
                    List<Complex> impedances;
                    List<int> scanNumbers;
                    // The reader fills all three lists through out parameters; Frequency and Scan
                    // take their lists as returned, while the impedances are broken up below.
                    SignalGenerator.GetFraDataFromFile(Filename, out frequencies, out impedances, out scanNumbers);
                    Frequency = frequencies;
                    // Fresh lists are assigned before the loop, so values from an earlier run are
                    // replaced rather than appended to.
                    H_Real = new List<double>();
                    H_Imaginary = new List<double>();
                    H_Modulus = new List<double>();
                    H_Argument = new List<double>();
                    H_Phase = new List<double>();
                    // Each impedance adds one entry to each of the five lists in the same order,
                    // so index i in H_Real, H_Imaginary, H_Modulus, H_Argument and H_Phase
                    // describes the same sample; an empty impedance list leaves five empty lists.
                    foreach (var impedance in impedances)
                    {
                        H_Real.Add(impedance.Re);
                        H_Imaginary.Add(impedance.Imaginary);
                        H_Modulus.Add(impedance.Modulus);
                        H_Argument.Add(impedance.GetArgument());
                        H_Phase.Add(impedance.Phase);
                    }
                    Scan = scanNumbers;
                }
                // Reached on both the success and the error path, after any outputs have been set.
                base.OnStart(args);
            }
            #endregion
        
            #region Parameters

            /// <summary>
            /// Filename.
            /// </summary>
            [Description("Filename.")]
            [Category("Configuration")]
            [Editor(typeof(FileSelectionEditor), typeof(UITypeEditor))]
            public string Filename
            {
                // Stored as a string in the parameter at position 0.
                get { return CommandParameters13[(int)ParameterIndices.Filename].Parameter.ValueAsString; }
                set { CommandParameters13[(int)ParameterIndices.Filename].Parameter.ValueAsString = value; }
            }

            /// <summary>
            /// Frequencies.
            /// </summary>
            [Description("Frequencies.")]
            [Category("Data")]
            public List<double> Frequency
            {
                get
                {
                    return CommandParameters13[(int)ParameterIndices.Frequencies].Parameter.Value as List<double>;
                }
                set { CommandParameters13[(int)ParameterIndices.Frequencies].Parameter.Value = value; }
            }

            [Category("Data")]
            public List<double> H_Real
            {
                get
                {
                    // The H_* and Scan properties find their parameter by name, so their position
                    // in the collection does not matter, and a stored value of another type reads
                    // back as null through the as cast.
                    return CommandParameters13[ParameterNames.H_Real].Value as List<double>;
                }
                set { CommandParameters13[ParameterNames.H_Real].Value = value; }
            }

            [Category("Data")]
            public List<double> H_Imaginary
            {
                get
                {
                    return CommandParameters13[ParameterNames.H_Imaginary].Value as List<double>;
                }
                set { CommandParameters13[ParameterNames.H_Imaginary].Value = value; }
            }

            [Category("Data")]
            public List<double> H_Modulus
            {
                get
                {
                    return CommandParameters13[ParameterNames.H_Modulus].Value as List<double>;
                }
                set { CommandParameters13[ParameterNames.H_Modulus].Value = value; }
            }

            [Category("Data")]
            public List<double> H_Argument
            {
                get
                {
                    return CommandParameters13[ParameterNames.H_Argument].Value as List<double>;
                }
                set { CommandParameters13[ParameterNames.H_Argument].Value = value; }
            }

            [Category("Data")]
            public List<double> H_Phase
            {
                get
                {
                    return CommandParameters13[ParameterNames.H_Phase].Value as List<double>;
                }
                set { CommandParameters13[ParameterNames.H_Phase].Value = value; }
            }

            [Category("Data")]
            public List<int> Scan
            {
                get
                {
                    return CommandParameters13[ParameterNames.Scan].Value as List<int>;
                }
                set { CommandParameters13[ParameterNames.Scan].Value = value; }
            }
            #endregion

            #region Properties

            /// <summary>
            /// Gets the type.
            /// </summary>
            public override EnumCommandType Type
            {
                get { return EnumCommandType.Math; }
            }
            #endregion

            /// <summary>
            /// Gets the simulator.
            /// </summary>
            /// <returns></returns>
            public override SimulatorBase GetSimulator()
            {
                // The simulator is given the current file name and the Warning level, whereas
                // OnStart records a missing file at run time as an Error.
                return new FilenameSimulator(this, Filename, ResultLevel.Warning);
            }

            /// <summary>
            /// Collects the messages OnStart produces and exposes them through IResultInfoSupport.
            /// </summary>
            public List<ResultInfo> ResultInfo { get { return _resultInfo; } }

            private List<ResultInfo> _resultInfo = new List<ResultInfo>();

            [OnDeserialized]
            void OnDeserialized(StreamingContext context)
            {
                // Brings a deserialized instance in line with what the constructor builds.
                var filenameParameter = CommandParameters13[ParameterNames.Filename];
                if (filenameParameter != null)
                {
                    // The Result flag is OR-ed in, so any other flags the stored parameter carries
                    // are kept.
                    if (!filenameParameter.ParameterType.HasFlag(ParameterType.Result))
                    {
                        filenameParameter.ParameterType |= ParameterType.Result;
                    }
                }

                // A stream without this field leaves it null, since formatters that skip the
                // constructor also skip the field initializer.
                if (_resultInfo == null)
                {
                    _resultInfo = new List<ResultInfo>();
                }

                // Adds a Scan output with the constructor's settings when the stored collection
                // lacks one; Parent is set directly because SetParent is not called here.
                if (!CommandParameters13.Contains(ParameterNames.Scan))
                {
                    CommandParameters13.Add(new CommandParameter("Scan", "Scan",
                        new ParameterObject(new List<int>()),
                        IParameterDirection.Out, "", ParameterType.Signal));
                    CommandParameters13[ParameterNames.Scan].Parent = this;
                }
            }
    }
}
