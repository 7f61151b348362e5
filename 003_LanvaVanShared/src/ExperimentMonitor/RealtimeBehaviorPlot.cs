/*
 * Streams the X and Y signal values of a command into a live 2D plot hosted by one of four shared
 * plot controllers, chosen by the command's plot number. Attach resolves the two signals, records
 * handlers for command state changes and updater events, subscribes them, and creates an empty
 * dataset on a background task; Release unsubscribes the same handlers. A Running state starts a
 * new pass by resetting the point counter and, if the dataset is real-time, swapping in a fresh
 * one. Updater events and finished states then pull the current signal lists, apply merged plot
 * settings once per pass, append only the unseen points, rebuild drawables and refresh the view.
 * The dataset, counter and setup flag are shared across threads and guarded by locking on this
 * instance, while dataset list changes lock the plot's Datasets collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.FunctionHandlers.CommandUpdaters;
using LanvaVan.Graphics;
using LanvaVan.Graphics.Settings;
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using LanvaVan.Maths;
using LanvaVan.Maths.Commands.Filters;
using LanvaVan.NPlot;
using LanvaVan.Shared.ViewControllers;
using LanvaVan.Utils;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Controllers;

namespace LanvaVan.Shared.ExperimentMonitor
{
    /// <summary>
    /// Acts as one real-time behavior provider for a single command, drawing into the controller at
    /// Index of the base class's Controls.
    /// </summary>
    internal class RealtimeBehaviorPlot : RealtimeBehaviorProvider
    {
        /// <summary>
        /// Zero-based slot in Controls of the controller this plot draws into; set only in the
        /// constructor.
        /// </summary>
        private readonly int Index;
        private ICommandParameter _xSignal;
        private ICommandParameter _ySignal;
        /// <summary>
        /// Number of points of the current pass already handed to the dataset; AddData skips this
        /// many, and a Running state resets it to 0.
        /// </summary>
        private int _count;
        private IDataset _plotDataSet;
        /// <summary>
        /// True once UpdateDataSetup has run for the current pass, so axes, legend and visibility
        /// are applied only on the first data of each run.
        /// </summary>
        private bool _updated;
        /// <summary>
        /// Cap on the total points of visible, non-real-time older datasets; read in Initialize
        /// with a default of 30000 and enforced only when UseMaximumPoints is set.
        /// </summary>
        private int MaximumPoints;
        private bool UseMaximumPoints;
        private bool ShowSerial;
        /// <summary>
        /// When positive, datasets are created with AddNewRealTime of this size; only the
        /// single-updater branch of Initialize sets it above 0.
        /// </summary>
        private int DatasetSize;
        private string InstrumentDescription;
        private string Instrument;
        /// <summary>
        /// Taken from IsRealtimePlot; when false, Initialize records no handlers, so Attach
        /// subscribes to nothing.
        /// </summary>
        private readonly bool Enabled = true;

        /// <summary>
        /// Commands whose state changes this plot listens to, keyed by command so each gets at most
        /// one handler; filled by Initialize, subscribed by Attach, unsubscribed by Release.
        /// </summary>
        private readonly Dictionary<IExecCommand, CommandStateChangeEventHandler> _stateEvents =
            new Dictionary<IExecCommand, CommandStateChangeEventHandler>();
        /// <summary>
        /// Updaters whose UpdateEvent feeds new data, stored with the exact delegate so Release can
        /// remove the same one it added.
        /// </summary>
        private readonly Dictionary<CommandUpdater, EventHandler<ResetEventArgs>> _updaterEvents =
            new Dictionary<CommandUpdater, EventHandler<ResetEventArgs>>();

        /// <summary>
        /// Commands that are not SignalSetCommand keep slot 0 and stay enabled.
        /// </summary>
        public RealtimeBehaviorPlot(IExecCommand command)
            : base(command)
        {
            Index = 0;
            Enabled = true;
            SignalSetCommand setCommand = command as SignalSetCommand;
            if (setCommand != null)
            {
                // RealtimePlot is one-based: a value of 3 gives Index 2, and 0 or negative values
                // become 0.
                Index = setCommand.RealtimePlot - 1;
                if (Index < 0) Index = 0;
                if (Index > 4) Index = 4;
                Enabled = setCommand.IsRealtimePlot;
            }
        }

        /// <summary>
        /// Declares four controller roles of the same type, all shareable; each read builds a new
        /// descriptor.
        /// </summary>
        public static RealtimeBehaviorDescriptor Descriptor
        {
            get
            {
                return new RealtimeBehaviorDescriptor
                            {
                                RealtimeBehaviorProviderType = typeof (RealtimeBehaviorPlot),
                                RealtimeBehaviorControls =
                                    {
                                        new RealtimeBehaviorControl
                                            {
                                                Type = typeof (PeldaDorController),
                                                Role = "PlotController1",
                                                CanShare = true
                                            },
                                        new RealtimeBehaviorControl
                                            {
                                                Type = typeof (PeldaDorController),
                                                Role = "PlotController2",
                                                CanShare = true
                                            },
                                        new RealtimeBehaviorControl
                                            {
                                                Type = typeof (PeldaDorController),
                                                Role = "PlotController3",
                                                CanShare = true
                                            },
                                        new RealtimeBehaviorControl
                                            {
                                                Type = typeof (PeldaDorController),
                                                Role = "PlotController4",
                                                CanShare = true
                                            },
                                    }
                            };
            }
        }

        private PeldaDorController PeldaDorController
        {
            // This returns null when the control at Index is not an PeldaDorController, and every
            // caller checks for that null.
            get { return Controls == null ? null : Controls[Index] as PeldaDorController; }
        }

        private IPeldaDor PeldaDor
        {
            get { return PeldaDorController == null ? null : PeldaDorController.PeldaDor; }
        }

        /// <summary>
        /// Does nothing unless a controller with a plot sits at Index; otherwise Initialize
        /// rebuilds both handler tables and each recorded handler is subscribed under the instance
        /// lock.
        /// </summary>
        protected override void Attach()
        {
            lock (this)
            {
                if ((PeldaDorController == null) || (PeldaDor == null)) return;
                Initialize();
                foreach (KeyValuePair<IExecCommand, CommandStateChangeEventHandler> kvp in _stateEvents)
                    kvp.Key.CommandStateChanged += kvp.Value;
                foreach (
                    KeyValuePair<CommandUpdater, EventHandler<ResetEventArgs>> kvp in _updaterEvents)
                    kvp.Key.UpdateEvent += kvp.Value;
            }
        }

        /// <summary>
        /// Unsubscribes with the delegates stored at Attach time, then empties the tables so a
        /// later Attach starts from a clean Initialize.
        /// </summary>
        protected override void Release()
        {
            lock (this)
            {
                foreach (KeyValuePair<IExecCommand, CommandStateChangeEventHandler> kvp in _stateEvents)
                    kvp.Key.CommandStateChanged -= kvp.Value;
                foreach (
                    KeyValuePair<CommandUpdater, EventHandler<ResetEventArgs>> kvp in _updaterEvents)
                    kvp.Key.UpdateEvent -= kvp.Value;
                _stateEvents.Clear();
                _updaterEvents.Clear();
            }
        }

        /// <summary>
        /// Reads the display settings, resolves the X and Y signals, picks how new data will be
        /// signalled, and starts creating the target dataset.
        /// </summary>
        private void Initialize()
        {
            _stateEvents.Clear();
            _updaterEvents.Clear();
            // When disabled, the tables stay empty and no signals or dataset are set up.
            if (!Enabled) return;

            MaximumPoints = Convert.ToInt32(Overall.Settings.Settings
                                            .GraphicalSettingsOverall.GetValue("MaxPointsInRealtimeView", 30000));
            UseMaximumPoints = Convert.ToBoolean(Overall.Settings.Settings
                                            .GraphicalSettingsOverall.GetValue("UseMaxPointsInRealtimeView", true));
            ShowSerial = Convert.ToBoolean(Overall.Settings.Settings
                                            .GraphicalSettingsOverall.GetValue("ShowSerialInLegend", true));
            // The root sequence supplies the instrument text used in the legend; for other roots
            // both fields keep their previous values.
            ExtendedSequence seq = CommandModel.FindRootOfCommandModel(Command) as ExtendedSequence;
            if (seq != null)
            {
                InstrumentDescription = seq.InstrumentDescription;
                Instrument = seq.Instrument;
            }
            IExecCommand parent = Command;
            // For a SignalSetCommand, the actual parameters live on its parent command, so lookups
            // below use that parent.
            if ((parent != null) && (parent is SignalSetCommand)) parent = parent.Parent;
            if (parent != null)
            {
                // Searches the command's own parameters under three candidate names, then replaces
                // the match with the parent's parameter of the same Parameter when one exists.
                _xSignal = Command.CommandParameters13.FindSignal("X", "InputX", "ResultX");
                if (_xSignal != null)
                {
                    ICommandParameter param = parent.CommandParameters13.FindParameter(_xSignal.Parameter);
                    if (param != null) _xSignal = param;
                }
                _ySignal = Command.CommandParameters13.FindSignal("Y", "InputY", "ResultY");
                if (_ySignal != null)
                {
                    ICommandParameter param = parent.CommandParameters13.FindParameter(_ySignal.Parameter);
                    if (param != null) _ySignal = param;
                }
                if (_xSignal != null && _ySignal != null)
                {
                    // Reset so a previous Initialize cannot leave a stale real-time size behind.
                    DatasetSize = 0;
                    // subscribe for new data
                    List<ICommandParameter> xparameters = CommandModel.FindAllDataProviderCommandParameters(Command, _xSignal);
                    List<ICommandParameter> yparameters = CommandModel.FindAllDataProviderCommandParameters(Command, _ySignal);
                    // Taken when the first X and Y data providers share one FunctionHandler with
                    // an updater: that updater watches both signal names and its UpdateEvent
                    // drives live updates, while the handler's state changes mark run start and
                    // end.
                    if (Command is SignalSetCommand && xparameters.Count > 0 && yparameters.Count > 0 &&
                        xparameters[0].Parent != null && xparameters[0].Parent.Equals(yparameters[0].Parent) &&
                        xparameters[0].Parent is FunctionHandler && ((FunctionHandler)xparameters[0].Parent).CommandUpdater != null)
                    {
                        FunctionHandler fh = xparameters[0].Parent as FunctionHandler;
                        fh.CommandUpdater.AddParameterToWatch(_xSignal.Name);
                        fh.CommandUpdater.AddParameterToWatch(_ySignal.Name);
                        if (!_updaterEvents.ContainsKey(fh.CommandUpdater))
                            _updaterEvents.Add(fh.CommandUpdater, UpdateEvent);
                        // The real-time buffer size comes from the merged dataset settings of the
                        // command and its ancestors.
                        DatasetSize = GetMergedTables(Command).dst.RealtimeDatasetSize;
                        if (!_stateEvents.ContainsKey(fh))
                            _stateEvents.Add(fh, execcommand_CommandStateChanged);
                    }
                    else if (Command is SignalSetCommand && xparameters.Count > 0 && yparameters.Count > 0)
                    {
                        // Otherwise each provider's parent command is watched for state changes
                        // only, so data arrives when a provider finishes rather than point by
                        // point.
                        foreach (ICommandParameter cp in xparameters)
                            AddStateChangedEvent(cp);
                        foreach (ICommandParameter cp in yparameters)
                            AddStateChangedEvent(cp);
                    }
                    else if ((Command != null) && Command.CommandParameters13 != null &&
                        Command.CommandParameters13.DrawableCommandParameterList().Any() &&
                        (Command != null) && !_stateEvents.ContainsKey(Command))
                        _stateEvents.Add(Command, execcommand_CommandStateChanged);
                    // The dataset is created on a thread-pool task under the instance lock; any
                    // dataset left from a previous Initialize loses its legend text so only the
                    // new one is labelled.
                    Task.Factory.StartNew(() =>
                                              {
                                                  lock (this)
                                                  {
                                                      if (_plotDataSet != null) _plotDataSet.LegendText = null;
                                                      if (DatasetSize > 0)
                                                          _plotDataSet = PeldaDor.Datasets.AddNewRealTime(DatasetSize);
                                                      else
                                                          _plotDataSet = PeldaDor.Datasets.AddNew();
                                                  }
                                              });
                }
            }
        }       

        /// <summary>
        /// Records a state handler for the command that owns the parameter, skipping parameters
        /// without a parent and commands already recorded.
        /// </summary>
        private void AddStateChangedEvent(ICommandParameter cp)
        {
            if (cp.Parent == null) return;
            IExecCommand cmd = cp.Parent;
            if (cmd == null) return;
            if (!_stateEvents.ContainsKey(cmd))
                _stateEvents.Add(cmd, execcommand_CommandStateChanged);
        }

        /// <summary>
        /// Makes the new dataset visible, hides datasets whose X unit, default-Y-axis flag or Y
        /// unit differ from it, and then trims older visible data to the point cap.
        /// </summary>
        private bool ActivateDataset(IDataset dataset)
        {
            //current realtime dataset should be visible
            dataset.Visible = true;
            //make all data with the same data-unit visible, other have to be hidden (and not cleared!?).
            lock (PeldaDor.Datasets)
            {
                // Running total of points in visible, non-real-time datasets other than the one
                // being activated.
                long points = 0;
                // don't check the maxpoints for invisible datasets
                foreach (IDataset d in PeldaDor.Datasets)
                {
                    //datasets with different unitx - don't show realtime
                    if (dataset.UnitX != null && !dataset.UnitX.Equals(d.UnitX) ||
                        d.UnitX != null && !d.UnitX.Equals(dataset.UnitX))
                        d.Visible = false;                        
                    //datasets with the same unitx
                    else    
                    {                        
                        //datasets with different default-y-axes - don't show realtime
                        if (dataset.UseDefaultYAxis != d.UseDefaultYAxis)
                            d.Visible = false;
                        //datasets with same default-y-axes
                        else
                        {
                            //datasets with different unity - don't show realtime
                            if (dataset.UnitY != null && !dataset.UnitY.Equals(d.UnitY) ||
                                d.UnitY != null && !d.UnitY.Equals(dataset.UnitY))
                                d.Visible = false;   
                            //the rest with the same units - will be handled in maxoints
                        }
                    }
                    if (d.Visible && !d.IsRealTime && !d.Equals(dataset))
                    {
                        // A dataset counts as many points as its shorter coordinate list, for
                        // example 500 X values and 480 Y values count as 480.
                        points += Math.Min(d.X.Values.Count, d.Y.Values.Count);
                    }
                }
                //check the max-points                    
                if (UseMaximumPoints)
                {
                    // Datasets are hidden, cleared and removed in collection order until the total
                    // drops below the cap. Example with a cap of 30000 and visible older datasets
                    // of 20000, 15000 and 10000 points: the total 45000 removes the first, leaving
                    // 25000, and the loop then stops at the second.
                    List<IDataset> deletelist = new List<IDataset>();
                    foreach (IDataset d in PeldaDor.Datasets)
                    {
                        if (d.Visible && !d.IsRealTime && !d.Equals(dataset))
                        {

                            if (points < MaximumPoints)
                                break;
                            d.Visible = false;
                            points -= Math.Min(d.X.Values.Count, d.Y.Values.Count);
                            d.Clear();
                            deletelist.Add(d);
                        }
                    }
                    // Removal happens after the enumeration because changing PeldaDor.Datasets
                    // while iterating it would throw.
                    foreach (IDataset d in deletelist)
                        PeldaDor.Datasets.Remove(d);
                }
            }
            // Markers from the previous live dataset would otherwise stay on screen.
            PeldaDor.ClearRealTimeLatestValueMarkers();
            return true;
        }

        /// <summary>
        /// Holds the three settings tables (general plot, dataset and drawable) produced by one
        /// merge pass.
        /// </summary>
        private struct MergedSettingsTables
        {
            public NPlotSettingsTable st;
            public NPlotDatasetSettingsTable dst;
            public NPlotDrawableSettingsTable drawst;
        }
        
        /// <summary>
        /// Starts from the command's own three tables, or empty ones when it has none or a cast
        /// fails, then merges in the tables of each ancestor up to the root, and finally the
        /// overall graphical settings.
        /// </summary>
        private MergedSettingsTables GetMergedTables(IExecCommand command)
        {
            MergedSettingsTables tables = default(MergedSettingsTables);
            if (command.GeneralSettingsTable != null) tables.st = command.GeneralSettingsTable.NPlotSettingsTable2D as NPlotSettingsTable;
            if (tables.st == null) tables.st = new NPlotSettingsTable2D();
            //then the local settings
            if (command.GeneralSettingsTable != null) tables.dst = command.GeneralSettingsTable.NPlotDatasetSettingsTable2D as NPlotDatasetSettingsTable;
            if (tables.dst == null) tables.dst = new NPlotDatasetSettingsTable2D();

            if (command.GeneralSettingsTable != null) tables.drawst = command.GeneralSettingsTable.NPlotDrawableSettingsTable2D as NPlotDrawableSettingsTable;
            if (tables.drawst == null) tables.drawst = new NPlotDrawableSettingsTable();
            // The loop visits ancestors only; the command's own tables were already taken above.
            command = command.Parent;
            while (command != null)
            {
                if (command.GeneralSettingsTable != null)
                {
                    tables.st.MergeWithTable(command.GeneralSettingsTable.NPlotSettingsTable2D);
                    tables.dst.MergeWithTable(command.GeneralSettingsTable.NPlotDatasetSettingsTable2D);
                    tables.drawst.MergeWithTable(command.GeneralSettingsTable.NPlotDrawableSettingsTable2D);
                }
                command = command.Parent;
            }
            tables.st.MergeWithTable(Overall.Settings.Settings.GraphicalSettingsOverall.NPlotSettingsTable2D);
            tables.dst.MergeWithTable(Overall.Settings.Settings.GraphicalSettingsOverall.NPlotDatasetSettingsTable2D);
            tables.drawst.MergeWithTable(Overall.Settings.Settings.GraphicalSettingsOverall.NPlotDrawableSettingsTable2D);
            return tables;
        }

        /// <summary>
        /// Applies merged plot and dataset settings to the plot, sets units and legend on the
        /// dataset, fills empty axis labels, enables the plot and axes, activates the dataset and
        /// marks the pass as set up.
        /// </summary>
        private void UpdateDataSetup()
        {
            MergedSettingsTables tables = GetMergedTables(Command);
            //break up to avoid exceptions in tablewrapper
            bool defaultyaxis = true;
            // The Y-axis choice defaults to the default axis when no dataset table exists, and the
            // general table is applied with it.
            if (tables.dst != null) defaultyaxis = tables.dst.UseDefaultYAxis;
            if (tables.st != null) tables.st.ApplyTo(PeldaDor, defaultyaxis);
            //but don't overwrite readout set labels
            string label_x_old = tables.st.Axis_X.Label;
            string label_y_old = tables.st.Axis_Y.Label;

            if (tables.dst != null) tables.dst.ApplyTo(PeldaDor, _plotDataSet);
            _plotDataSet.UnitX = _xSignal.Unit;
            _plotDataSet.UnitY = _ySignal.Unit;
            // With ShowSerial on, the legend reads like "Scan (Desc)" using the instrument
            // description, falls back to the instrument name, and otherwise is the command text
            // alone.
            if (ShowSerial && !string.IsNullOrEmpty(InstrumentDescription))
                _plotDataSet.LegendText = string.Format("{0} ({1})", Command.Text, InstrumentDescription);
            else if (ShowSerial && !string.IsNullOrEmpty(Instrument))
                _plotDataSet.LegendText = string.Format("{0} ({1})", Command.Text, Instrument);
            else
                _plotDataSet.LegendText = Command.Text;

            // The X label comes from the first data provider parameter when there is one, else the
            // resolved signal, formatted as "Text (Unit)" or just the text when the unit is empty.
            if (string.IsNullOrEmpty(PeldaDor.Axes[0].Label) || string.IsNullOrEmpty(label_x_old)) // must_replace_label
            {
                ICommandParameter x = _xSignal;
                List<ICommandParameter> xparameters = CommandModel.FindAllDataProviderCommandParameters(Command, _xSignal);
                if (xparameters.Count > 0) x = xparameters[0];
                if (string.IsNullOrEmpty(x.Unit))
                    PeldaDor.Axes[0].Label = x.Text;
                else
                    PeldaDor.Axes[0].Label = string.Format("{0} ({1})", x.Text, x.Unit);
            }
            // Axis 1 is the default Y axis and axis 2 the alternate one, chosen by the dataset's
            // flag after the dataset settings were applied.
            int ydataset = _plotDataSet.UseDefaultYAxis ? 1 : 2;
            if (string.IsNullOrEmpty(PeldaDor.Axes[ydataset].Label) || string.IsNullOrEmpty(label_y_old))
            {
                ICommandParameter y = _ySignal;
                List<ICommandParameter> yparameters = CommandModel.FindAllDataProviderCommandParameters(Command, _ySignal);
                if (yparameters.Count > 0) y = yparameters[0];
                if (string.IsNullOrEmpty(y.Unit))
                    PeldaDor.Axes[ydataset].Label = y.Text;
                else
                    PeldaDor.Axes[ydataset].Label = string.Format("{0} ({1})", y.Text, y.Unit);
            }

            // The control is enabled through the controller's Update so the change runs in
            // whatever context that controller provides.
            PeldaDorController.Update(() =>
                                         {
                                             ((System.Windows.Forms.Control)(PeldaDor as NPlot2DPlot)).Enabled = true;
                                         });
            PeldaDor.Axes[0].Enabled = true;
            PeldaDor.Axes[ydataset].Enabled = true;
            ActivateDataset(_plotDataSet);
            _updated = true;
        }

        /// <summary>
        /// Appends only the points of the current pass that the dataset has not yet received.
        /// Example: a first call with 100 values each adds 100 points and sets _count to 100; a
        /// later call with 150 values skips 100 and adds 50.
        /// </summary>
        private void AddData(IList xdata, IList ydata)
        {
            lock (this)
            {
                // A dataset that is not real-time is cleared before points are added.
                if (!_plotDataSet.IsRealTime)
                    _plotDataSet.Clear();
                int n = Math.Max(xdata.Count, ydata.Count);
                // Elements must be boxed doubles; anything else makes Cast throw, which
                // UpdateData's catch then logs.
                xdata = xdata.Cast<double>().Take(n).Skip(_count).ToList();
                ydata = ydata.Cast<double>().Take(n).Skip(_count).ToList();
                _plotDataSet.AddDataPoints(xdata, ydata);
                // _count goes back to 0 when the command runs again (a repeat, the next scan).
                _count = n;
            }
         }

        /// <summary>
        /// Rebuilds the dataset's drawables from scratch on every update from the command's
        /// drawable parameters; null values and value types not listed below add nothing.
        /// </summary>
        private void AddDrawables()
        {
            _plotDataSet.DrawableItems.Clear();
            //drawables and drawable-sets
            foreach (ICommandParameter cp in Command.CommandParameters13.DrawableCommandParameterList())
            {
                if (cp.Value != null)
                {
                    #region draw result commands
                    // A single result function or a list of them becomes plot functions whose X
                    // spans the range and whose Y is computed from X.
                    if (cp.Value is ResultFunction<double>)
                    {
                        _plotDataSet.DrawableItems.Add(new NPlotFunction(
                                                      FunctionRelationX.Range,
                                                      FunctionRelationY.FromX,
                                                      null, null, (ResultFunction<double>)cp.Value));
                    }
                    else if (cp.Value is List<ResultFunction<double>>)
                    {
                        foreach (ResultFunction<double> f in ((List<ResultFunction<double>>)cp.Value))
                            _plotDataSet.DrawableItems.Add(new NPlotFunction(
                                                       FunctionRelationX.Range,
                                                       FunctionRelationY.FromX, null, null, f));
                    }
                    else if (cp.Value is ResultFreeDraw)
                    {
                        // Free-draw results become named lines from their X, Y and Z data, one
                        // line per list entry.
                        ResultFreeDraw rfd = cp.Value as ResultFreeDraw;
                        _plotDataSet.DrawableItems.Add(new NPlotLine(cp.Name, rfd.X, rfd.Y, rfd.Z));
                    }
                    else if (cp.Value is List<ResultFreeDraw>)
                    {
                        foreach (ResultFreeDraw rfd in (List<ResultFreeDraw>)cp.Value)
                            _plotDataSet.DrawableItems.Add(new NPlotLine(cp.Name, rfd.X, rfd.Y, rfd.Z));
                    }
                    else if (cp.Value is ResultPoint)
                    {
                        NPlotPoint point = new NPlotPoint(cp.Name, (ResultPoint)cp.Value);
                        _plotDataSet.DrawableItems.Add(point);
                    }
                    else if (cp.Value is List<ResultPoint>)
                    {
                        foreach (ResultPoint rp in (List<ResultPoint>)cp.Value)
                        {
                            NPlotPoint point = new NPlotPoint(cp.Name, rp);
                            _plotDataSet.DrawableItems.Add(point);
                        }
                    }
                    else if (cp.Value is ResultVerticalLine)
                    {
                        // A vertical line result is wrapped in a generic drawable holding a line
                        // at the result's X position.
                        NPlotDrawable<Drawable> v = new NPlotDrawable<Drawable>(cp.Name);
                        v.InternalDrawable = new VerticalLine { X = ((ResultVerticalLine)cp.Value).X };
                        _plotDataSet.DrawableItems.Add(v);
                    }
                    #endregion
                }

            }
        }

        /// <summary>
        /// Running starts a new pass; any finished state may trigger one last data pull. Exceptions
        /// are written to the console and the trace instead of escaping to the command that raised
        /// the event.
        /// </summary>
        void execcommand_CommandStateChanged(object sender, CommandStateEventArgs e)
        {
            try
            {
                if (e.CommandState == CommandState.Running)
                {
                    lock (this)
                    {
                        // Clearing the flag makes the first data of the new run reapply settings
                        // and visibility.
                        _updated = false;
                        // A run starts its signals from their first point again.
                        _count = 0;
                        // A real-time dataset from the last run is turned into a normal dataset,
                        // keeping its points on screen, and a fresh dataset is created
                        // asynchronously for the new run.
                        if (_plotDataSet.IsRealTime)
                        {
                            _plotDataSet.IsRealTime = false;
                            Task.Factory.StartNew(() =>
                                                      {
                                                          lock (this)
                                                          {
                                                              if (_plotDataSet != null) _plotDataSet.LegendText = null;
                                                              if (DatasetSize > 0)
                                                                  _plotDataSet =
                                                                      PeldaDor.Datasets.AddNewRealTime(DatasetSize);
                                                              else
                                                                  _plotDataSet = PeldaDor.Datasets.AddNew();
                                                          }
                                                      });
                        }
                    }
                }
                else if (CommandStateHelper.IsFinished(e.CommandState))
                {
                    bool runFinalUpdate = false;
                    lock (this)
                    {
                        // Because && binds tighter than ||, this reads as not real-time, or
                        // real-time with both X and Y still empty.
                        runFinalUpdate = (!_plotDataSet.IsRealTime || _plotDataSet.X.Values.Count == 0 &&
                                    _plotDataSet.Y.Values.Count == 0);
                    }
                    // The final update runs outside the lock, since AddData takes the same lock
                    // again.
                    if (runFinalUpdate)
                        UpdateEvent(sender, new ResetEventArgs(false));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                Console.WriteLine(ex.StackTrace);
                EcoTrace.TraceError(ex.Message, null, "execcommand_CommandStateChanged");
            }
        }

        /// <summary>
        /// Ignored until a controller, plot and both signals exist; a reset notification never adds
        /// data.
        /// </summary>
        private void UpdateEvent(object sender, ResetEventArgs e)
        {
            if ((PeldaDorController == null) || (PeldaDor == null) || (_xSignal == null) || (_ySignal == null)) return;
            if (!e.Reset) UpdateData();
        }

        /// <summary>
        /// Pulls the full X and Y value lists from the signals and pushes any new points, drawables
        /// and a refresh to the plot; empty or non-list values do nothing.
        /// </summary>
        private void UpdateData()
        {
            try
            {
                IList xdata = _xSignal.Parameter.Value as IList;
                IList ydata = _ySignal.Parameter.Value as IList;
                if (xdata != null && xdata.Count > 0 && ydata != null && ydata.Count > 0)
                {
                    // A dataset that was removed from the plot is cleared and added back before
                    // new points are appended.
                    if (!PeldaDor.Datasets.Contains(_plotDataSet))
                    {
                        lock (PeldaDor.Datasets)
                        {
                            _plotDataSet.Clear();
                            PeldaDor.Datasets.Add(_plotDataSet);
                        }
                    }
                    if (!_updated)
                    {
                        UpdateDataSetup();
                    }
                    AddData(xdata, ydata);
                    AddDrawables();                    
                    // The refresh is skipped when another thread holds the plot's monitor; a later
                    // update refreshes instead.
                    if (PeldaDor != null && Monitor.TryEnter(PeldaDor))
                        try
                        {
                            PeldaDorController.Update(RefreshRealTime);
                        }
                        finally
                        {
                            Monitor.Exit(PeldaDor);
                        }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                Console.WriteLine(ex.StackTrace);
                EcoTrace.TraceError(ex.Message, null, "UpdateData");
            }
        }

        /// <summary>
        /// Refreshes only the real-time part of the plot, passing true to the plot's
        /// RefreshRealTime.
        /// </summary>
        private void RefreshRealTime()
        {
            if ((PeldaDor != null))
            {
                PeldaDor.RefreshRealTime(true);
            }
        }

        /// <summary>
        /// Reapplies the merged settings, labels and visibility to the current dataset and redraws
        /// the plot, ignoring the call when no plot is at Index.
        /// </summary>
        public void ApplyPlotOptions()
        {
            if (PeldaDor != null)
            {
                UpdateDataSetup();
                PeldaDor.Refresh(false);
            }
        }

        /// <summary>
        /// Takes the current dataset off the plot under the collection lock and redraws with true
        /// passed to Refresh.
        /// </summary>
        public void RemoveData()
        {
            if (PeldaDor != null)
            {
                lock (PeldaDor.Datasets)
                {
                    PeldaDor.Datasets.Remove(_plotDataSet);
                }
                PeldaDor.Refresh(true);
            }
        }
    }
}
