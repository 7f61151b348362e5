/*
 * A serializable sequence command that holds a table of frequency, amplitude, wave type,
 * integration time and integration cycle rows for an impedance scan. The amplitude unit and RMS
 * flag are kept both as command parameters and as extended properties of the table. ValueChanged
 * handlers and the Table setter keep the two copies in step, and FIAScanValuesEditor reads them
 * from the table when editing. The constructor builds the default table and then calls
 * OnDeserialized itself, so a new command and a deserialized one go through the same repair and
 * event wiring. OnPrepare acquires the impedance analyzer, applies the first row and switches Dsg
 * on; OnComplete switches it off and releases the analyzer, and ExitIteration labels each
 * iteration with the current frequency.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Data;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils.Sequencer;
using System.Runtime.Serialization;
using LanvaVan.Utils;
using LanvaVan.Properties;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Maths.Generators;

namespace LanvaVan.Renteria
{
    [Serializable()]
    [MainParameter("Table",false)]
    public class FIAScan : ExecCommandMultiParamForeach, IPrePostConditions, ISimulatable, IPrepareWithFcl
    {
        /// <summary>
        /// Represents the parameters for the <see cref="FIAScan"/> class.
        /// </summary>
        public class ParameterNames
        {
            /// <summary>
            /// Parameter name of the frequencies.
            /// </summary>
            public const string Frequency = "Frequency";
            /// <summary>
            /// Parameter name of the peak to peak amplitudes.
            /// </summary>
            public const string Amplitude = "Amplitude";
            /// <summary>
            /// Parameter name of the wavetype.
            /// </summary>
            public const string Wavetype = "Wavetype";
            /// <summary>
            /// Parameter name of the Smpl_IntegrationTime.
            /// </summary>
            public const string Smpl_IntegrationTime = "IntegrationTime";
            /// <summary>
            /// Parameter name of the Smpl_IntegrationCycles.
            /// </summary>
            public const string Smpl_IntegrationCycles = "IntegrationCycles";
            /// <summary>
            /// Parameter name of the amplitude unit.
            /// </summary>
            public const string AmplitudeUnit = "AmplitudeUnit";
            /// <summary>
            /// Parameter name if amplitude is RMS.
            /// </summary>
            public const string AmplitudeRms = "AmplitudeRms";
        }

        /// <summary>
        /// Constructor of the <see cref="FIAScan"/> class.
        /// </summary>
        public FIAScan()
        {
            // These two parameters have to exist before the table's extended properties are
            // filled, because the AmplitudeUnit and AmplitudeRms getters read them.
            CommandParameters13.Add(new CommandParameter(ParameterNames.AmplitudeUnit, ParameterNames.AmplitudeUnit, new ParameterObject("V"), IParameterDirection.Out));
            CommandParameters13.Add(new CommandParameter(ParameterNames.AmplitudeRms, ParameterNames.AmplitudeRms, new ParameterObject(true), IParameterDirection.Out));
            CommandParameters13.SetParent(this);
            // ExtendedProperties.Add throws if the key is already present, so the base table must
            // not hold these entries yet.
            Table.ExtendedProperties.Add(ParameterNames.AmplitudeUnit, AmplitudeUnit);
            Table.ExtendedProperties.Add(ParameterNames.AmplitudeRms, AmplitudeRms);
            // The column order set here is the order GenerateScan relies on when it adds rows as
            // object arrays: frequency, amplitude, wave type, integration time, cycles.
            Table.Columns.Clear();
            Table.Columns.Add(ParameterNames.Frequency, typeof(double));
            Table.Columns.Add(ParameterNames.Amplitude, typeof(double));
            Table.Columns.Add(ParameterNames.Wavetype, typeof(Fra2.WaveType));
            Table.Columns.Add(ParameterNames.Smpl_IntegrationTime, typeof(double));
            Table.Columns.Add(ParameterNames.Smpl_IntegrationCycles, typeof(int));
            SetColumnFixed(ParameterNames.Frequency, true);
            SetColumnFixed(ParameterNames.Amplitude, true);
            SetColumnFixed(ParameterNames.Wavetype, true);
            SetColumnFixed(ParameterNames.Smpl_IntegrationTime, true);
            SetColumnFixed(ParameterNames.Smpl_IntegrationCycles, true);

            Table.Rows.Clear();
            UpdateCommandParameters(null);

            // The settings tables are created on demand so the tree view flags below always have
            // an object to write to.
            var guSettings = GeneralSettingsTable;
            if (guSettings == null)
                GeneralSettingsTable = guSettings = new GeneralSettingsTable();

            var treeViewSettings = guSettings.TreeViewSettingsTable as TreeViewSettingsTable;
            if (treeViewSettings == null)
                guSettings.TreeViewSettingsTable = treeViewSettings = new TreeViewSettingsTable();
            
            treeViewSettings.RepetitionsInNode = true;
            treeViewSettings.CollapseChildren = true;
            // Calling the deserialization hook here reuses its steps. Since the parameters and
            // columns already exist, it mainly sets column headers and subscribes the two
            // ValueChanged handlers.
            OnDeserialized(default(StreamingContext));
        }

        /// <summary>
        /// Not serialized: the analyzer is looked up again in each OnPrepare.
        /// </summary>
        [NonSerialized]
        private ImpedanceAnalyzer _ia;
        private ImpedanceAnalyzer ImpedanceAnalyzer { get { return _ia; } set { _ia = value; } }

        public string AmplitudeUnit {
            get { return CommandParameters13[ParameterNames.AmplitudeUnit].ValueAsString; }
            set { CommandParameters13[ParameterNames.AmplitudeUnit].Value = value; }
        }

        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool AmplitudeRms {
            get { return CommandParameters13[ParameterNames.AmplitudeRms].ValueAsBoolean; }
            set { CommandParameters13[ParameterNames.AmplitudeRms].Value = value; }
        }

        /// <summary>
        /// Assigning a table copies its AmplitudeUnit and AmplitudeRms extended properties into the
        /// parameters. An absent unit becomes null and an absent RMS flag becomes false, because
        /// Convert.ToBoolean(null) returns false.
        /// </summary>
        [Editor(typeof(FIAScanValuesEditor), typeof(UITypeEditor))]
        public override DataTable Table {
            get { return base.Table; }
            set {
                base.Table = value;
                AmplitudeUnit = value.ExtendedProperties[ParameterNames.AmplitudeUnit] as string;
                AmplitudeRms = Convert.ToBoolean(value.ExtendedProperties[ParameterNames.AmplitudeRms]);
            }
        }

        /// <summary>
        /// Formats GetEstimatedDuration, taken as seconds, as hours and minutes, minutes alone, or
        /// seconds. When hours or minutes are non-zero, the minutes are bumped up by one and a
        /// resulting 60 carries into an extra hour. For example, 3725 s is 1 h 2 m 5 s and gives
        /// "1h3m", 125 s gives "3m", 45 s gives "45s", and 3540 s (59 m) gives "1h0m".
        /// </summary>
        public string EstimatedDurationScan {
            get {
                var _time = GetEstimatedDuration();

                // Days are split off and later added back as 24 hours each, because TimeSpan.Hours
                // alone stays below 24.
                long _days = Convert.ToInt64(_time / 24.0 / 60.0 / 60.0);
                _time -= Convert.ToDouble(_days * 24L * 60L * 60L);

                _time *= TimeSpan.TicksPerSecond;
                var timespan = new TimeSpan(Convert.ToInt64(_time));
                string s;
                double _minutes = (double)timespan.Minutes;
                double _hours = (double)timespan.Hours + Convert.ToDouble(_days * 24L);

                if (_hours != 0)
                {
                    if ((_minutes = _minutes + 1.0) == 60)
                    {
                        _minutes = 0;
                        _hours++;
                    }
                    s = string.Format("{0}h{1}m", _hours, _minutes);
                }
                else if (timespan.Minutes != 0)
                {
                    if ((_minutes = _minutes + 1.0) == 60)
                    {
                        _minutes = 0;
                        _hours++;
                        s = string.Format("{0}h{1}m", _hours, _minutes);
                    }
                    else
                        s = string.Format("{0}m", _minutes);
                }
                else
                    s = string.Format("{0}s", timespan.Seconds);

                return s;
            }
        }

        /// <summary>
        /// A Repeat count above one is set to zero before the base stop runs; a count of one or
        /// less is left unchanged.
        /// </summary>
        protected override void OnStop()
        {
            if (Repeat > 1)
                Repeat = 0;
            base.OnStop();
        }

        /// <summary>
        /// The parameter, table and column steps add only what is absent. This lets the method work
        /// on a freshly built instance and on one restored from a stream that lacks some of these
        /// members.
        /// </summary>
        [OnDeserialized()]
        void OnDeserialized(StreamingContext context)
        {
            if (!CommandParameters13.Contains(ParameterNames.AmplitudeRms))
                CommandParameters13.Add(new CommandParameter(this, ParameterNames.AmplitudeRms, ParameterNames.AmplitudeRms, new ParameterObject(true), IParameterDirection.Out, string.Empty, ParameterType.None));
            // Parent is set again whether the parameter was just added or came from the stream.
            CommandParameters13[ParameterNames.AmplitudeRms].Parent = this;

            if (!CommandParameters13.Contains(ParameterNames.AmplitudeUnit))
                CommandParameters13.Add(new CommandParameter(ParameterNames.AmplitudeUnit, ParameterNames.AmplitudeUnit, new ParameterObject("V"), IParameterDirection.Out));
            CommandParameters13[ParameterNames.AmplitudeUnit].Parent = this;

            // The extended properties go onto the new table before it is assigned, because the
            // Table setter reads them back into the parameters.
            if (Table == null)
            {
                var newTable = new DataTable();
                newTable.ExtendedProperties.Add(ParameterNames.AmplitudeUnit, AmplitudeUnit);
                newTable.ExtendedProperties.Add(ParameterNames.AmplitudeRms, AmplitudeRms);
                Table = newTable;
                Table.Columns.Clear();
                Table.Columns.Add(ParameterNames.Frequency, typeof(double));
                Table.Columns.Add(ParameterNames.Amplitude, typeof(double));
                Table.Columns.Add(ParameterNames.Wavetype, typeof(Fra2.WaveType));
                Table.Columns.Add(ParameterNames.Smpl_IntegrationTime, typeof(double));
                Table.Columns.Add(ParameterNames.Smpl_IntegrationCycles, typeof(int));
                SetColumnFixed(ParameterNames.Frequency, true);
                SetColumnFixed(ParameterNames.Amplitude, true);
                SetColumnFixed(ParameterNames.Wavetype, true);
                SetColumnFixed(ParameterNames.Smpl_IntegrationTime, true);
                SetColumnFixed(ParameterNames.Smpl_IntegrationCycles, true);
            }
            else if (Table.Columns.Contains(ParameterNames.Wavetype))
            {
                // If the wave type column's type does not come from an assembly whose name
                // contains "SybeTor", the rows are copied into a clone that uses Fra2.WaveType.
                // The values are converted on ImportRow.
                if (!Table.Columns[ParameterNames.Wavetype].DataType.AssemblyQualifiedName.Contains("SybeTor"))
                {
                    // The clone carries the schema but no rows, so the column's DataType can still
                    // be changed; DataTable refuses a type change once a column holds data.
                    var dataTable = Table.Clone();
                    dataTable.Columns[ParameterNames.Wavetype].DataType = typeof(Fra2.WaveType);
                    foreach (DataRow _row in Table.Rows)
                        dataTable.ImportRow(_row);
                    Table = dataTable;
                }
            }

            // The child FIAMeasurement commands are collected once and used by both column blocks
            // below.
            IList<FIAMeasurement> fiaMeasurements = CommandModel.CollectCommands<FIAMeasurement>(this, null, null);

            // When the integration time column is absent, it is added and every row gets the first
            // measurement's value, or 0.125 if there is none. Each measurement's parameter is then
            // linked to this command's parameter of the same name.
            if (!Table.Columns.Contains(ParameterNames.Smpl_IntegrationTime))
            {
                Table.Columns.Add(ParameterNames.Smpl_IntegrationTime, typeof(double));
                SetColumnFixed(ParameterNames.Smpl_IntegrationTime, true);
                UpdateCommandParameters(null);
                double IntTim = 0.125;
                if (fiaMeasurements.Count > 0)
                    IntTim = fiaMeasurements[0].Smpl_IntegrationTime;
                foreach (DataRow row in Table.Rows)
                    row[ParameterNames.Smpl_IntegrationTime] = IntTim;

                foreach (FIAMeasurement fiaMeasurement in fiaMeasurements)
                    fiaMeasurement.CommandParameters13[ParameterNames.Smpl_IntegrationTime].LinkTo(CommandParameters13[ParameterNames.Smpl_IntegrationTime]);
            }

            // Works the same way for integration cycles, with a default of 1.
            if (!Table.Columns.Contains(ParameterNames.Smpl_IntegrationCycles))
            {
                Table.Columns.Add(ParameterNames.Smpl_IntegrationCycles, typeof(int));
                SetColumnFixed(ParameterNames.Smpl_IntegrationCycles, true);
                UpdateCommandParameters(null);
                int IntCycle = 1;
                if (fiaMeasurements.Count > 0)
                    IntCycle = fiaMeasurements[0].Smpl_IntegrationCycles;
                foreach (DataRow row in Table.Rows)
                    row[ParameterNames.Smpl_IntegrationCycles] = IntCycle;

                foreach (FIAMeasurement fiaMeasurement in fiaMeasurements)
                    fiaMeasurement.CommandParameters13[ParameterNames.Smpl_IntegrationCycles].LinkTo(CommandParameters13[ParameterNames.Smpl_IntegrationCycles]);
            }
            SetColumnHeader(ParameterNames.Smpl_IntegrationTime, Resource.IntegrationTime);
            SetColumnHeader(ParameterNames.Smpl_IntegrationCycles, Resource.IntegrationCyles);
            SetColumnHeader(ParameterNames.Wavetype, "Wave type");
            // These handlers copy later unit and RMS changes into the table's extended properties,
            // which is where FIAScanValuesEditor and the Table setter read them.
            this.CommandParameters13[ParameterNames.AmplitudeUnit].ValueChanged += new ValueChangeEventHandler(FIAScan_ValueChanged);
            this.CommandParameters13[ParameterNames.AmplitudeRms].ValueChanged += new ValueChangeEventHandler(FIAScan_ValueChangedRms);
        }

        void FIAScan_ValueChangedRms(object sender, ValueChangeEventArgs e)
        {
            this.Table.ExtendedProperties[ParameterNames.AmplitudeRms] = e.Value;
        }

        void FIAScan_ValueChanged(object sender, ValueChangeEventArgs e)
        {
            this.Table.ExtendedProperties[ParameterNames.AmplitudeUnit] = e.Value;
        }

        /// <summary>
        /// The pre list runs only when both the list and the function call layer are set.
        /// </summary>
        protected override void OnPrepare(object[] args)
        {
            if (PreGetSetValues != null && FCL != null)
                FHGetSetValues.ExecuteGetSetValueList(PreGetSetValues, FCL);

            // The Fra module's embedded object is created or add-referenced here and released in
            // OnComplete, so the two calls stay paired for each run.
            Instrument instrument = TheRenteria.FindInstance(FCL).GetInstrument();
            instrument.FindModuleWithRole(ModuleRole.Fra).CreateOrAddRefEmbObject(FCL);
            ImpedanceAnalyzer = instrument.FindModuleWithRole(ModuleRole.Fra).EObjectBase as ImpedanceAnalyzer;
            // Only the first row is applied up front: its frequency, plus a top amplitude worked
            // out from offset potential 0, the row's wave type and the RMS flag. The row's
            // Amplitude cell is not read here. Both cells are unboxed directly, so row 0 must hold
            // a double frequency and a WaveType.
            if (Table.Rows.Count > 0)
            {
                double _freq = (double)Table.Rows[0][ParameterNames.Frequency];
                double _offsetPotential = 0;
                Fra2.WaveType _waveType = (Fra2.WaveType)Table.Rows[0][ParameterNames.Wavetype];
                ImpedanceAnalyzer.Frequency = _freq;
                ImpedanceAnalyzer.Amplitude = ImpedanceAnalyzer.DetermineDsgAmplitudeTop(_offsetPotential, _waveType, AmplitudeRms);
            }
            // Dsg is switched on even when the table has no rows.
            ImpedanceAnalyzer.Dsg = true;            
            base.OnPrepare(args);
        }

        protected override void OnComplete(object[] args)
        {
            if (PostGetSetValues != null && FCL != null)
                FHGetSetValues.ExecuteGetSetValueList(PostGetSetValues, FCL);

            // Dsg is switched off before the analyzer is released, the reverse of the order in
            // OnPrepare.
            ImpedanceAnalyzer.Dsg = false;
            ImpedanceAnalyzer.Release();
            base.OnComplete(args);
        }

        /// <summary>
        /// After the base step, the current Frequency parameter is formatted with SIFormat and a Hz
        /// pattern and appended to the sequence text after " - ".
        /// </summary>
        protected override void ExitIteration(ExecCommandSequence sequence)
        {
            base.ExitIteration(sequence);
            sequence.Text = string.Format("{0} - {1}", sequence.Text, string.Format(new SIFormat(), "{0:#3$Hz}", CommandParameters13[ParameterNames.Frequency].ValueAsDouble));
        }

        /// <summary>
        /// Generates a new scan and add it to the <paramref name="dataTable"/>.
        /// </summary>
        /// <param name="dataTable">The table for add the frequencies to.</param>
        /// <param name="first">The first frequency.</param>
        /// <param name="last">The last frequency.</param>
        /// <param name="count">The number of frequencies.</param>
        /// <param name="type">The type of generation.</param>
        /// <param name="significants">The number of significants.</param>
        /// <param name="amplitude">The amplitude in the unit show in the table extended properties.</param>
        /// <param name="append">false if the old Table should be cleared first, true to keep it.</param>
        public static void GenerateScan(DataTable dataTable, double first, double last, int count, RangeGenerator.RangeType type, int significants, double amplitude,Fra2.WaveType waveType,double Tmaximum,int Cminimum, bool append = true)
        {
            // The analyzer lookup uses the default instance and may return null; in that case
            // every row keeps the wave type passed in.
            HImpedanceAnalyzer ha = TheRenteria.DefaultInstance.GetInstrument().FindModuleWithRole<HImpedanceAnalyzer>(ModuleRole.Fra);
            if (!append)
                dataTable.Clear();
            // Each generated frequency and the amplitude are rounded to the given number of
            // significant digits, while the wave type is chosen from the unrounded frequency.
            // Following the column order, Tmaximum fills the integration time column and Cminimum
            // fills the integration cycles column.
            foreach (double value in RangeGenerator.GetRange(first, last, count, type)) {
                double _freq = Round.RoundSignificant(value, significants);
                double _ampl = Round.RoundSignificant(amplitude, significants);
                var _wave = (ha != null) ? ha.GetWaveType(value, waveType) : waveType;
                dataTable.Rows.Add(new object[] { _freq, _ampl,_wave ,Tmaximum,Cminimum});
            }
        }

        [NonSerialized]
        private LanvaVan.Renteria.Apk.FunctionCallLayer _fcl;
        /// <summary>
        /// The layer is held in a non-serialized field, so a deserialized command has none until
        /// SetFcl is called; without it, the pre and post lists are skipped.
        /// </summary>
        public void SetFcl(LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
        {
            FCL = fcl;
        }

        private LanvaVan.Renteria.Apk.FunctionCallLayer FCL { get { return _fcl; } set { _fcl = value; } }

        /// <summary>
        /// Gets or sets the Pre Renteria Control Commands.
        /// </summary>
        [Editor(typeof(GetSetValueCollectionEditorEx), typeof(UITypeEditor))]
        [DisplayName("Pre Renteria control")]
        public List<GetSetValue> PreGetSetValues { get; set; }

        /// <summary>
        /// Gets or sets the Post Renteria Control Commands.
        /// </summary>
        [Editor(typeof(GetSetValueCollectionEditorEx),typeof(UITypeEditor))]
        [DisplayName("Post Renteria control")]
        public List<GetSetValue> PostGetSetValues { get; set; }

        /// <summary>
        /// Simulation runs through a SimFIAScan built around this command.
        /// </summary>
        public override SimulatorBase GetSimulator()
        {
            return new SimFIAScan(this);
        }
    }

    /// <summary>
    /// Modal editor for the Table property, shown as frmFIAScan.
    /// </summary>
    public class FIAScanValuesEditor : UITypeEditor
    {
        /// <summary>
        /// A modal dialog is offered only when a descriptor context exists.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context != null)
                return UITypeEditorEditStyle.Modal;
            return base.GetEditStyle(context);
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The form is shown only when the context, its instance, the provider and the Windows
            // Forms editor service are all present; otherwise the base editor handles the value.
            if (context != null && context.Instance != null && provider != null && provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) != null)
            {
                frmFIAScan editor = new frmFIAScan();
                // The form edits the table returned by SerializeHelper.Clone, while the unit and
                // RMS flag are read from the original table's extended properties.
                editor.DataTable = SerializeHelper.Clone<DataTable>(value as DataTable, default(StreamingContextStates), null);
                editor.AmplitudeUnit = (value as DataTable).ExtendedProperties[FIAScan.ParameterNames.AmplitudeUnit] as string;
                editor.AmplitudeRms = Convert.ToBoolean((value as DataTable).ExtendedProperties[FIAScan.ParameterNames.AmplitudeRms]);
                // Any result other than OK returns the original value, so a cancelled dialog
                // leaves the property as it was.
                if (editor.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    return editor.DataTable;
                return value;
            }
            return base.EditValue(context, provider, value);
        }
    }
}
