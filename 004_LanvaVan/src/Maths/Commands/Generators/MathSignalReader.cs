/*
 * Loads measurement signals from data files into a command's output parameters, and picks signal
 * names, units and plot titles from the file extension and from a companion info file. Setting
 * Filename runs OnFilenameChanged, which rebuilds the dynamic parameters; ReadSignals then fills
 * them, either through the base ASCII reader or, for ".bcw" files, through
 * Gpes2NovaRawDataConverter. For ".bcw" files GetSimulator returns a Gpes2NovaSimulator. Its
 * Validate checks that sibling files exist, and its PostValidate reports the converter's outcome.
 * The simulator reads both kinds of state from the Gpes2NovaValidator held by the reader, so
 * PostValidate expects ReadSignalsFromGpesFiles to have stored a validator first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using LanvaVan.Renteria;
using LanvaVan.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Maths.Commands.Generators
{
    [Serializable]
    [MainParameter("Filename", "Filename", false)]
    public class MathSignalReader : MathSignalAsciiReader
    {
        /// <summary>
        /// Not serialized, so after deserialization this is null until OnFilenameChanged handles a
        /// ".bcw" file or ReadSignalsFromGpesFiles runs.
        /// </summary>
        [NonSerialized] private Gpes2NovaValidator _gpes2NovaValidator;

        /// <summary>
        /// Hidden from the property grid and set only inside this class; the simulator reads it
        /// through the ExecCommand cast.
        /// </summary>
        [Browsable(false)]
        public Gpes2NovaValidator Gpes2NovaValidator
        {
            get { return _gpes2NovaValidator; }
            private set { _gpes2NovaValidator = value; }
        }

        public MathSignalReader()
        {
            // The same literal serves as both the view identifier and the command name.
            ViewDataID = Name = "MathSignalReader";
        }

        [Description("Column delimiter")]
        [Category("Configuration")]
        [Browsable(false)]
        public override DelimiterType Delimiter
        {
            get { return base.Delimiter; }
            set { }
        }

        [Description("Decimal separator")]
        [Category("Configuration")]
        public override DecimalSeparator DecimalSeparator
        {
            get { return base.DecimalSeparator; }
            set { }
        }

        /// <summary>
        /// Only files with these extensions get a companion info file lookup and relabelled
        /// parameters in OnFilenameChanged; other files keep the base parameters.
        /// </summary>
        public static readonly string[] SupportedExtensions = {
                                                                  ".oew", ".ocw", ".oxw", ".odw", ".ofw", ".onw", ".opw",
                                                                  ".bcw"
                                                              };

        /// <summary>
        /// The converter's signals go, in order, into the parameters named by _signalNames, so it
        /// must not yield more signals than there are names. The scan numbers go into the
        /// ScanNumber parameter that OnFilenameChanged adds for ".bcw" files.
        /// </summary>
        public void ReadSignalsFromGpesFiles()
        {
            var gpes2NovaRawDataConverter = new Gpes2NovaRawDataConverter(Filename);
            gpes2NovaRawDataConverter.Convert();
            var index = 0;
            foreach (var signal in gpes2NovaRawDataConverter.Signals)
            {
                CommandParameters13[_signalNames[index++]].Parameter.Value = signal;
            }
            CommandParameters13[SystemSignal.ScanNumber.ToString()].Parameter.Value =
                gpes2NovaRawDataConverter.ScanNumbers;
            // This replaces the validator built in OnFilenameChanged, so CvExt is back to None
            // afterwards. When the converter reports no second signal, that check counts as
            // passed, so PostValidate gives no second-signal warning.
            Gpes2NovaValidator = new Gpes2NovaValidator
                                     {
                                         Gpes2NovaValidated = gpes2NovaRawDataConverter.Validated,
                                         Gpes2NovaSecondSignalValidated = gpes2NovaRawDataConverter.SecondSignal
                                                                              ? gpes2NovaRawDataConverter.
                                                                                    SecondSignalValidated
                                                                              : true,
                                         CurrentIntegration = gpes2NovaRawDataConverter.IsCurrentIntegration
                                     };
        }

        protected override void ReadSignals()
        {
            // The extension comparison ignores case, so ".BCW" also takes the converter path.
            if (Path.GetExtension(Filename).ToLowerInvariant() == ".bcw")
            {
                ReadSignalsFromGpesFiles();
            }
            else
            {
                base.ReadSignals();
            }
        }

        /// <summary>
        /// Orders the first two parameters by info lines at indices 2 and 34. A "1" at index 2 and
        /// a "2" at index 34 put current first and potential second, with an "E vs i" plot. Any
        /// other values, or a null input, give potential first and an "i vs E" plot. SignalNames
        /// stays in step with each parameter name.
        /// </summary>
        private void ApplyVoltCurrentLabels(string[] input, CommandParameters13 dynamic,
                                            ICommand plot)
        {
            if (input != null && input[2] == "1"
                && input[34] == "2")
            {
                dynamic[0].Text = Resource.CalcCurrent;
                dynamic[0].Unit = "A";
                SignalNames[0] = dynamic[0].Name = "EI_0.CalcCurrent";

                dynamic[1].Text = Resource.CalcPotential;
                dynamic[1].Unit = "V";
                SignalNames[1] = dynamic[1].Name = "EI_0.CalcPotential";

                if (plot != null)
                {
                    plot.ViewDataID = "PlotsEvsI";
                    plot.Text = "E vs i";
                }
            }
            else
            {
                dynamic[0].Text = Resource.CalcPotential;
                dynamic[0].Unit = "V";
                SignalNames[0] = dynamic[0].Name = "EI_0.CalcPotential";

                dynamic[1].Text = Resource.CalcCurrent;
                dynamic[1].Unit = "A";
                SignalNames[1] = dynamic[1].Name = "EI_0.CalcCurrent";

                if (plot != null)
                {
                    plot.ViewDataID = "PlotsIvsE";
                    plot.Text = "i vs E";
                }
            }
        }

        protected override void OnFilenameChanged()
        {
            // The base class handles the filename change before the parameters are rebuilt here.
            base.OnFilenameChanged();
            var extension = Path.GetExtension(Filename).ToLowerInvariant();
            if (!SupportedExtensions.Contains(extension))
            {
                return;
            }
            // Replaces every occurrence of the first character after the dot with 'i' to form the
            // info file extension, e.g. ".ocw" becomes ".icw", ".bcw" becomes ".icw" and ".oxw"
            // becomes ".ixw".
            extension = extension.Replace(extension[1], 'i');
            var infoFilename = Path.ChangeExtension(Filename, extension);
            string[] inputInfo = null;
            if (File.Exists(infoFilename))
            {
                try
                {
                    // Lines are trimmed so that comparisons such as == "1" ignore surrounding
                    // whitespace. If the read throws an IOException, it is only traced, inputInfo
                    // stays null, and every branch below falls back to its default labels.
                    inputInfo = File.ReadAllLines(infoFilename, Encoding.UTF7);
                    inputInfo = inputInfo.Select(line => line.Trim()).ToArray();
                }
                catch (IOException ex)
                {
                    EcoTrace.TraceWarning(ex.Message);
                }
            }

            string[] extraData = null;
            var cvExtData = false;
            // A "1" at index 37 marks an extra signal described at index 223 as "name/unit". When
            // this flag is set, the file must have at least 224 lines.
            if (inputInfo != null && inputInfo[37] == "1")
            {
                extraData = inputInfo[223].Split('/');
            }
            // NumberOfSignals is held at 3 while the parameters are rebuilt. The computed count is
            // set only after AddDynamic, at the end of the method.
            NumberOfSignals = 3;
            int numberOfSignals = 2;
            // The dynamic parameters are detached for editing. Any ScanNumber entry is dropped so
            // that only the ".bcw" branch puts it back.
            var parameters = CommandParameters13.RemoveDynamic(this);
            if (parameters.Contains(SystemSignal.ScanNumber.ToString()))
            {
                parameters.Remove(parameters[SystemSignal.ScanNumber.ToString()]);
            }

            // This may be null when no matching child command exists, so every branch checks it
            // before setting the plot identifier and title.
            var signalSetCommand = Commands.FirstOrDefault(c => c.FullyQualifiedName.StartsWith("LanvaVan.Shared.SignalSetCommand"));
            switch (Path.GetExtension(Filename).ToLowerInvariant())
            {
                case ".oew":
                    parameters[0].Text = Resource.CalcPotential;
                    parameters[0].Unit = "V";
                    SignalNames[0] = parameters[0].Name = "EI_0.CalcPotential";
                    parameters[1].Text = Resource.CalcCurrent;
                    parameters[1].Unit = "A";
                    SignalNames[1] = parameters[1].Name = "EI_0.CalcCurrent";
                    if (signalSetCommand != null)
                    {
                        signalSetCommand.ViewDataID = "PlotsIvsE";
                        signalSetCommand.Text = "i vs E";
                    }
                    break;
                case ".ocw":
                    // ".ocw" reads indices 2 and 3, unlike ApplyVoltCurrentLabels, which reads 2
                    // and 34. The "1" and "2" pair puts current first with an "E vs i" plot.
                    if (inputInfo != null && inputInfo[2] == "1"
                        && inputInfo[3] == "2")
                    {
                        parameters[0].Text = Resource.CalcCurrent;
                        parameters[0].Unit = "A";
                        SignalNames[0] = parameters[0].Name = "EI_0.CalcCurrent";
                        parameters[1].Text = Resource.CalcPotential;
                        parameters[1].Unit = "V";
                        SignalNames[1] = parameters[1].Name = "EI_0.CalcPotential";
                        if (signalSetCommand != null)
                        {
                            signalSetCommand.ViewDataID = "PlotsEvsI";
                            signalSetCommand.Text = "E vs i";
                        }
                    }
                    else
                    {
                        parameters[0].Text = Resource.CalcPotential;
                        parameters[0].Unit = "V";
                        SignalNames[0] = parameters[0].Name = "EI_0.CalcPotential";
                        parameters[1].Text = Resource.CalcCurrent;
                        parameters[1].Unit = "A";
                        SignalNames[1] = parameters[1].Name = "EI_0.CalcCurrent";
                        if (signalSetCommand != null)
                        {
                            signalSetCommand.ViewDataID = "PlotsIvsE";
                            signalSetCommand.Text = "i vs E";
                        }
                    }
                    break;
                case ".oxw":
                    parameters[0].Text = Resource.CalcTime;
                    parameters[0].Unit = "s";
                    SignalNames[0] = parameters[0].Name = "CalcTime";

                    // For ".oxw", info line index 2 chooses the second signal: "2" gives charge,
                    // "3" gives potential, and anything else, including a missing info file, gives
                    // current.
                    if (inputInfo != null && inputInfo[2] == "2")
                    {
                        // The localized charge text serves as the parameter name, its display text
                        // and the signal name.
                        SignalNames[1] = parameters[1].Name = parameters[1].Text = Resource.CalcCharge;
                        parameters[1].Unit = "C";
                        if (signalSetCommand != null)
                        {
                            signalSetCommand.ViewDataID = "PlotsQvst";
                            signalSetCommand.Text = "Q vs t";
                        }
                    }
                    else if (inputInfo != null && inputInfo[2] == "3")
                    {
                        parameters[1].Text = Resource.CalcPotential;
                        parameters[1].Unit = "V";
                        SignalNames[1] = parameters[1].Name = "EI_0.CalcPotential";
                        if (signalSetCommand != null)
                        {
                            signalSetCommand.ViewDataID = "PlotsEvst";
                            signalSetCommand.Text = "E vs t";
                        }
                    }
                    else
                    {
                        parameters[1].Text = Resource.CalcCurrent;
                        parameters[1].Unit = "A";
                        SignalNames[1] = parameters[1].Name = "EI_0.CalcCurrent";
                        if (signalSetCommand != null)
                        {
                            signalSetCommand.ViewDataID = "PlotsIvst";
                            signalSetCommand.Text = "i vs t";
                        }
                    }
                    break;
                // ".odw" and ".ofw" share one layout: time against current.
                case ".odw":
                case ".ofw":
                    parameters[0].Text = Resource.CalcTime;
                    parameters[0].Unit = "s";
                    SignalNames[0] = parameters[0].Name = "CalcTime";
                    parameters[1].Text = Resource.CalcCurrent;
                    parameters[1].Unit = "A";
                    SignalNames[1] = parameters[1].Name = "EI_0.CalcCurrent";
                    if (signalSetCommand != null)
                    {
                        signalSetCommand.ViewDataID = "PlotsIvst";
                        signalSetCommand.Text = "i vs t";
                    }
                    break;
                case ".onw":
                    // Setting cvExtData keeps the extra-data block after the switch from
                    // overwriting the third signal defined here.
                    numberOfSignals = 3;
                    cvExtData = true;
                    parameters[0].Text = Resource.CalcTime;
                    parameters[0].Unit = "s";
                    SignalNames[0] = parameters[0].Name = "CalcTime";

                    parameters[1].Text = Resource.CalcPotential;
                    parameters[1].Unit = "V";
                    SignalNames[1] = parameters[1].Name = "EI_0.CalcPotential";

                    parameters[2].Text = Resource.CalcCurrent;
                    parameters[2].Unit = "A";
                    SignalNames[2] = parameters[2].Name = "EI_0.CalcCurrent";

                    if (signalSetCommand != null)
                    {
                        signalSetCommand.ViewDataID = "PlotsEvst";
                        signalSetCommand.Text = "E vs t";
                    }
                    break;
                case ".opw":
                    numberOfSignals = 3;
                    cvExtData = true;
                    parameters[0].Text = Resource.CalcPotential;
                    parameters[0].Unit = "V";
                    SignalNames[0] = parameters[0].Name = "EI_0.CalcPotential";

                    // Name, text and signal name are all the literal "dt/dE", with unit seconds
                    // per volt.
                    SignalNames[1] = parameters[1].Name = parameters[1].Text = "dt/dE";
                    parameters[1].Unit = "s/V";

                    parameters[2].Text = Resource.CalcTime;
                    parameters[2].Unit = "s";
                    SignalNames[2] = parameters[2].Name = "CalcTime";
                    if (signalSetCommand != null)
                    {
                        signalSetCommand.ViewDataID = "SignalSetCommand";
                        signalSetCommand.Text = "dt/dE vs E";
                    }
                    break;
                case ".bcw":
                    // A fresh validator starts with CvExt at None. The checks below add flags that
                    // tell Validate which optional ".cv3" and ".cv5" files to require.
                    Gpes2NovaValidator = new Gpes2NovaValidator();
                    cvExtData = true;
                    var cv5DataOn = false;
                    // A "1" at info index 111 enables CV5 data, which adds a third signal.
                    if (inputInfo != null && inputInfo[111] == "1")
                    {
                        Gpes2NovaValidator.CvExt |= CvExt.CV5;
                        cv5DataOn = true;
                        numberOfSignals = 3;
                    }
                    if (extraData != null)
                    {
                        Gpes2NovaValidator.CvExt |= CvExt.CV3;
                        numberOfSignals = 3;
                    }
                    // The scan number parameter is an output signal holding a list of ints. It is
                    // added at the end of the collection.
                    if (!parameters.Contains(SystemSignal.ScanNumber.ToString()))
                    {
                        var param = new CommandParameterDataArray(SystemSignal.ScanNumber.ToString(),
                                                                        new ParameterObject<List<int>>(new List<int>()), 
                                                                        IParameterDirection.Out, "", ParameterType.Signal);
                        param.Text = Resource.ScanNumber;
                        parameters.Add(param);

                        if (cv5DataOn || extraData != null)
                        {
                            parameters[2].Text = cv5DataOn ? "RPM" : inputInfo[222].Contains("i / A") ? "Current 2" : "Volt 2";
                            if (!cv5DataOn)
                            {
                                parameters[2].Unit = inputInfo[222].Contains(
                                    "i / A")
                                                         ? "A"
                                                         : "V";
                            }
                            
                            var scanCommandPar = parameters[2];
                            parameters[2] = parameters[3];
                            parameters[3] = scanCommandPar;
                        }
                    }
                    // The first two parameters are labelled last, after any reordering above.
                    ApplyVoltCurrentLabels(inputInfo, parameters, signalSetCommand);
                    break;
            }

            // Only extensions without their own third-signal layout use the extra signal. For
            // example, "Temp / K" at index 223 gives the name "Temp" and the unit "K", and with no
            // slash the unit is left unchanged.
            if (extraData != null && !cvExtData)
            {
                numberOfSignals = 3;

                SignalNames[2] = parameters[2].Name = parameters[2].Text = extraData[0].Trim();
                if (extraData.Length > 1)
                {
                    parameters[2].Unit = extraData[1].Trim();
                }
            }
            // The rebuilt parameters are reattached before the final signal count is set.
            CommandParameters13.AddDynamic(this, parameters);
            NumberOfSignals = numberOfSignals;
        }

        public override SimulatorBase GetSimulator()
        {
            // Only ".bcw" files get the converter-specific simulator; all other files use the base
            // one.
            if (Path.GetExtension(Filename).ToLowerInvariant() == ".bcw")
            {
                return new Gpes2NovaSimulator(this, Filename);
            }
            return base.GetSimulator();
        }
    }

    /// <summary>
    /// Validation for ".bcw" files: sibling files are checked before a run, and converter results
    /// are reported after it.
    /// </summary>
    public class Gpes2NovaSimulator : SimulatorBase
    {
        readonly string _filename;

        public Gpes2NovaSimulator(IExecCommand command, string filename) : base(command)
        {
            _filename = filename;
        }

        /// <summary>
        /// A missing main file gives a single warning and stops the checks. Otherwise ".icw",
        /// ".cv1" and ".cv2" must exist or errors are added. ".cv3" and ".cv5" are checked only
        /// when the validator's flags ask for them, and a missing one adds only a warning.
        /// </summary>
        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            Gpes2NovaValidator validator = (ExecCommand as MathSignalReader).Gpes2NovaValidator;
            if (!File.Exists(_filename))
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, string.Format(Resource.FileDoesNotExist + " ({0})", _filename), ExecCommand));
                return;
            }


            var folder = Path.GetDirectoryName(_filename);
            // This base path has no extension, and each sibling extension is appended to it.
            var filenameWithoutExtension = folder + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(_filename);

            CheckFile(filenameWithoutExtension + ".icw", ResultInfo.ResultLevel.Error, simulatorData.ResultInfoList);

            CheckFile(filenameWithoutExtension + ".cv1", ResultInfo.ResultLevel.Error, simulatorData.ResultInfoList);
            CheckFile(filenameWithoutExtension + ".cv2", ResultInfo.ResultLevel.Error, simulatorData.ResultInfoList);


            // With no validator, or no flags set, the optional file checks are skipped.
            if (validator == null)
                return;

            if (validator.CvExt == CvExt.None)
                return;

            if ((validator.CvExt & CvExt.CV3) == CvExt.CV3)
            {
                CheckFile(filenameWithoutExtension + ".cv3", ResultInfo.ResultLevel.Warning, simulatorData.ResultInfoList);
            }

            if ((validator.CvExt & CvExt.CV5) == CvExt.CV5)
            {
                CheckFile(filenameWithoutExtension + ".cv5", ResultInfo.ResultLevel.Warning, simulatorData.ResultInfoList);
            }
        }

        /// <summary>
        /// Adds a "file does not exist" result at the given level only when the file is missing; an
        /// existing file adds nothing.
        /// </summary>
        private void CheckFile(string filename, ResultInfo.ResultLevel level, List<ResultInfo> validationResults)
        {
            if (!File.Exists(filename))
            {
                validationResults.Add(new ResultInfo(level, string.Format(Resource.FileDoesNotExist + " ({0})", filename), ExecCommand));
            }
        }

        /// <summary>
        /// Reads the flags that ReadSignalsFromGpesFiles stored. The validator built in
        /// OnFilenameChanged leaves both validation flags false, which would report an error and a
        /// warning.
        /// </summary>
        public override void PostValidate(SimulatedData simulatorData)
        {
            Gpes2NovaValidator validator = (ExecCommand as MathSignalReader).Gpes2NovaValidator;

            if (!validator.Gpes2NovaValidated)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, "Error converted results do not match Ascii values in file " + _filename, ExecCommand));
            }
            if (!validator.Gpes2NovaSecondSignalValidated)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, "Error converted second signal does not match Ascii values in file " + _filename, ExecCommand));
            }

            // This warning is added on its own, independent of the two validation checks above.
            if (validator.CurrentIntegration)
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, "Warning current integration data is hard to reconstruct. Please check integrity of data.", ExecCommand));
        }
    }

    /// <summary>
    /// Carries the state shared between the reader and the simulator: CvExt flags for Validate, and
    /// converter results for PostValidate.
    /// </summary>
    public class Gpes2NovaValidator
    {
        public bool Gpes2NovaValidated
        {
            get; set;
        }

        public bool Gpes2NovaSecondSignalValidated
        {
            get; set;
        }

        /// <summary>
        /// Bit flags for the optional ".cv3" and ".cv5" files; each is tested separately with a
        /// bitwise AND.
        /// </summary>
        public CvExt CvExt
        {
            get; set;
        }

        public bool CurrentIntegration
        {
            get; set;
        }
    }
}
