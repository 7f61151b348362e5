/*
 * Stops a measurement on a spectrometer device, looked up by serial number, and publishes the
 * returned scan indices, wavelengths, values and reference as output parameters. The Reference_In
 * input can be linked to a signal of another command. Each time that link changes,
 * EvaluateDestinations mirrors that command's signal parameters as windowed destinations owned by
 * this command, and OnStart fills them with source elements picked at the returned scan positions.
 * A switch adds dark, reference, absorbance and transmittance parameters and computes the last two
 * block by block. Serialization hooks detach and reattach the change handler and upgrade stored
 * commands that lack newer parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using LanvaVan.Shared.Commands.Simulators;
using LanvaVan.Shared.Windower;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Shared.Properties;
using RalraLio.Welderen;
using Welderen;

#pragma warning disable 1591
#region NAMESPACE

namespace LanvaVan.Shared.Commands
{
    #region PUBLIC CLASSES

    /// <summary>
    /// A dictionary from string to bool that adds no members of its own.
    /// </summary>
    public class WelderenDevicesSimulator : Dictionary<string, bool>
    {
    }

    #endregion

    /// <summary>
    /// Command that ends a spectrometer measurement; the serial number parameter comes from
    /// ExecCommandSpectroBase and simulation is delegated to SimExecCommandWelderenStop.
    /// </summary>
    [Serializable]
    public class ExecCommandWelderenStop : ExecCommandSpectroBase, ISimulatable
    {
        #region PARAMETERNAMES

        /// <summary>
        /// Names double as keys into CommandParameters13 and as localized text. The constructor
        /// creates only some of these parameters. Reference_Out is written only if present,
        /// SpectrumCounterValue is the name given to the mirrored Index destination, and the last
        /// four exist only while CalculateAbsorbance is true.
        /// </summary>
        public class ParameterNames
        {
            /// <summary>
            /// input from DataCommandSpectrum
            /// </summary>
            public const string Reference_In = "Reference_In";

            public const string Step = "Step";

            public const string Scan = "Scan";

            public const string Lambda = "Lambda";

            public const string Values = "Values";

            /// <summary>
            /// output to DataCommandSpectrum
            /// </summary>
            public const string Reference_Out = "Reference_Out";

            public const string Index = "Index";

            public const string SpectrumCounterValue = "SpectrumCounterValue";

            public const string CalculateAbsorbance = "CalculateAbsorbance";

            public const string DarkSpectrum = "DarkSpectrum";

            public const string ReferenceSpectrum = "ReferenceSpectrum";

            public const string Absorbance = "Absorbance";

            public const string Transmittance = "Transmittance";
        }

        #endregion

        /// <summary>
        /// Outputs start as empty lists, so the list getters return usable lists before the first
        /// run. Step starts at 1. CalculateAbsorbance starts false, so the four absorbance
        /// parameters are not created here.
        /// </summary>
        public ExecCommandWelderenStop()
		{
		    LocalizedText = Name = "ExecCommandWelderenStop";
            CommandParameters13.Add(new SignalCommandParameter(ParameterNames.Reference_In, //Name
                                                        ParameterNames.Reference_In,    //LocalizedText
                                                        new ParameterObject(new List<double>()),//Parameter
                                                        IParameterDirection.In ));
            CommandParameters13.Add(new CommandParameter(ParameterNames.Step,     //Name
                                                        ParameterNames.Step,     //LocalizedText
                                                        new ParameterObject(1),  //Parameter
                                                        IParameterDirection.In)); //Direction
            CommandParameters13.Add(new CommandParameter(ParameterNames.Scan,     //Name
                                                        ParameterNames.Scan,     //LocalizedText
                                                        new ParameterObject(new List<int>()),  //Parameter
                                                        IParameterDirection.Out,  //Direction
                                                        ParameterType.ExportAsHidden )); //ParameterType
            CommandParameters13.Add(new CommandParameter(ParameterNames.Lambda,     //Name
                                                        ParameterNames.Lambda,     //LocalizedText
                                                        new ParameterObject(new List<double>()),  //Parameter
                                                        IParameterDirection.Out,  //Direction
                                                        "nm",                   //Unit
                                                        ParameterType.ExportAsHidden )); //ParameterType

            CommandParameters13.Add(new CommandParameter(ParameterNames.Values,     //Name
                                                        ParameterNames.Values,     //LocalizedText
                                                        new ParameterObject(new List<double>()),  //Parameter
                                                        IParameterDirection.Out,  //Direction
                                                        "a. u.",                 //Unit
                                                        ParameterType.ExportAsHidden )); //ParameterType

            CommandParameters13.Add(new CommandParameterDataArray(ParameterNames.Index,     //Name
                                                        new ParameterObject(new List<int>()),  //Parameter
                                                        IParameterDirection.Out,  //Direction
                                                        "", //Unit
                                                        ParameterType.ExportAsHidden)); //ParameterType

            CommandParameters13.Add(new CommandParameter(ParameterNames.CalculateAbsorbance, //Name
                                                       ParameterNames.CalculateAbsorbance,  //LocalizedText
                                                       new ParameterObject(false)));        //Parameter
            
            CommandParameters13[ParameterNames.Reference_In].CopyUnitWhenLinking = true; // copy reference unit
            // Makes this command the parent of every parameter registered so far; the parent check
            // in Destinations relies on ownership being set.
            CommandParameters13.SetParent(this);

            // if the signal (Linking source) is added or removed, it changes the windowed destination parameters (event subscription)
            CommandParameters13[ParameterNames.Reference_In].ValueChanged += ReferenceInChanged;        
        }

        #region PUBLIC PROPERTIES

        /// <summary>
        /// Returns null when the stored value is not an IList; OnStart skips filling destinations
        /// in that case.
        /// </summary>
        public IList Reference_In
        {
            set { CommandParameters13[ParameterNames.Reference_In].Parameter.Value = value; }
            get { return CommandParameters13[ParameterNames.Reference_In].Parameter.Value as IList; }
        }

        /// <summary>
        /// Stride applied to scan positions in FillDestinationParameters; with the default 1, scan
        /// position i maps to source element i - 1.
        /// </summary>
        public int Step
        {
            set { CommandParameters13[ParameterNames.Step].Parameter.Value = value; }
            get { return CommandParameters13[ParameterNames.Step].Parameter.ValueAsInt; }
        }

        /// <summary>
        /// Receives the index list returned by StopMeasurement. The last occurrence of its first
        /// value sets the block length used for absorbance.
        /// </summary>
        public List<int> Scan
        {
            set { CommandParameters13[ParameterNames.Scan].Parameter.Value = value; }
            get { return CommandParameters13[ParameterNames.Scan].Parameter.Value as List<int>; }
        }

        public List<double> Lambda
        {
            set { CommandParameters13[ParameterNames.Lambda].Parameter.Value = value; }
            get { return CommandParameters13[ParameterNames.Lambda].Parameter.Value as List<double>; }
        }

        public List<double> Values
        {
            set { CommandParameters13[ParameterNames.Values].Parameter.Value = value; }
            get { return CommandParameters13[ParameterNames.Values].Parameter.Value as List<double>; }
        }

        // list of windowed signal parameters
        internal List<WindowedSignalCommandParameter> Destinations
        {
            get
            {
                // Builds a fresh list on each call, so callers can remove parameters from
                // CommandParameters13 inside ForEach without changing the list being walked.
                // Windowed parameters whose parent is another command are excluded.
                return CommandParameters13.OfType<WindowedSignalCommandParameter>()
                    .Where(cp => ReferenceEquals(cp.Parent, this))
                    .ToList();
            }
        }

        // based on the "saved" signal link in parameter "Reference_In"
        public ICommand DataParent
        {
            // Null when Reference_In is not a SignalCommandParameter; otherwise the command owning
            // the linked signal, as resolved by GetDataParent.
            get { return (CommandParameters13[ParameterNames.Reference_In] as SignalCommandParameter)?.GetDataParent(this); }
        }

        #region Calculate Absorbance
        /// <summary>
        /// The command calculates absorbance and transmittance.
        /// </summary>
        public bool CalculateAbsorbance
        {
            set
            {
                // Writing only on a real change keeps OnCalculateAbsorbanceChanged from adding the
                // dynamic parameters twice when true is set repeatedly.
                if (CalculateAbsorbance != value)
                {
                    CommandParameters13[ParameterNames.CalculateAbsorbance].Value = value;
                    OnCalculateAbsorbanceChanged();
                }
            }
            get
            {
                return CommandParameters13[ParameterNames.CalculateAbsorbance].ValueAsBoolean;
            }
        }

        /// <summary>
        /// Contains the merket values of the collected dark spectrum. This spectrum is measured, when the light source is off
        /// </summary>
        public List<double> DarkSpectrum
        {
            // Like the three properties below, this indexes a parameter that exists only while
            // CalculateAbsorbance is true.
            set { CommandParameters13[ParameterNames.DarkSpectrum].Parameter.Value = value; }
            get { return CommandParameters13[ParameterNames.DarkSpectrum].Parameter.Value as List<double>; }
        }

        /// <summary>
        /// Contains the measured values of the reference spectrum
        /// </summary>
        public List<double> ReferenceSpectrum
        {
            set { CommandParameters13[ParameterNames.ReferenceSpectrum].Parameter.Value = value; }
            get { return CommandParameters13[ParameterNames.ReferenceSpectrum].Parameter.Value as List<double>; }
        }

        /// <summary>
        /// Contains the calculated absorbance values.
        /// </summary>
        public List<double> Absorbance
        {
            set { CommandParameters13[ParameterNames.Absorbance].Parameter.Value = value; }
            get { return CommandParameters13[ParameterNames.Absorbance].Parameter.Value as List<double>; }
        }

        /// <summary>
        /// Contains the calculated transmittance values.
        /// </summary>
        public List<double> Transmittance
        {
            set { CommandParameters13[ParameterNames.Transmittance].Parameter.Value = value; }
            get { return CommandParameters13[ParameterNames.Transmittance].Parameter.Value as List<double>; }
        }
        #endregion
        #endregion
        #region PROTECTED FUNCTIONS
        /// <summary>
        /// Destinations are evaluated before clearing so that any destinations just added are also
        /// emptied. Clearing is needed because FillDestinationParameters appends rather than
        /// replaces.
        /// </summary>
        protected override void OnPrepare(object[] args)
        {
            EvaluateDestinations();
            ClearDestinations();
                
            base.OnPrepare(args);            
        }

        protected override void OnStart(object[] args)
        {
            // Base start logic runs first; only then is the device stopped and are the outputs
            // written.
            base.OnStart(args);

            // Filled by StopMeasurement on the device found by SerialNumber, which receives
            // Reference_In and Step as inputs.
            List<int> outIndex;
            List<double> outLambda;
            List<double> outValues;
            List<double> outReference;

            // stop the measurement on the spectrometer
            WelderenDevices.Instance.GetWelderenDeviceFromName(this.SerialNumber)
                            .StopMeasurement(Reference_In, Step, out outIndex, out outLambda, out outValues, out outReference);            
            
            //   directly linked CommandParameters
            Scan = outIndex;
            Lambda = outLambda;
            Values = outValues;

            // Runs after Scan and Values are assigned, since the calculation reads both.
            if (this.CalculateAbsorbance)
            {
                CalculateAbsorbanceAndTransmittance();
            }

            // output reference
            if (this.CommandParameters13.Contains(ParameterNames.Reference_Out))
            {
                // Reference_Out is not created in this class, so it is written only when the
                // collection already holds it.
                this.CommandParameters13[ParameterNames.Reference_Out].Parameter.Value = outReference;
            }

            // windowed destinations
            if (Reference_In != null)
            {
                // Uses the raw returned index list rather than re-reading the Scan property; it
                // holds the same list object just assigned.
                FillDestinationParameters(outIndex);
            }
            
            // value "Index"
            var scanMax = CommandParameters13.SignalCommandParameters
                .Where(cp => cp.Name != ParameterNames.Index && cp.Direction != IParameterDirection.In)
                .Select(signal => signal.Value)
                .OfType<IList>()
                .Max(list => list.Count);

            // Index lists 1 to the longest output list, counting all non-input signal parameters
            // except Index itself. For example, with Values and Lambda of 512 elements and shorter
            // destinations, Index becomes 1..512. At least one such value must be a list, because
            // Max over an empty sequence throws.
            CommandParameters13[ParameterNames.Index].Value = Enumerable.Range(1, scanMax).ToList();
        }

        /// <summary>
        /// Both result lists are emptied and then refilled block by block, so the results line up
        /// with Values.
        /// </summary>
        private void CalculateAbsorbanceAndTransmittance()
        {
            this.Absorbance.Clear();
            this.Transmittance.Clear();

            var start = 0;
            // The block length is the last position of the first scan value plus one. With Scan
            // [1,1,1,2,2,2] the first value 1 last appears at 2, giving interval 3 and blocks
            // Values[0..2] and Values[3..5]. An empty Scan gives 0 - 1 + 1 = 0 and the loop never
            // runs. Values must hold a whole number of such blocks covering Scan.Count, or
            // GetRange throws.
            var interval = this.Scan.LastIndexOf(this.Scan.FirstOrDefault()) - start + 1;
            List<double> absorbance;
            List<double> transmittance;

            while (start < this.Scan.Count)
            {
                WelderenUtil.CalculateAbsorbanceAndTransmittance(this.DarkSpectrum,
                                                                this.ReferenceSpectrum,
                                                                this.Values.GetRange(start, interval),
                                                                out absorbance,
                                                                out transmittance);

                // Results of each block are appended in order; the dark and reference spectra are
                // reused for every block.
                this.Absorbance.AddRange(absorbance);
                this.Transmittance.AddRange(transmittance);
                start = start + interval;
            }            
        }

        /// <summary>
        /// Each scan value is a 1-based position scaled by Step. For Step 2 and scan [1,2,3],
        /// source elements 1, 3 and 5 are copied. Positions at or past the source length are
        /// skipped, and destinations or sources whose value is not a list are left alone.
        /// </summary>
        private void FillDestinationParameters(List<int> scan)
        {
            Destinations.ForEach(wscp =>
                {
                    var source = wscp.SourceParameter.Value as IList;
                    var destination = wscp.Value as IList;

                    if ((null != source) && (null != destination))
                    {
                        scan.ForEach(i =>
                            {
                                int index = (i * Step) - 1;

                                if (index < source.Count)
                                {
                                    // the IsGenericType always returns false for lists of CommandParameters
                                    // and it is nessesary to get the ArrayElement Type, so we handle this special case
                                    if (destination.GetType().IsGenericType)
                                    {
                                        // Converts each element to the destination list's element
                                        // type, for example a double source element going into a
                                        // List<int>.
                                        var arrayElementType = destination.GetType().GetGenericArguments()[0];
                                        destination.Add(Convert.ChangeType(source[index], arrayElementType));
                                    }
                                    else
                                    {
                                        // Non-generic lists take the element unchanged.
                                        destination.Add(source[index]);
                                    }
                                }
                            });
                    }
                });
        }

        /// <summary>
        /// Returns a new simulator bound to this command instance.
        /// </summary>
        public override SimulatorBase GetSimulator()
        {
            return new SimExecCommandWelderenStop(this);
        }
        #endregion

        #region PRIVATE FUNCTIONS

        /// <summary>
        /// Attached in the constructor and by the serialization hooks, so any new value or link on
        /// Reference_In rebuilds the destination set.
        /// </summary>
        private void ReferenceInChanged(object sender, ValueChangeEventArgs e)
        {
            EvaluateDestinations();
        }

        /// <summary>
        /// When the signal link change we must change the windowed destination parameters
        /// </summary>
        private void EvaluateDestinations()
        {
            // no signal link
            if (((SignalCommandParameter)CommandParameters13[ParameterNames.Reference_In]).SourceParameter == null)
            {
                // With no link, destinations are emptied and then removed from the collection
                // entirely.
                ClearDestinations();
                Destinations.ForEach(wscp => CommandParameters13.Remove(wscp));
                return;
            }

            // If the linked command cannot be resolved, the existing destinations are kept as they
            // are.
            ICommand commandSource = DataParent;
            if (commandSource == null)
                return;

            // The signal parameters of the linked command are the templates for the destinations.
            List<ICommandParameter> sources = commandSource.CommandParameters13.SignalCommandParameterList();
            // remove if not exists in new source
            Destinations.ForEach(wscp =>
                {
                    // Matching is by name. The mirrored Index destination is renamed
                    // SpectrumCounterValue, so it never matches a source name; each evaluation
                    // removes it here and the add loop below recreates it.
                    if (!sources.Any(source => source.Name == wscp.Name))
                    {
                        CommandParameters13.Remove(wscp);
                    }
                });

            // Snapshot taken after the removals, so lookups below see only the surviving
            // destinations.
            var destinations = this.Destinations;

            // update or add to destinations
            sources.ForEach(cp =>
                {
                    // Sources without a value get no destination and leave any existing one
                    // unchanged.
                    if (cp.Parameter?.Value != null)
                    {
                        var destination = destinations.FirstOrDefault(wscp => wscp.Name == cp.Name);
                        if (destination == null)
                        {
                            // destination parameter is not initially linked to source when inserted, only when value is set
                            var scp = new WindowedSignalCommandParameter(cp, this, ParameterType.Programming);
                            // The Index source is mirrored under another name and text so it does
                            // not collide with this command's own Index parameter.
                            if (cp.Name == ParameterNames.Index)
                            {
                                // part of control workaround in i.e. the control IntegratedSpectrumView
                                scp.Name = ParameterNames.SpectrumCounterValue;
                                scp.Text = Resources.SpectrumCounterValue;
                            }
                            CommandParameters13.Add(scp);
                        }
                        else
                        {
                            // An existing destination is pointed at the new source parameter
                            // object instead of being recreated, keeping its identity in the
                            // collection.
                            destination.SourceParameter = cp;
                        }
                    }
                });
        }

        /// <summary>
        /// Empties each destination list in place; the parameters and their source links remain.
        /// </summary>
        private void ClearDestinations()
        {
            Destinations.ForEach(
                wscp =>
                    {
                        (wscp.Value as IList)?.Clear();
                    });
        }

        /// <summary>
        /// When switched on, the dynamic parameter set taken from the collection gets the dark and
        /// reference inputs plus the absorbance and transmittance outputs, and is handed back with
        /// AddDynamic. When switched off, the four are removed by name.
        /// </summary>
        private void OnCalculateAbsorbanceChanged()
        {
            if (this.CalculateAbsorbance)
            {
                var dynamicParameters = CommandParameters13.RemoveDynamic(this);

                dynamicParameters.Add(new CommandParameter(
                    ParameterNames.DarkSpectrum,
                    ParameterNames.DarkSpectrum,
                    new ParameterObject(new List<double>()),
                    IParameterDirection.Programming,
                    "a. u.",
                    ParameterType.Programming) { Text = Resources.DarkSpectrumParameter });

                dynamicParameters.Add(new CommandParameter(
                    ParameterNames.ReferenceSpectrum,
                    ParameterNames.ReferenceSpectrum,
                    new ParameterObject(new List<double>()),
                    IParameterDirection.Programming,
                    "a. u.",
                    ParameterType.Programming) { Text = Resources.ReferenceSpectrumParameter });

                dynamicParameters.Add(new CommandParameter(
                    ParameterNames.Absorbance,
                    ParameterNames.Absorbance,
                    new ParameterObject(new List<double>()),
                    IParameterDirection.Out,
                    ParameterType.Programming));

                dynamicParameters.Add(new CommandParameter(
                    ParameterNames.Transmittance,
                    ParameterNames.Transmittance,
                    new ParameterObject(new List<double>()),
                    IParameterDirection.Out,
                    "%",
                    ParameterType.Programming));

                CommandParameters13.AddDynamic(this, dynamicParameters);
            }
            else
            {
                // Each removal looks up its parameter by name just before removing it.
                this.CommandParameters13.Remove(CommandParameters13[ParameterNames.DarkSpectrum]);
                this.CommandParameters13.Remove(CommandParameters13[ParameterNames.ReferenceSpectrum]);
                this.CommandParameters13.Remove(CommandParameters13[ParameterNames.Absorbance]);
                this.CommandParameters13.Remove(CommandParameters13[ParameterNames.Transmittance]);
            }
        }

        #region SERIALIZATION

        /// <summary>
        /// Detaches the Reference_In handler while the object is written; OnSerialized attaches it
        /// again afterwards.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            if (CommandParameters13[ParameterNames.Reference_In] != null)
            {
                // for serialization: unregister the event, but register again when serialization is finished
                CommandParameters13[ParameterNames.Reference_In].ValueChanged -= ReferenceInChanged;
            }
        }

        /// <summary>
        /// Reattaches the handler detached in OnSerializing, under the same null check.
        /// </summary>
        [OnSerialized]
        private void OnSerialized(StreamingContext context)
        {
            if (CommandParameters13[ParameterNames.Reference_In] != null)
            {
                CommandParameters13[ParameterNames.Reference_In].ValueChanged += ReferenceInChanged;
            }
        }

        /// <summary>
        /// OnDeserialized is only needed to get old projects compatible
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Stored commands may hold Reference_In as a plain CommandParameter. That parameter is
            // replaced by a SignalCommandParameter, which is relinked to the first parameter of
            // the data parent whose value equals the stored value.
            SignalCommandParameter newSignal = CommandParameters13[ParameterNames.Reference_In] as SignalCommandParameter;
            var oldSignal = CommandParameters13[ParameterNames.Reference_In] as CommandParameter;
            if (newSignal == null && oldSignal != null)
            {
                newSignal = new SignalCommandParameter(
                    ParameterNames.Reference_In,    //Name
                    ParameterNames.Reference_In,    //LocalizedText
                    new ParameterObject(new List<double>()),//Parameter
                    IParameterDirection.In);
                newSignal.Parent = this;
                newSignal.ValueChanged += ReferenceInChanged;
                CommandParameters13.Remove(oldSignal);
                CommandParameters13.Add(newSignal);

                // restore linking to DataCommandSpectrum
                ICommand dataParent = CommandModel.FindDataParent(this, oldSignal);
                if (dataParent != null)
                {
                    foreach (ICommandParameter cp in dataParent.CommandParameters13)
                    {
                        if (cp.Value != null && oldSignal.Value != null &&
                            cp.Value.Equals(oldSignal.Value))
                        {
                            newSignal.LinkTo(cp);
                            break;
                        }
                    }
                }

                // Rebuilds the destination contents from the stored Scan once the link is
                // restored.
                FillDestinationParameters(this.Scan);
            }
            else if (newSignal != null)
            {
                // Removing before adding leaves exactly one subscription, whether or not one was
                // already present.
                newSignal.ValueChanged -= ReferenceInChanged;
                newSignal.ValueChanged += ReferenceInChanged;
            }

            // Stored commands lacking Index get an empty one, created the same way as in the
            // constructor.
            if (!CommandParameters13.Contains(ParameterNames.Index))
            {
                // add unused parameters but needed for DataCommand fill
                var indexParameter = new CommandParameterDataArray(ParameterNames.Index,
                                                       new ParameterObject(new List<int>()),
                                                       IParameterDirection.Out,
                                                       "",
                                                       ParameterType.ExportAsHidden);
                indexParameter.Parent = this;
                CommandParameters13.Add(indexParameter);
            }

            // New property CalculateAbsorbance, default false
            if (!CommandParameters13.Contains(ParameterNames.CalculateAbsorbance))
            {
                // Stored commands lacking the switch get it with false, so no absorbance
                // parameters are added.
                var cp = new CommandParameter(ParameterNames.CalculateAbsorbance,       //Name
                                           ParameterNames.CalculateAbsorbance,          //LocalizedText
                                           new ParameterObject(false));                 //Parameter
                cp.Parent = this;
                CommandParameters13.Add(cp);
            }
        }

        #endregion

        #endregion
    }

    #region PUBLIC CLASSES

    /// <summary>
    /// Base for spectrometer commands: holds the device serial number and reports the command as an
    /// instrument command.
    /// </summary>
    [Serializable]
    public class ExecCommandSpectroBase : ExecCommandBase
    {
        public const string SerialNumberParameter = "SerialNumber";

        public ExecCommandSpectroBase()
        {
            LocalizedText = Name = "ExecCommandSpectroBase";

            // The serial number starts empty; OnStart in the derived command uses it to find the
            // device.
            CommandParameters13.Add(new CommandParameter(
                SerialNumberParameter,     //Name
                SerialNumberParameter,     //LocalizedText
                new ParameterObject(string.Empty),        //Parameter
                IParameterDirection.In));  //Direction
            CommandParameters13.SetParent(this);
        }

        /// <summary>
        /// Reads and writes the serial number parameter by name, as text.
        /// </summary>
        public string SerialNumber
        {
            get { return CommandParameters13[SerialNumberParameter].ValueAsString; }
            set { CommandParameters13[SerialNumberParameter].Value = value; }
        }

        /// <summary>
        /// Fixed for every spectrometer command.
        /// </summary>
        public override EnumCommandType Type
        {
            get { return EnumCommandType.Instrument; }
        }
    }

    #endregion
}

#endregion
