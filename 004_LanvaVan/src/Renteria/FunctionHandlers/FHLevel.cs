/*
 * Level function handler that adds corrected time, index signals and an optional fast sampling
 * mode on top of FHLevelBase. When UseFastOptions is on, UpdateDynamicCommandParameters adds a
 * FastIntervalTime parameter plus one threshold parameter for each HCalcDerivativeProperty found
 * in the sampler, records the pairs in _derivatives, and ties FastIntervalTime to the interval
 * time through a rounding dependency. Before a run, CreateSubComponents sends derivatives with a
 * positive threshold to two embedded lists whose handles go into EFHLevel, and SyncHostToEmbedded
 * writes the interval factor. ReleaseSubComponents undoes exactly the pairs that were created.
 * After a run, OnPostStart builds Correctedtime and Index from the measured signals.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.EI.EIProperties;
using LanvaVan.Renteria.FunctionHandlers.CommandUpdaters;
using LanvaVan.Renteria.Options;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.FunctionHandlers
{
    [Serializable]
    public class FHLevel : FHLevelBase, IGlobalSamplerSupport, ILocalSamplerSupport, IPropertyBufferSupport,
        ISimulatable, IRealtimeParameterUpdates
    {
        /// <summary>
        /// Maps each derivative property collected from the sampler to its threshold parameter.
        /// UpdateDynamicCommandParameters replaces it with a new dictionary on every rebuild, and
        /// the dictionary stays empty while fast options are off. Because it is not serialized,
        /// OnDeserialized rebuilds it.
        /// </summary>
        [NonSerialized]
        private Dictionary<HCalcDerivativeProperty, ICommandParameter> _derivatives;
        /// <summary>
        /// Non-null only while fast options are on. It links the interval time and FastIntervalTime
        /// so that a change in either one re-rounds FastIntervalTime.
        /// </summary>
        [NonSerialized]
        private CommandParameterDependancy _intervalDependency;

        /// <summary>
        /// Contains the HCalcDerivativeProperties (embedded counterpart)
        /// </summary>
        [NonSerialized]
        private LinkedListEmb _calcDerivatives;

        /// <summary>
        /// Contains the thresholds for the HCalcDerivativeProperty entities (embedded counterpart)
        /// </summary>
        [NonSerialized]
        private LinkedListEmb _thresholds;

        /// <summary>
        /// The derivative/threshold pairs that were sent to the embedded side by CreateSubComponents
        /// </summary>
        [NonSerialized]
        private List<KeyValuePair<HCalcDerivativeProperty, ICommandParameter>> _createdDerivatives;

        #region Constructor

        /// <summary>
        /// The named parameters must be added before AttachEventHandlers runs, because that method
        /// looks up "UseFastOptions" by name.
        /// </summary>
        public FHLevel(Instrument instrument, double intervalTime, int totalNrOfPointsToMeasure,
            bool setRequiredSize = true)
            : base(instrument, intervalTime, totalNrOfPointsToMeasure, setRequiredSize)
        {
            ViewDataID = "FHLevel";

            // Both output arrays start empty. PreStart and Reset clear them again, and OnPostStart
            // fills them after a run.
            this.CommandParameters13.Add(new CommandParameterDataArray("Correctedtime", new ParameterObject(new List<double>()), IParameterDirection.Out, "s", ParameterType.Signal));
            this.CommandParameters13.Add(new CommandParameterDataArray("Index", new ParameterObject(new List<int>()), IParameterDirection.Out, "", ParameterType.Signal));
            this.CommandParameters13.Add(new CommandParameter("UseFastOptions", "UseFastOptions", new ParameterObject<bool>(false), IParameterDirection.In));
            // Called after the three additions so that the new parameters also get this handler as
            // their parent.
            this.CommandParameters13.SetParent(this);

            AttachEventHandlers();
        }

        /// <summary>
        /// Uses the instrument of the default TheRenteria instance.
        /// </summary>
        public FHLevel(double intervalTime, int totalNrOfPointsToMeasure, bool setRequiredSize = true)
            : this(TheRenteria.DefaultInstance.GetInstrument(), intervalTime, totalNrOfPointsToMeasure, setRequiredSize)
        {
        }

        /// <summary>
        /// Uses the defaults of a 1.0 interval time and 5 points to measure.
        /// </summary>
        public FHLevel(bool setRequiredSize = true)
            : this(1.0, 5, setRequiredSize)
        {
        }

        public FHLevel() : this(1.0, 5)
        {
        }

        public FHLevel(Instrument instrument) : this(instrument, 1.0, 5)
        {
        }

        /// <summary>
        /// Deserialization constructor; the parameter checks, event handlers and dynamic parameters
        /// are restored later in OnDeserialized.
        /// </summary>
        protected FHLevel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion

        #region Managing Event Handlers

        /// <summary>
        /// Both handlers rebuild the dynamic parameters. This method is called from the main
        /// constructor and again from OnDeserialized.
        /// </summary>
        private void AttachEventHandlers()
        {
            CommandParameters13["UseFastOptions"].ValueChanged += UseFastOptions_ValueChanged;
            CommandParameters13["Signals sampler"].ValueChanged +=
                Sampler_ValueChanged;
        }

        #endregion

        #region FunctionHandler methods

        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            return new EFHLevel(FunctionID, fcl);
        }

        /// <summary>
        /// Sets the C# values to the embedded object
        /// </summary>
        public override void SyncHostToEmbedded()
        {
            // Base values go first; the fast interval factor and the threshold values follow.
            base.SyncHostToEmbedded();

            // The factor is IntervalTime divided by FastIntervalTime, rounded and clamped to at
            // least 1. For example, 1.0 / 0.3 = 3.33 rounds to 3, and 1.0 / 2.0 = 0.5 rounds to 0
            // under Math.Round's round-half-to-even rule, so it is raised to 1. With fast options
            // off the factor is 1.
            if (UseFastOptions)
            {
                double fastIntervalTime = CommandParameters13["FastIntervalTime"].ValueAsDouble;

                int factor = Convert.ToInt32(Math.Round(IntervalTime / fastIntervalTime));
                if (factor < 1)
                {
                    factor = 1;
                }

                ((EFHLevel)EObjectBase).FastIntervalFactor = factor;
            }
            else
            {
                ((EFHLevel)EObjectBase).FastIntervalFactor = 1;
            }

            /* 
             * Sync all transferred HDoubleParameters
             * Set is called again time but this is needed because 
             * this method doesn't set the value when connected
             */
            if (_derivatives != null)
            {
                // Only threshold parameters that are already connected are synced here. A
                // threshold can have an embedded object only after CreateSubComponents has picked
                // it.
                foreach (var hdp in _derivatives.Values.Select(cp => cp.Parameter).OfType<HDoubleParameter>())
                {
                    if (hdp.IsConnected)
                    {
                        hdp.SyncHostToEmbedded();
                    }
                }
            }
        }

        /// <summary>
        /// Cooldown more time during OnStart to wait for embedded to receive all buffer related set calls
        /// </summary>
        public override void OnStart()
        {
            // A 25000 timeout is pushed only when connected, and the finally block pops it under
            // the same condition, so the call layer's timeout stack stays balanced even if
            // base.OnStart throws.
            try
            {
                if (IsConnected)
                {
                    EFunctionHandler.FunctionCallLayer.PushFunctionTimeOut(25000);
                }
                base.OnStart();
            }
            finally
            {
                if (IsConnected)
                {
                    EFunctionHandler.FunctionCallLayer.PopFunctionTimeOut();
                }
            }
        }

        #endregion

        #region ICommand methods

        protected override CommandUpdater CreateCommandUpdater()
        {
            // The measured data point count is both the watched parameter and the indexer for the
            // updated rows.
            CommandUpdater updater = new CommandUpdater(this, 310.0)
            {
                Indexer = "Number of datapoints (measured)"
            };
            updater.AddParameterToWatch("Number of datapoints (measured)");
            return updater;
        }

        #endregion

        #region IEmbeddedCounterpartMaintainer Members

        protected override void CreateSubComponents(FunctionCallLayer fcl)
        {
            // Only derivatives whose threshold is above 0.0 are sent. For example, thresholds of 0
            // and 0.5 send just the second one. New threshold parameters start at 0, so a
            // derivative is left out until the user gives it a positive threshold.
            var list = _derivatives == null ? Enumerable.Empty<KeyValuePair<HCalcDerivativeProperty, ICommandParameter>>()
                : _derivatives.Where(kvp => kvp.Value.ValueAsDouble > 0.0);
            // With nothing to send, no lists are created and the EFHLevel handles are left
            // unchanged; only the base sub components are created.
            if ( !(list.Count() > 0) )
            {
                base.CreateSubComponents(fcl);
                return;
            }

            /* Derivative/threshold should be set by buffer handler before start as this handler needs this to create the buffers */
            _calcDerivatives = new LinkedListEmb(fcl);
            _thresholds = new LinkedListEmb(fcl);
            // The pairs are copied because _derivatives can be replaced by a rebuild before
            // release. Keeping the copy lets ReleaseSubComponents release the same objects.
            _createdDerivatives = list.ToList();

            foreach (KeyValuePair<HCalcDerivativeProperty, ICommandParameter> kvp in list)
            {
                // Each derivative and its threshold get an embedded object created or
                // reference-counted, and they are appended to the two lists in the same order.
                // Position i in one list therefore belongs with position i in the other.
                kvp.Key.CreateOrAddRefEmbObject(fcl);
                _calcDerivatives.Add(kvp.Key.EObjectBase);

                // The cast relies on the threshold parameters built in
                // UpdateDynamicCommandParameters, which hold an HDoubleParameter.
                var threshold = (HDoubleParameter)kvp.Value.Parameter;
                threshold.CreateOrAddRefEmbObject(fcl);
                _thresholds.Add(threshold.EObjectBase);
            }

            ((EFHLevel)EObjectBase).CalcDerivativesHandle = _calcDerivatives.Handle;
            ((EFHLevel)EObjectBase).ThresholdsHandle = _thresholds.Handle;

            // Both branches create the base sub components last, after the list handles have been
            // written.
            base.CreateSubComponents(fcl);
        }

        /// <summary>
        /// If CreateSubComponents took its early return, both lists are null, so only the base
        /// release runs.
        /// </summary>
        protected override void ReleaseSubComponents()
        {
            // This uses the pairs stored by CreateSubComponents, so the connections added there
            // are the ones released.
            var list = _createdDerivatives ?? Enumerable.Empty<KeyValuePair<HCalcDerivativeProperty, ICommandParameter>>();

            if (_calcDerivatives != null)
            {
                foreach (KeyValuePair<HCalcDerivativeProperty, ICommandParameter> kvp in list)
                {
                    kvp.Key.ReleaseConnection();
                }
                
                ((EFHLevel)EObjectBase).CalcDerivativesHandle = 0;
                // The handle in EFHLevel is set to 0 before the list it points to is released.
                _calcDerivatives.Release();
                _calcDerivatives = null;
            }

            if (_thresholds != null)
            {
                foreach (KeyValuePair<HCalcDerivativeProperty, ICommandParameter> kvp in list)
                {
                    ((HDoubleParameter) kvp.Value.Parameter).ReleaseConnection();
                }

                ((EFHLevel)EObjectBase).ThresholdsHandle = 0;
                _thresholds.Release();
                _thresholds = null;
            }

            // Clearing the copy means a second release call finds no pairs to release.
            _createdDerivatives = null;

            base.ReleaseSubComponents();
        }

        #endregion

        #region IHLevel

        public override double GetIntervalTime()
        {
            // The Contains check covers parameter sets that do not have "UseFastOptions", which
            // OnDeserialized adds only afterwards. With fast options on, the fast interval time is
            // returned instead of IntervalTime.
            if (CommandParameters13.Contains("UseFastOptions") && UseFastOptions)
            {
                return CommandParameters13["FastIntervalTime"].ValueAsDouble;
            }
            return IntervalTime;
        }

        #endregion

        #region Virtual time

        public override bool PreStart()
        {
            // Clears the corrected time left from a previous run before the base start.
            if (CommandParameters13.Contains("Correctedtime"))
            {
                CommandParameters13["Correctedtime"].Value = new List<double>();
            }

            return base.PreStart();
        }

        protected override void OnPostStart()
        {
            base.OnPostStart();

            // Corrected time shifts the calculated times so that the first one becomes 0. For
            // example, [5.2, 6.2, 7.2] becomes [0, 1, 2]. Math.Max clamps any value below the
            // first one to 0. Nothing is written when the list is missing or empty.
            if (CommandParameters13.Contains("Calc" + SystemSignal.Time))
            {
                var calcTimeList = CommandParameters13["Calc" + SystemSignal.Time].Value as List<double>;
                if (calcTimeList != null && calcTimeList.Count > 0)
                {
                    var correctedTime = new List<double>(calcTimeList.Count);
                    double offset = calcTimeList[0];
                    foreach (double t in calcTimeList)
                    {
                        correctedTime.Add(Math.Max(0, t - offset));
                    }

                    // Create if doesn't exist
                    if (!CommandParameters13.Contains("Correctedtime"))
                    {
                        // Recreated with this handler as its parent if the parameter set lacks it.
                        CommandParameters13.Add(new CommandParameterDataArray("Correctedtime",
                            new ParameterObject(new List<double>()), IParameterDirection.Out, "s", ParameterType.Signal));
                        CommandParameters13["Correctedtime"].Parent = this;
                    }

                    CommandParameters13["Correctedtime"].Value = correctedTime;
                }
            }

            /* Set Index */
            int maxPointsMeasured = CommandParameters13.SignalCommandParameters
                .Where(cp => cp.Name != "Index")
                .Where(cp => cp.Direction != IParameterDirection.In)
                .Select(signal => signal.Value)
                .OfType<System.Collections.IList>()
                .Select(list => list.Count)
                .Max();

            // Index numbers the points from 1 up to the length of the longest non-input signal
            // list, leaving Index itself out. For example, a longest list of 120 values gives
            // 1..120.
            CommandParameters13["Index"].Value = Enumerable.ToList(Enumerable.Range(1, maxPointsMeasured));
        }

        #endregion

        #region Reset

        public override void Reset()
        {
            // Index is cleared unconditionally, Correctedtime only when it exists, and then the
            // base reset runs.
            CommandParameters13["Index"].Value = new List<int>();
            if (CommandParameters13.Contains("Correctedtime"))
            {
                CommandParameters13["Correctedtime"].Value = new List<double>();
            }
            base.Reset();
        }

        #endregion

        #region ISimulatable

        public virtual SimulatorBase GetSimulator()
        {
            // Returns a new simulator bound to this handler on each call.
            return new SimFHLevel(this);
        }

        #endregion

        #region IRealtimeParameterUpdates

        public IEnumerable<ICommandParameter> GetRealtimeParameters()
        {
            // Only duration and interval time can be updated while a measurement runs.
            yield return CommandParameters13["Duration"];
            yield return CommandParameters13["Interval time in µs"];
        }

        public bool RequiresHold(ICommandParameter parameter)
        {
            // Only a change to the interval time needs a hold; a duration change does not.
            return parameter.Name == "Interval time in µs";
        }

        #endregion

        #region Options

        public void BindOption(HOption option)
        {
            option.BindOption(this);
        }

        #endregion

        #region Fast Options

        /// <summary>
        /// Setting the value raises ValueChanged, which rebuilds the dynamic parameters through
        /// UseFastOptions_ValueChanged.
        /// </summary>
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool UseFastOptions
        {
            get { return CommandParameters13["UseFastOptions"].ValueAsBoolean; }
            set { CommandParameters13["UseFastOptions"].Value = value; }
        }

        private void UseFastOptions_ValueChanged(object sender, ValueChangeEventArgs e)
        {
            UpdateDynamicCommandParameters();
        }

        private void Sampler_ValueChanged(object sender, ValueChangeEventArgs e)
        {
            UpdateDynamicCommandParameters();
        }

        /// <summary>
        /// Every dynamic parameter is removed first and the set is rebuilt. Existing parameter
        /// objects are reused by name, so values the user entered survive a sampler change. When
        /// fast options are off, nothing is re-added, the old FastIntervalTime and threshold
        /// parameters are dropped, and _derivatives stays empty.
        /// </summary>
        private void UpdateDynamicCommandParameters()
        {
            CommandParameters13 oldParameters = CommandParameters13.RemoveDynamic(this);
            _derivatives = new Dictionary<HCalcDerivativeProperty, ICommandParameter>();

            if (UseFastOptions)
            {
                var newParameters = new CommandParameters13();

                if (oldParameters.Contains("FastIntervalTime"))
                {
                    newParameters.Add(oldParameters["FastIntervalTime"]);
                }
                else
                {
                    // A new FastIntervalTime starts at the current IntervalTime, which gives a
                    // factor of 1.
                    newParameters.Add(new CommandParameter("FastIntervalTime", string.Empty,
                        new ParameterObject<double>(IntervalTime), IParameterDirection.In, "s"));
                }

                foreach (var derivativeProperty in Sampler.CollectProperties<HCalcDerivativeProperty>())
                {
                    // The key combines the property's display name and unit through a resource
                    // format. A threshold keeps its value only while that display text stays the
                    // same.
                    string key = string.Format(Resource.FHLevel_SampleThresholdFormat, ResourceText.GetDisplayName(derivativeProperty), derivativeProperty.Unit);
                    if (oldParameters.Contains(key))
                    {
                        newParameters.Add(oldParameters[key]);
                    }
                    else
                    {
                        newParameters.Add(new CommandParameter(key, string.Empty, new HDoubleParameter(0), IParameterDirection.In, derivativeProperty.Unit));
                    }

                    _derivatives.Add(derivativeProperty, newParameters[key]);
                }

                // The dynamic parameters are added before the dependency is created, because
                // CreateIntervalDependency looks up "FastIntervalTime" by name.
                CommandParameters13.AddDynamic(this, newParameters);
                CreateIntervalDependency();
            }
            else
            {
                RemoveIntervalDependency();
            }
        }

        /// <summary>
        /// The dependency is created only once. Both parameters use the same rounding function, so
        /// a change to either one re-rounds FastIntervalTime. The list order, interval time first
        /// and fast interval second, matches the indexes that RoundFastIntervalTime reads.
        /// </summary>
        private void CreateIntervalDependency()
        {
            if (_intervalDependency == null)
            {
                var dependencies = new List<ICommandParameter>
                {
                    CommandParameters13["Interval time in µs"],
                    CommandParameters13["FastIntervalTime"]
                };

                var functions = new List<CommandParameterDependancy.CalculateParameter>
                {
                    RoundFastIntervalTime,
                    RoundFastIntervalTime
                };
                _intervalDependency = new CommandParameterDependancy(dependencies, functions);
            }
        }

        private void RemoveIntervalDependency()
        {
            if (_intervalDependency != null)
            {
                // The dependencies are emptied before the reference is dropped, so the two
                // parameters are no longer linked.
                _intervalDependency.SetDependancies(new List<ICommandParameter>(), new List<CommandParameterDependancy.CalculateParameter>());
                _intervalDependency = null;
            }
        }

        /// <summary>
        /// Rounds the FastIntervalTime depending on the IntervalTime, making sure it is a factor of the IntervalTime (minimal 1)
        /// </summary>
        /// <param name="parameters"></param>
        private static void RoundFastIntervalTime(List<ICommandParameter> parameters)
        {
            ICommandParameter intervalTime = parameters[0];
            ICommandParameter fastInterval = parameters[1];

            /* Calculate factor */
            double factor = Math.Floor(intervalTime.ValueAsDouble / fastInterval.ValueAsDouble);
            if (factor < 1.0)
            {
                factor = 1.0;
            }

            fastInterval.Value = intervalTime.ValueAsDouble / factor;
        }

        #endregion

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Runs before the parameter checks and rebuild that follow.
            RemoveHiddenMathParserIndexers("Index");

            // Add fast options parameter if it doesn't exist (e.g. due to deserialization)
            if (!CommandParameters13.Contains("UseFastOptions"))
            {
                var useFastOptionsParameter = new CommandParameter("UseFastOptions", "UseFastOptions",
                    new ParameterObject<bool>(false), IParameterDirection.In);
                useFastOptionsParameter.Parent = this;
                CommandParameters13.Add(useFastOptionsParameter);
            }

            // Handlers are attached only after "UseFastOptions" is guaranteed to exist. The
            // rebuild then restores _derivatives and the interval dependency, which are not
            // serialized.
            AttachEventHandlers();
            UpdateDynamicCommandParameters();
        }
    }
}
