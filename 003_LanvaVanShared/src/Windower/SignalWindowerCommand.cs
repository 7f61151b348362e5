/*
 * Filters a signal by value ranges inside a sequencer command. Each index of the Source list whose
 * item lies inside one of the configured boundaries (or every index, in All mode) selects the
 * element at the same index from each signal of the data parent, and that element is appended to a
 * matching windowed output parameter. The boundary list is mirrored into named constant parameters
 * when it is assigned, and it is read back from them before each run, so values set through the
 * parameter collection take effect. Changes of the Source value, OnPrepare and deserialization
 * keep the outputs in step with the data parent's signal parameters. OnPrepare must run before
 * OnStart, because it binds the window function, refreshes the outputs and empties them.
 * DistinctList and QuickCheck use the same window function to tell an editor which distinct source
 * values lie inside the boundaries.
 */
namespace LanvaVan.Shared.Windower
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Linq;
    using System.Runtime.Serialization;

    using LanvaVan.Utils;
    using LanvaVan.Utils.Sequencer;
    using LanvaVan.Utils.Sequencer.Editing;

    /// <summary>
    /// Command that windows a signal by a list of boundaries
    /// </summary>
    [Serializable]
    public class SignalWindowerCommand : ExecCommandBase, IRerunableExecCommand, IEditable
    {
        /// <summary>
        /// Делегат показывает содержась ли item в grenzwert'e
        /// </summary>
        /// <param name="item">
        /// An item from signal
        /// </param>
        /// <returns>
        /// Return true if item is contained in grenzwert
        /// </returns>
        private delegate bool WindowFunction(IComparable item);

        /// <summary>
        /// grenzwert
        /// </summary>
        [NonSerialized]
        private WindowFunction _windowfunction;

        /// <summary>
        /// Grenzwerts-Liste
        /// </summary>
        private List<SignalBoundary> _boundaries;

        /// <summary>
        /// Windowing type
        /// </summary>
        private WindowCalculateType _windowtype;

        /// <summary>
        /// Define if command showld sill distinct list of boundaries
        /// </summary>
        private bool _distinct;

        /// <summary>
        /// Boundary parameters
        /// </summary>
        private CommandParameters13 _boundaryParameters;

        /// <summary>
        /// Default window function, accepts every item
        /// </summary>
        /// <param name="item">signal item</param>
        /// <returns>Always true</returns>
        private bool WindowFunctionDefault(IComparable item)
        {
            // Bound for WindowType All and for any other value except Normal, so every source
            // index is copied to the outputs.
            return true;
        }

        /// <summary>
        /// Checks if item is contained into grenzwert (all items in grenzwert are checked)
        /// </summary>
        /// <param name="item">signal item</param>
        /// <returns>True - if item is contained into grenzwert, false - otherwise</returns>
        private bool WindowFunctionNormal(IComparable item)
        {
            // Boundaries are tried in list order, and the first one that contains the item ends
            // the search, so an empty list rejects every item. Each boundary is first converted to
            // the item's runtime type, because CompareTo on built-in types throws for an argument
            // of another type, such as the string "-1" compared against an int.
            foreach (SignalBoundary bound in Boundaries)
            {
                try
                {
                    // The converted value is stored back into the boundary. After the first call,
                    // Begin holds for example the int -1 instead of the string "-1", and later
                    // conversions to the same type return it unchanged.
                    bound.Begin = Convert.ChangeType(bound.Begin, item.GetType());
                }
                catch (Exception)
                {
                    // A boundary whose Begin cannot be converted matches no item and keeps what
                    // the user entered.
                    continue;
                }

                try
                {
                    bound.End = Convert.ChangeType(bound.End, item.GetType());
                }
                catch (Exception)
                {
                    // The same holds for an End that cannot be converted.
                    continue;
                }

                // The test is inclusive at both ends and ignores the order of Begin and End. With
                // Begin 3 and End 1, the first clause fails for item 2, but the second (2 >= 1 and
                // 2 <= 3) accepts it. Because && binds tighter than ||, the two range tests are
                // grouped as written.
                if (item.CompareTo(bound.Begin) >= 0 && item.CompareTo(bound.End) <= 0 ||
                    item.CompareTo(bound.End) >= 0 && item.CompareTo(bound.Begin) <= 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalWindowerCommand"/> class.
        /// </summary>
        public SignalWindowerCommand()
        {
            // The field is assigned directly rather than through Boundaries, so no boundary
            // parameters are created here and BoundaryParameters stays null until Boundaries is
            // first set.
            _boundaries = new List<SignalBoundary>();
            _windowtype = WindowCalculateType.Normal;
            // DistinctList returns values only while this is true.
            _distinct = true;
            this.Name = this.ViewDataID = this.LocalizedText = "SignalWindowerCommand";
            // Source starts as an empty List<int> input signal, so SourceType reports int until
            // another list is assigned.
            this.CommandParameters13.Add(new SignalCommandParameter("Source", "Source", new ParameterObject(new List<int>()), IParameterDirection.In));
            this.CommandParameters13.SetParent(this);
            // Each change of the Source value reruns EvaluateDestinations through SourceChanged.
            // The serialization callbacks below detach and reattach this same handler.
            this.CommandParameters13["Source"].ValueChanged += this.SourceChanged;
        }
        #region Parameter
        /// <summary>
        /// Parameter name constants
        /// </summary>
        public class ParameterNames
        {
            /// <summary>
            /// Source parameter
            /// </summary>
            public const string Source = "Source";
        }
        #endregion

        /// <summary>
        /// Gets the source.
        /// </summary>
        /// <value>
        /// The source.
        /// </value>
        [Category("Data")]
        public IList Source
        {
            get
            {
                // Returns null when the parameter value is not an IList. DistinctList and
                // SourceType test for that null; OnStart does not.
                return this.CommandParameters13["Source"].Parameter.Value as IList;
            }

            set
            {
                this.CommandParameters13["Source"].Parameter.Value = value;
            }
        }

        /// <summary>
        /// Windowing methods supported
        /// </summary>
        public enum WindowCalculateType
        {
            /// <summary>
            /// Accepts every item.
            /// </summary>
            All,

            /// <summary>
            /// Calculates by each boundary separately.
            /// </summary>
            Normal,
        }

        /// <summary>
        /// List of boundaries
        /// </summary>
        [Category("Configuration")]
        [Editor(typeof(BounderiesEditorEx), typeof(System.Drawing.Design.UITypeEditor))]
        public List<SignalBoundary> Boundaries
        {
            get
            {
                return this._boundaries;
            }

            set
            {
                this._boundaries = value;
                // Only assigning a list rebuilds the per-boundary parameters. Changing the items
                // of the current list in place, as WindowFunctionNormal does when converting, does
                // not reach the parameters until the next assignment.
                UpdateBoundaryParameters();
            }
        }

        /// <summary>
        /// Define windowing type
        /// </summary>
        [Category("Configuration")]
        public WindowCalculateType WindowType
        {
            get
            {
                return this._windowtype;
            }

            set
            {
                // Takes effect at the next BindDelegate call, which happens on the next OnPrepare
                // or QuickCheck. An OnStart without a prior OnPrepare still uses the previously
                // bound function.
                this._windowtype = value;
            }
        }

        /// <summary>
        /// Define if a distinct list of the source values should be built
        /// </summary>
        [Category("Configuration")]
        public bool Distinct
        {
            get
            {
                return this._distinct;
            }

            set
            {
                // When false, DistinctList returns an empty list.
                this._distinct = value;
            }
        }

        /// <summary>
        /// List of distincted values of Source list.
        /// </summary>
        public List<SignalBoundaryDistinct> DistinctList
        {
            get
            {
                // A new list is built on every read, so Checked flags set by a caller are not kept
                // between reads.
                List<SignalBoundaryDistinct> distinctList = new List<SignalBoundaryDistinct>();

                if (this.Source != null && this.Distinct)
                {
                    // Collect distinct list
                    foreach (object item in this.Source)
                    {
                        // Scan distinct list
                        bool scanResult = false;
                        // A linear scan with Equals keeps the first occurrence of each value in
                        // source order: for Source [2, 1, 2, 3], the result holds 2, 1, 3. The
                        // work grows with the square of the number of distinct values.
                        foreach (SignalBoundaryDistinct scanItem in distinctList)
                        {
                            if (scanItem.Value.Equals(item))
                            {
                                scanResult = true;
                                break;
                            }
                        }

                        if (!scanResult)
                        {
                            distinctList.Add(new SignalBoundaryDistinct(item));
                        }
                    }

                    // A value is checked when the current window function accepts it. A value that
                    // is not IComparable reaches QuickCheck as null and stays unchecked. The test
                    // does not use the boundary being iterated, so its result is the same on every
                    // pass, and with an empty Boundaries list no value is checked, even in All
                    // mode.
                    foreach (SignalBoundaryDistinct distItem in distinctList)
                    {
                        foreach (SignalBoundary item in this.Boundaries)
                        {
                            // Set Checked
                            if (QuickCheck(distItem.Value as IComparable))
                            {
                                distItem.Checked = true;
                            }
                        }
                    }
                }

                return distinctList;
            }
        }

        public Type SourceType
        {
            get
            {
                Type type = null;

                if (Source != null)
                {
                    // Derives the element type. For int[], the array branch yields int; for
                    // List<double>, the generic branch yields double. For a non-generic list such
                    // as ArrayList, the list type itself is returned, and null is returned while
                    // Source is null.
                    type = Source.GetType();
                    if (type.IsArray)
                    {
                        type = type.GetElementType();
                    }

                    if (type.IsGenericType && type.GetGenericArguments().Length > 0)
                    {
                        type = type.GetGenericArguments()[0];
                    }
                }

                return type;
            }
        }

        /// <summary>
        /// Handles a change of the source parameter
        /// </summary>
        /// <param name="sender">The source object of an Event</param>
        /// <param name="e">The value changed Event data</param>
        private void SourceChanged(object sender, ValueChangeEventArgs e)
        {
            this.EvaluateDestinations();
        }

        /// <summary>
        /// Check item if is contained in boundary
        /// </summary>
        /// <param name="item">Item to check</param>
        /// <returns>True is item is contaned in boundary, false otherwise</returns>
        private bool QuickCheck(IComparable item)
        {
            // Non-comparable values arrive here as null through the as cast in DistinctList and
            // are reported as outside the window.
            if (item == null)
            {
                return false;
            }

            // Rebinding on every call makes the answer follow the current WindowType even if
            // OnPrepare has not run since it changed.
            BindDelegate();
            return this._windowfunction(item);
        }

        /// <summary>
        /// Bind the requested delegate A function
        /// </summary>
        private void BindDelegate()
        {
            switch (this._windowtype)
            {
                case WindowCalculateType.Normal:
                    this._windowfunction = new WindowFunction(this.WindowFunctionNormal);
                    break;
                // Covers All and any value outside the declared members.
                default:
                    this._windowfunction = new WindowFunction(this.WindowFunctionDefault);
                    break;
            }
        }

        /// <summary>
        /// Gets the destinations.
        /// </summary>
        /// <value>
        /// The destinations.
        /// </value>
        internal List<WindowedSignalCommandParameter> Destinations
        {
            get
            {
                // Counts only WindowedSignalCommandParameter entries owned by this command. ToList
                // returns a separate list, so the ForEach calls that remove entries from
                // CommandParameters13 do not alter the list being walked.
                return this.CommandParameters13.OfType<WindowedSignalCommandParameter>().Where(cp => cp.Parent == this).ToList();
            }
        }

        /// <summary>
        /// Gets the data parent.
        /// </summary>
        /// <value>
        /// The data parent.
        /// </value>
        public LanvaVan.Utils.Sequencer.ICommand DataParent
        {
            get
            {
                var source = (this.CommandParameters13["Source"] as SignalCommandParameter);
                // Null when the Source parameter is missing or is not a SignalCommandParameter.
                // Otherwise, the parameter resolves the command that provides its data.
                return source != null ? source.GetDataParent(this) : null;
            }
        }

        /// <summary>
        /// Evaluates the destinations.
        /// </summary>
        private void EvaluateDestinations()
        {
            // An unconnected Source first empties the output lists and then removes the outputs
            // from the parameter collection.
            if ((this.CommandParameters13["Source"] as SignalCommandParameter).SourceParameter == null)
            {
                this.ClearDestinations();
                this.Destinations.ForEach(wscp => this.CommandParameters13.Remove(wscp));
                return;
            }
            var data = this.DataParent;
            // Without a data parent, the existing outputs are left as they are.
            if (data == null)
            {
                return;
            }

            var sources = data.CommandParameters13.SignalCommandParameterList();
            // First pass: outputs whose name no longer appears among the provider's signal
            // parameters are removed, matched by Name only.
            this.Destinations.ForEach(wscp =>
            {
                if (!sources.Any(source => source.Name == wscp.Name))
                {
                this.CommandParameters13.Remove(wscp);
            }
            });
            // Snapshot taken after the removals, used to find an existing output with the same
            // name as each provider signal.
            var destinations = this.Destinations;
            sources.ForEach(cp =>
            {
                // Provider signals with a null value, and the provider's own parameter named
                // Source, get no output.
                if (cp.Parameter != null && cp.Parameter.Value != null && !cp.Name.Equals(ParameterNames.Source))
                {
                    WindowedSignalCommandParameter found = destinations.FirstOrDefault(wscp => wscp.Name == cp.Name);
                    if (found == null)
                {
                    // A new output wraps the provider signal, is owned by this command and has the
                    // WindowedOutput type.
                    this.CommandParameters13.Add(new WindowedSignalCommandParameter(cp, this, LanvaVan.Utils.Sequencer.ParameterType.WindowedOutput));
                }
                else
                {
                    // An existing output keeps its object and is only relinked to the current
                    // provider signal rather than replaced.
                    found.SourceParameter = cp;
                }
                }
            });
        }

        /// <summary>
        /// Clears the destinations.
        /// </summary>
        private void ClearDestinations()
        {
            // Empties each output list in place, so the same list objects carry the next run's
            // results.
            this.Destinations.ForEach(wscp =>
                {
                    ((wscp.Value as IList)).Clear();
                });
        }

        private void ConvertBoundaries()
        {
            Type type = this.Source.GetType();
            if (type.IsArray)
            {
                type = type.GetElementType();
            }

            if (type.IsGenericType && type.GetGenericArguments().Length > 0)
            {
                type = type.GetGenericArguments()[0];
            }

            if (type != null)
            {
                foreach (SignalBoundary item in this.Boundaries)
                {
                    try
                    {
                        item.Begin = Convert.ChangeType(item.Begin, type);
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    try
                    {
                        item.End = Convert.ChangeType(item.End, type);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Overridable on prepare method
        /// </summary>
        /// <param name="args">incoming arguments</param>
        protected override void OnPrepare(object[] args)
        {
            // _windowfunction is not serialized, so after deserialization it is null until bound
            // here. OnStart calls it without a null check.
            BindDelegate();
            // Outputs are aligned with the provider before they are emptied, so both existing and
            // newly added outputs start the run empty.
            EvaluateDestinations();
            this.ClearDestinations();
            base.OnPrepare(args);
        }

        /// <summary>
        /// Overridable on start method
        /// </summary>
        /// <param name="args">incoming arguments</param>
        protected override void OnStart(object[] args)
        {
            // Boundary values are pulled from the named boundary parameters first, so values the
            // sequencer set on them replace what Boundaries held.
            UpdateBoundaries();
            // Each index of Source is tested once. In Normal mode each item must be a non-null
            // IComparable, because WindowFunctionNormal calls GetType and CompareTo on it.
            for (int j = 0; j < this.Source.Count; j++)
            {
                if (this._windowfunction((this.Source[j] as IComparable)))
                {
                    // Each output takes the element at the same index of its own provider signal.
                    // Example: with Source [0, 5, -1, 2], one boundary -1..1 and a provider signal
                    // [10, 20, 30, 40], the output receives 10 and 30.
                    this.Destinations.ForEach(wscp => {
                            IList source = wscp.SourceParameter.Value as IList;
                            IList dest = wscp.Value as IList;

                            // Provider signals shorter than Source contribute nothing for the
                            // indexes past their end.
                            if (j < source.Count)
                            {
                                // For a generic list such as List<double>, the element is
                                // converted to that element type, so an int 3 becomes 3.0. Other
                                // lists receive the element unchanged.
                                if (dest.GetType().IsGenericType)
                                {
                                    Type destElementType = dest.GetType().GetGenericArguments()[0];
                                    dest.Add(Convert.ChangeType(source[j], destElementType));
                                }
                                else
                                {
                                    dest.Add(source[j]);
                                }
                            }
                    });
                }
            }

            base.OnStart(args);
        }

        /// <summary>
        /// Always returns Signal Windower Command type
        /// </summary>
        public override EnumCommandType Type
        {
            get
            {
                return EnumCommandType.SignalWindower;
            }
        }

        /// <summary>
        /// Gets the analysis editor.
        /// </summary>
        /// <returns>
        /// The <c>IAnalysisEditor</c> for this command
        /// </returns>
        public IAnalysisEditor GetAnalysisEditor()
        {
            // A new editor control bound to this command is created on every call.
            return new WindowerEditorControl(this);
        }

        /// <summary>
        /// Gets the boundary parameters.
        /// </summary>
        /// <value>
        /// The boundary parameters.
        /// </value>
        public CommandParameters13 BoundaryParameters
        {
            // Holds the parameters created by the last Boundaries assignment; null before the
            // first one.
            get { return _boundaryParameters; }
        }

        /// <summary>
        /// Gets the boundary begin text.
        /// </summary>
        /// <value>
        /// The boundary begin.
        /// </value>
        public string BoundaryBegin
        {
            // This text is also the prefix of the begin parameter names built by
            // UpdateBoundaryParameters and UpdateBoundaries.
            get { return Properties.Resources.BoundaryBegin; }
        }

        /// <summary>
        /// Gets the boundary end text.
        /// </summary>
        /// <value>
        /// The boundary end.
        /// </value>
        public string BoundaryEnd
        {
            get { return Properties.Resources.BoundaryEnd; }
        }

        /// <summary>
        /// Updates the boundary parameters.
        /// </summary>
        private void UpdateBoundaryParameters()
        {
            // Locks on this instance, the same lock UpdateBoundaries takes, so the parameters are
            // not rebuilt while values are being copied back into the boundaries.
            lock (this)
            {
                if (_boundaryParameters == null)
                {
                    _boundaryParameters = new CommandParameters13();
                }

                // Remove old parameters
                foreach (ICommandParameter boundaryParameter in _boundaryParameters)
                {
                    // All parameters from the previous build are taken out first. Boundaries that
                    // no longer exist, such as a third one after the list shrank to two, therefore
                    // leave no parameters behind.
                    if (base.CommandParameters13.Contains(boundaryParameter))
                    {
                        base.CommandParameters13.Remove(boundaryParameter);
                    }
                }

                // Collects this build's parameters, which replace the previous set at the end.
                CommandParameters13 newBoundaryParameters = new CommandParameters13();
                // Add new parameters
                for (int i = 0; i < Boundaries.Count; i++)
                {
                    ICommandParameter parameter;

                    // Boundary Begin
                    string boundaryBeginParameterName = string.Format("{0} {1}", Properties.Resources.BoundaryBegin, i + 1);
                    // Names are the resource text plus the 1-based index, so with a begin text of
                    // "Begin" the first boundary would give "Begin 1". A previous parameter of
                    // that name is reused so its object is kept.
                    if (_boundaryParameters.Contains(boundaryBeginParameterName))
                    {
                        parameter = _boundaryParameters[boundaryBeginParameterName];
                    }
                    else
                    {
                        // New boundary parameters are signal constants with direction In.
                        parameter = new CommandParameter(this, boundaryBeginParameterName, string.Empty, new ParameterObject(), IParameterDirection.In, string.Empty, ParameterType.SignalConstant);
                    }
                    // The Begin value is pushed from the boundary into the parameter;
                    // UpdateBoundaries later copies in the opposite direction.
                    parameter.Value = Boundaries[i].Begin;
                    parameter.ValueChanged += (s, e) => { };

                    // Need to re-register to be recognized by the sequencer.
                    if (base.CommandParameters13.Contains(boundaryBeginParameterName))
                    {
                        base.CommandParameters13.Remove(base.CommandParameters13[boundaryBeginParameterName]);
                    }
                    base.CommandParameters13.Add(parameter);
                    newBoundaryParameters.Add(parameter);

                    // Boundary End
                    string boundaryEndParameterName = string.Format("{0} {1}", Properties.Resources.BoundaryEnd, i + 1);
                    if (_boundaryParameters.Contains(boundaryEndParameterName))
                    {
                        parameter = _boundaryParameters[boundaryEndParameterName];
                    }
                    else
                    {
                        parameter = new CommandParameter(this, boundaryEndParameterName, string.Empty, new ParameterObject(), IParameterDirection.In, string.Empty, ParameterType.SignalConstant);
                    }
                    parameter.Value = Boundaries[i].End;

                    // Need to re-register to be recognized by the sequencer.
                    if (base.CommandParameters13.Contains(boundaryEndParameterName))
                    {
                        base.CommandParameters13.Remove(base.CommandParameters13[boundaryEndParameterName]);
                    }
                    base.CommandParameters13.Add(parameter);
                    newBoundaryParameters.Add(parameter);
                }

                // Only this build's parameters are remembered, so the next call removes exactly
                // these.
                _boundaryParameters = newBoundaryParameters;
            }
        }

        /// <summary>
        /// Updates the boundaries.
        /// </summary>
        private void UpdateBoundaries()
        {
            lock (this)
            {
                // Uses the same naming as UpdateBoundaryParameters. A boundary without a matching
                // parameter keeps its current values.
                for (int i = 0; i < Boundaries.Count; i++)
                {
                    string boundaryBeginParameterName = string.Format("{0} {1}", Properties.Resources.BoundaryBegin, i + 1);
                    if (base.CommandParameters13.Contains(boundaryBeginParameterName))
                    {
                        Boundaries[i].Begin = CommandParameters13[boundaryBeginParameterName].Value;
                    }

                    string boundaryEndParameterName = string.Format("{0} {1}", Properties.Resources.BoundaryEnd, i + 1);
                    if (base.CommandParameters13.Contains(boundaryEndParameterName))
                    {
                        Boundaries[i].End = CommandParameters13[boundaryEndParameterName].Value;
                    }
                }
            }
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            if (this.CommandParameters13["Source"] != null)
            {
                // Detaches SourceChanged while the object graph is being written.
                this.CommandParameters13["Source"].ValueChanged -= this.SourceChanged;
            }
        }

        [OnSerialized]
        private void OnSerialized(StreamingContext context)
        {
            if (this.CommandParameters13["Source"] != null)
            {
                // Removing before adding leaves exactly one subscription, whether or not the
                // handler was still attached.
                this.CommandParameters13["Source"].ValueChanged -= this.SourceChanged;
                this.CommandParameters13["Source"].ValueChanged += this.SourceChanged;
            }
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (this.CommandParameters13["Source"] != null)
            {
                // The handler stays detached while the source link is restored below and is
                // attached once at the end.
                this.CommandParameters13["Source"].ValueChanged -= this.SourceChanged;
            }

            SignalCommandParameter sourceParameter = this.CommandParameters13["Source"] as SignalCommandParameter;
            // Only a Source parameter that came back without a link is repaired.
            if (sourceParameter != null && sourceParameter.SourceParameter == null)
            {
                // The link is rebuilt from the first data provider parameter found for Source and
                // the first command containing it. Within that command, the first parameter whose
                // Value equals the Source value by Equals becomes the SourceParameter.
                var dataProviderParameters = CommandModel.FindAllDataProviderCommandParameters(this, sourceParameter);
                if (dataProviderParameters != null && dataProviderParameters.Count > 0)
                {
                    var sourceCommands = CommandModel.FindAllCommandsContainingParameter(this, dataProviderParameters[0]);
                    if (sourceCommands != null && sourceCommands.Count > 0 && sourceCommands[0] != null)
                    {
                        foreach (var sourceParam in sourceCommands[0].CommandParameters13)
                        {
                            if (sourceParam.Value != null && sourceParameter.Value != null && sourceParam.Value.Equals(sourceParameter.Value))
                            {
                                sourceParameter.SourceParameter = sourceParam;
                                break;
                            }
                        }
                    }
                }
            }

            if (this.CommandParameters13["Source"] != null)
            {
                // Attached last, so the command reacts to Source changes again once the link is in
                // place.
                this.CommandParameters13["Source"].ValueChanged += this.SourceChanged;
            }
        }
    }
}
