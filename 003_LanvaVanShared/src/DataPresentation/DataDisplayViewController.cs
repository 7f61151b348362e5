/*
 * Shows one command's result signals and drawable results on a 2D and a 3D plot, and passes plot
 * interactions and setting edits back to the command. Draw is the entry point: it calls Remove to
 * drop the previous dataset and handlers, resolves the X, Y and Z signals, and reads the merged
 * settings tables. It then adds a new dataset to each non-null plot, fills in data arrays,
 * drawables and legend text, applies the settings, and subscribes to signal and dataset events. A
 * change to any signal re-runs Draw, and a setting changed on a plot or dataset is written by
 * reflection into the command's own settings table. Plot selection events, wired separately
 * through SubscribePlotEvents, come out as ValueChangedEvent. EditValue and CancelEditValue save
 * and restore the plot's interaction mode around a MovePointCalculator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;
using LanvaVan.Maths;
using LanvaVan.NPlot;
using LanvaVan.Graphics;
using LanvaVan.Utils;
using LanvaVan.Utils.Datastore;
using LanvaVan.Graphics.Settings;
using LanvaVan.Overall.Settings;
using System.Reflection;
using System.Windows.Forms;
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using LanvaVan.Graphics.ThirdParty.Interactions;
using LanvaVan.Maths.Commands.Filters;

namespace LanvaVan.Shared.DataPresentation
{
    /// <summary>
    /// Provides analysis values to consumers: point and line selections arrive as
    /// ValueChangedEvent, setting edits as SettingsChangedEvent, and redraws caused by signal
    /// changes as SignalChangedEvent.
    /// </summary>
    class DataDisplayViewController : IAnalysisValueProvider
    {
        /// <summary>
        /// Command whose parameters supply the signals and drawables; Draw sets it, and a null
        /// value means nothing is drawn.
        /// </summary>
        private CommandData _commandData;
        /// <summary>
        /// Axis signals found by CreateSignals; each may be null when the command has no matching
        /// parameter, so every reader checks for null first.
        /// </summary>
        private ICommandParameter _signalX;
        private ICommandParameter _signalY;
        private ICommandParameter _signalZ;

        /// <summary>
        /// Plot passed to the last Draw; it is also the only target of the Request methods and of
        /// EditValue, so those do nothing while it is null.
        /// </summary>
        private NPlot2DPlot _plot2D;
        private NPlotSettingsTable _plotSettingsTable2D;

        /// <summary>
        /// Dataset this view added to Plot2D; Remove takes out exactly this one and leaves other
        /// datasets on the plot alone.
        /// </summary>
        private IDataset _dataSet2D;
        private NPlotDatasetSettingsTable _dataSettingsTable2D;

        private NPlot3DPlot _plot3D;
        /// <summary>
        /// Settings for the drawable items of the 2D dataset, applied to DataSet2D.DrawableItems
        /// after the drawables are created.
        /// </summary>
        private NPlotDrawableSettingsTable _drawableSettingsTable2D;

        private NPlotSettingsTable _plotSettingsTable3D;

        private IDataset _dataSet3D;
        private NPlotDatasetSettingsTable _dataSettingsTable3D;
        private NPlotDrawableSettingsTable _drawableSettingsTable3D;

        /// <summary>
        /// Interaction mode the plot had when EditValue started; CancelEditValue puts it back.
        /// </summary>
        private InteractionMode _storedInteractionModeWhileEditing;
        /// <summary>
        /// Calculator that tracks a point being moved; it is non-null only between EditValue and
        /// CancelEditValue.
        /// </summary>
        private MovePointCalculator _movePointCalculator;

        private CommandData CommandData
        {
            get { return _commandData; }
            set { _commandData = value; }
        }

        /// <summary>
        /// Setters are private so only CreateSignals and Remove change the signals; outside code
        /// can read them.
        /// </summary>
        public ICommandParameter SignalX
        {
            get { return _signalX; }
            private set { _signalX = value; }
        }

        public ICommandParameter SignalY
        {
            get { return _signalY; }
            private set { _signalY = value; }
        }

        public ICommandParameter SignalZ
        {
            get { return _signalZ; }
            private set { _signalZ = value; }
        }

        private NPlot2DPlot Plot2D
        {
            get { return _plot2D; }
            set { _plot2D = value; }
        }

        /// <summary>
        /// The public settings tables hold the merged settings fetched in Draw and refreshed by the
        /// setting-changed handlers.
        /// </summary>
        public NPlotSettingsTable PlotSettingsTable2D
        {
            get { return _plotSettingsTable2D; }
            private set { _plotSettingsTable2D = value; }
        }

        private IDataset DataSet2D
        {
            get { return _dataSet2D; }
            set { _dataSet2D = value; }
        }

        public NPlotDatasetSettingsTable DataSettingsTable2D
        {
            get { return _dataSettingsTable2D; }
            private set { _dataSettingsTable2D = value; }
        }

        private NPlot3DPlot Plot3D
        {
            get { return _plot3D; }
            set { _plot3D = value; }
        }

        public NPlotDrawableSettingsTable DrawableSettingsTable2D
        {
            get { return _drawableSettingsTable2D; }
            private set { _drawableSettingsTable2D = value; }
        }

        public NPlotSettingsTable PlotSettingsTable3D
        {
            get { return _plotSettingsTable3D; }
            private set { _plotSettingsTable3D = value; }
        }

        private IDataset DataSet3D
        {
            get { return _dataSet3D; }
            set { _dataSet3D = value; }
        }

        public NPlotDatasetSettingsTable DataSettingsTable3D
        {
            get { return _dataSettingsTable3D; }
            private set { _dataSettingsTable3D = value; }
        }

        public NPlotDrawableSettingsTable DrawableSettingsTable3D
        {
            get { return _drawableSettingsTable3D; }
            private set { _drawableSettingsTable3D = value; }
        }

        /// <summary>
        /// Removes this data display view from the view list.
        /// </summary>
        public void Remove()
        {
            // Suspend plot events while ApplyProperty is executed, to prevent clearing of datasets
            using (new PlotIgnoreEvents(new IPeldaDor[] { Plot2D, Plot3D }))
            {
                // Handlers are detached before the fields are nulled, because afterwards the
                // signal and dataset objects they were attached to are no longer reachable.
                UnsubscribePrivateEvents();

                // Only the dataset this view added is removed; the plots themselves are not
                // disposed.
                if (Plot2D != null && DataSet2D != null)
                {
                    Plot2D.Datasets.Remove(DataSet2D);
                }

                if (Plot3D != null && DataSet3D != null)
                {
                    Plot3D.Datasets.Remove(DataSet3D);
                }

                // Clearing the plot fields makes the Request methods, EditValue and the private
                // event methods no-ops until the next Draw.
                Plot2D = null;
                Plot3D = null;
                DataSet2D = null;
                DataSet3D = null;

                SignalX = null;
                SignalY = null;
                SignalZ = null;
            }
        }

        /// <summary>
        /// Draws this data display view
        /// </summary>
        public void Draw(CommandData commandData, NPlot2DPlot plot2D, NPlot3DPlot plot3D)
        {
            // Removing first means a repeated Draw, including the one from Signal_ValueChanged,
            // replaces the previous dataset instead of adding a second one and does not subscribe
            // handlers twice.
            Remove();

            CommandData = commandData;
            // With a null command the view stays empty: no plots, datasets, signals or
            // subscriptions remain after the Remove above.
            if (CommandData == null)
            {
                return;
            }

            // Signals must be resolved before CreateDataSet2D and CreateDataSet3D, which read
            // them.
            CreateSignals();

            // Merged tables come from CommandDataController for this command and are kept in the
            // public properties for callers.
            PlotSettingsTable2D = CommandDataController.GetMergedNPlotSettingsTable2D(CommandData);
            PlotSettingsTable3D = CommandDataController.GetMergedNPlotSettingsTable3D(CommandData);

            DataSettingsTable2D = CommandDataController.GetMergedNPlotDatasetSettingsTable2D(CommandData);
            DataSettingsTable3D = CommandDataController.GetMergedNPlotDatasetSettingsTable3D(CommandData);

            DrawableSettingsTable2D = CommandDataController.GetMergedNPlotDrawableSettingsTable2D(CommandData);
            DrawableSettingsTable3D = CommandDataController.GetMergedNPlotDrawableSettingsTable3D(CommandData);

            // Either plot may be null, and that half of the drawing is then skipped.
            Plot2D = plot2D;
            if (Plot2D != null)
            {
                // Suspend plot events while ApplyProperty is executed, to prevent clearing of datasets
                using (new PlotIgnoreEvents(new IPeldaDor[] { Plot2D }))
                {
                    // AddNew may return null, in which case the 2D dataset is left unfilled and no
                    // settings are applied.
                    DataSet2D = Plot2D.Datasets.AddNew();

                    if (DataSet2D != null)
                    {
                        // Data arrays, drawables and legend text are created first so that the
                        // settings applied next reach the finished dataset and its drawable items.
                        CreateDataSet2D(DataSet2D, DataSettingsTable2D);
                        CreateDrawables(DataSet2D, DataSettingsTable2D);
                        CreateProperties(DataSet2D, DataSettingsTable2D);

                        DataSettingsTable2D.ApplyTo(Plot2D, DataSet2D);
                        DrawableSettingsTable2D.ApplyTo(Plot2D, DataSet2D.DrawableItems);
                    }
                }
            }

            Plot3D = plot3D;
            if (Plot3D != null)
            {
                // Suspend plot events while ApplyProperty is executed, to prevent clearing of datasets
                using (new PlotIgnoreEvents(new IPeldaDor[] { Plot3D }))
                {
                    DataSet3D = Plot3D.Datasets.AddNew();

                    if (DataSet3D != null)
                    {
                        CreateDataSet3D(DataSet3D, DataSettingsTable3D);
                        CreateDrawables(DataSet3D, DataSettingsTable3D);
                        CreateProperties(DataSet3D, DataSettingsTable3D);

                        DataSettingsTable3D.ApplyTo(Plot3D, DataSet3D);
                        DrawableSettingsTable3D.ApplyTo(Plot3D, DataSet3D.DrawableItems);
                    }
                }
            }

            // Subscribing comes last, once the new signals and datasets exist; plot events raised
            // during building were suppressed by PlotIgnoreEvents.
            SubscribePrivateEvents();
        }

        /// <summary>
        /// Retrieves the signals for the X, Y and Z axis from the command.
        /// </summary>
        private void CreateSignals()
        {
            // Each axis is looked up by a list of candidate parameter names such as X, InputX or
            // ResultX, and the result may be null.
            SignalX = CommandData.Command.CommandParameters13.FindSignal(new string[] { "X", "InputX", "ResultX" });
            SignalY = CommandData.Command.CommandParameters13.FindSignal(new string[] { "Y", "InputY", "ResultY" });
            SignalZ = CommandData.Command.CommandParameters13.FindSignal(new string[] { "Z", "InputZ", "ResultZ" });
        }

        /// <summary>
        /// Sets only the dataset's legend text, built from the command text and optionally the
        /// instrument of the command model's root.
        /// </summary>
        private void CreateProperties(IDataset dataset, NPlotDatasetSettingsTable settings)
        {
            if (CommandData == null || CommandData.Command == null || dataset == null)
            {
                return;
            }

            // The root is cast with as, so it is null when it is not an ExtendedSequence, and the
            // plain command text is then used.
            ExtendedSequence rootOfCommand = CommandModel.FindRootOfCommandModel(CommandData.ExecCommand) as ExtendedSequence;

            // The second argument is passed as a default to GetValue, and Convert.ToBoolean turns
            // the stored object into a bool.
            bool showSerialInLegend = Convert.ToBoolean(Settings.GraphicalSettingsOverall.GetValue("ShowSerialInLegend", true));
                
            // The description is preferred over the instrument name: with command text Fit and
            // description Probe A the legend is "Fit (Probe A)". If both are empty or the setting
            // is off, it is just "Fit".
            if (showSerialInLegend && rootOfCommand != null && !string.IsNullOrEmpty(rootOfCommand.InstrumentDescription))
            {
                dataset.LegendText = string.Format("{0} ({1})", CommandData.Command.Text, rootOfCommand.InstrumentDescription);
            }
            else if (showSerialInLegend && rootOfCommand != null && !string.IsNullOrEmpty(rootOfCommand.Instrument))
            {
                dataset.LegendText = string.Format("{0} ({1})", CommandData.Command.Text, rootOfCommand.Instrument);
            }
            else
            {
                dataset.LegendText = CommandData.Command.Text;
            }
        }

        private void CreateDrawables(IDataset dataset, NPlotDatasetSettingsTable settings)
        {
            // Without command parameters or a dataset there is nothing to add to.
            if (CommandData == null || CommandData.Command == null || CommandData.Command.CommandParameters13 == null || dataset == null)
            {
                return;
            }

            // Make list of drawable commandparameters
            foreach (ICommandParameter cp in CommandData.Command.CommandParameters13.DrawableCommandParameterList())
            {
                if (cp.Value != null)
                {
                    if (cp.Value is ResultFunction<double>)
                    {
                        // A function result becomes an NPlotFunction drawn over an X range with Y
                        // computed from X.
                        dataset.DrawableItems.Add(new NPlotFunction(FunctionRelationX.Range, FunctionRelationY.FromX, null, null, (ResultFunction<double>)cp.Value));
                    }
                    else if (cp.Value is List<ResultFunction<double>>)
                    {
                        foreach (ResultFunction<double> value in (List<ResultFunction<double>>)cp.Value)
                        {
                            dataset.DrawableItems.Add(new NPlotFunction(FunctionRelationX.Range, FunctionRelationY.FromX, null, null, value));
                        }
                    }
                    else if (cp.Value is ResultFreeDraw)
                    {
                        ResultFreeDraw rfd = cp.Value as ResultFreeDraw;
                        // Free-draw results become lines named after the parameter and built from
                        // the result's X, Y and Z.
                        dataset.DrawableItems.Add(new NPlotLine(cp.Name, rfd.X, rfd.Y, rfd.Z));
                    }
                    else if (cp.Value is List<ResultFreeDraw>)
                    {
                        foreach (ResultFreeDraw value in (List<ResultFreeDraw>)cp.Value)
                        {
                            dataset.DrawableItems.Add(new NPlotLine(cp.Name, value.X, value.Y, value.Z));
                        }
                    }
                    else if (cp.Value is ResultPoint)
                    {
                        // Points are named after the parameter, so all points from one list
                        // parameter share that name.
                        NPlotPoint np = new NPlotPoint(cp.Name, (ResultPoint)cp.Value);

                        // no context menu for dynamic points
                        if (np.PointAppearance == PointAppearance.ArrowTextVisibleText)
                        {
                            np.InternalDrawable.ContextMenuStrip = null;
                        }
                        else
                        {
                            np.InternalDrawable.ContextMenuStrip = _contextMenu;
                        }
                        dataset.DrawableItems.Add(np);
                    }
                    else if (cp.Value is List<ResultPoint>)
                    {
                        foreach (ResultPoint value in (List<ResultPoint>)cp.Value)
                        {
                            NPlotPoint np = new NPlotPoint(cp.Name, value);

                            // no context menu for dynamic points
                            if (np.PointAppearance == PointAppearance.ArrowTextVisibleText)
                            {
                                np.InternalDrawable.ContextMenuStrip = null;
                            }
                            else
                            {
                                np.InternalDrawable.ContextMenuStrip = _contextMenu;
                            }
                            dataset.DrawableItems.Add(np);
                        }
                    }
                    else if (cp.Value is ResultVerticalLine)
                    {
                        // A vertical-line result is wrapped as a generic drawable holding a
                        // VerticalLine at the result's X.
                        NPlotDrawable<Drawable> ndv = new NPlotDrawable<Drawable>(cp.Name);
                        ndv.InternalDrawable = new VerticalLine { X = ((ResultVerticalLine)cp.Value).X };
                        dataset.DrawableItems.Add(ndv);
                    }
                }
            }
        }


        /// <summary>
        /// Y is required: without a list-valued Y signal the dataset gets no arrays and no units at
        /// all.
        /// </summary>
        private void CreateDataSet2D(IDataset dataset, NPlotDatasetSettingsTable settings)
        {
            if (SignalY == null || SignalY.Value == null || !(SignalY.Value is IList))
            {
                return;
            }

            // X and Y are cut to a common length so their points pair up: with X of 100 and Y of
            // 80 values, both arrays hold 80. Z, if present, also gets this count, though its own
            // length does not enter it.
            int numberOfDataPoints = CalculateNumberOfDataPoints2D();

            if (SignalX != null && SignalX.Value != null && SignalX.Value is IList)
            {
                dataset.UnitX = SignalX.Unit;
                dataset.X = new DataArray(SignalX.Value as IList, numberOfDataPoints);
            }

            if (SignalY != null && SignalY.Value != null && SignalY.Value is IList)
            {
                dataset.UnitY = SignalY.Unit;
                dataset.Y = new DataArray(SignalY.Value as IList, numberOfDataPoints);
            }

            if (SignalZ != null && SignalZ.Value != null && SignalZ.Value is IList)
            {
                dataset.UnitZ = SignalZ.Unit;
                dataset.Z = new DataArray(SignalZ.Value as IList, numberOfDataPoints);
            }
        }

        /// <summary>
        /// Same as CreateDataSet2D, except that the count also takes Z's length into account.
        /// </summary>
        private void CreateDataSet3D(IDataset dataset, NPlotDatasetSettingsTable settings)
        {
            if (SignalY == null || SignalY.Value == null || !(SignalY.Value is IList))
            {
                return;
            }

            // With X of 100, Y of 80 and Z of 90 values, all three arrays are built with 80
            // points.
            int numberOfDataPoints = CalculateNumberOfDataPoints3D();

            if (SignalX != null && SignalX.Value != null && SignalX.Value is IList)
            {
                dataset.UnitX = SignalX.Unit;
                dataset.X = new DataArray(SignalX.Value as IList, numberOfDataPoints);
            }

            if (SignalY != null && SignalY.Value != null && SignalY.Value is IList)
            {
                dataset.UnitY = SignalY.Unit;
                dataset.Y = new DataArray(SignalY.Value as IList, numberOfDataPoints);
            }

            if (SignalZ != null && SignalZ.Value != null && SignalZ.Value is IList)
            {
                dataset.UnitZ = SignalZ.Unit;
                dataset.Z = new DataArray(SignalZ.Value as IList, numberOfDataPoints);
            }
        }

        /// <summary>
        /// Returns the shortest length among the list-valued X and Y signals, or 0 when neither is
        /// a list.
        /// </summary>
        private int CalculateNumberOfDataPoints2D()
        {
            List<int> nrOfDataPointsList = new List<int>();

            if (SignalX != null && SignalX.Value != null && SignalX.Value is IList)
            {
                nrOfDataPointsList.Add(GetNrOfDataPoints(SignalX));
            }

            if (SignalY != null && SignalY.Value != null && SignalY.Value is IList)
            {
                nrOfDataPointsList.Add(GetNrOfDataPoints(SignalY));
            }

            if (nrOfDataPointsList.Count == 0)
            {
                return 0;
            }

            // Starts from the first length; the loop compares it with itself once, which does not
            // change the minimum.
            int result = nrOfDataPointsList[0];
            foreach (int value in nrOfDataPointsList)
            {
                result = Math.Min(value, result);
            }

            return result;
        }

        /// <summary>
        /// Like CalculateNumberOfDataPoints2D, but it includes Z; for lengths 100, 80 and 90 it
        /// returns 80.
        /// </summary>
        private int CalculateNumberOfDataPoints3D()
        {
            List<int> nrOfDataPointsList = new List<int>();

            if (SignalX != null && SignalX.Value != null && SignalX.Value is IList)
            {
                nrOfDataPointsList.Add(GetNrOfDataPoints(SignalX));
            }

            if (SignalY != null && SignalY.Value != null && SignalY.Value is IList)
            {
                nrOfDataPointsList.Add(GetNrOfDataPoints(SignalY));
            }

            if (SignalZ != null && SignalZ.Value != null && SignalZ.Value is IList)
            {
                nrOfDataPointsList.Add(GetNrOfDataPoints(SignalZ));
            }

            if (nrOfDataPointsList.Count == 0)
            {
                return 0;
            }

            int result = nrOfDataPointsList[0];
            foreach (int value in nrOfDataPointsList)
            {
                result = Math.Min(value, result);
            }

            return result;
        }

        /// <summary>
        /// Returns 0 for a null parameter, a null value or a value that is not a collection, and
        /// otherwise the element count; callers pass only signals whose value is an IList.
        /// </summary>
        private int GetNrOfDataPoints(ICommandParameter cp)
        {
            if (cp == null || cp.Value == null || !(cp.Value is ICollection))
            {
                return 0;
            }

            return ((IList)cp.Value).Count;
        }

        /// <summary>
        /// Copies the first numpoints elements of source into a new object array and returns it
        /// wrapped as an IList, for example the first 3 of 5 values. A null source or a count of 0
        /// gives an empty list, and numpoints must not exceed source.Count or CopyTo throws.
        /// </summary>
        private IList AddDataPoints(IList source, int numpoints)
        {
            if (source == null || numpoints == 0)
            {
                return new ArrayList(0);
            }

            object[] resultObject = new object[numpoints];
            ArrayList.Adapter(source).CopyTo(0, resultObject, 0, numpoints);
            return ArrayList.Adapter(resultObject);
        }

        /// <summary>
        /// Each Request method only switches the 2D plot's interaction mode. The resulting
        /// selection comes back through the plot events wired in SubscribePlotEvents, and the 3D
        /// plot is never changed.
        /// </summary>
        public void RequestPoint()
        {
            if (Plot2D != null)
            {
                Plot2D.InteractionMode = InteractionMode.Point;
            }
        }

        public void RequestRange()
        {
            if (Plot2D != null)
            {
                Plot2D.InteractionMode = InteractionMode.Range;
            }
        }

        public void RequestDataLine()
        {
            if (Plot2D != null)
            {
                Plot2D.InteractionMode = InteractionMode.DataLine;
            }
        }

        public void RequestFreeLine()
        {
            if (Plot2D != null)
            {
                Plot2D.InteractionMode = InteractionMode.Line;
            }
        }
        
        public void RequestMultiLine()
        {
            if (Plot2D != null)
            {
                Plot2D.InteractionMode = InteractionMode.MultiPointLine;
            }
        }

        /// <summary>
        /// Returns the 2D plot to its zoom-or-rotate mode after a request.
        /// </summary>
        public void ResetRequests()
        {
            if (Plot2D != null)
            {
                Plot2D.InteractionMode = InteractionMode.ZoomOrRotate;
            }
        }
        
        /// <summary>
        /// Raised with this as sender for every position the move calculator reports while a value
        /// is being edited, including the final NaN one.
        /// </summary>
        public event ValueChangeEventHandler<XYPosition> NewPositionOnPlot;

        public void EditValue(XYPosition pos, bool snapToDataPoints, int datasetIndex, 
                              double minimumX, double maximumX, Direction direction)
        {
            if (Plot2D == null)
            {
                return;
            }

            // The current mode is saved and interaction turned off so the plot's own mouse
            // handling does not compete with the point move; each EditValue needs a matching
            // CancelEditValue to restore it.
            _storedInteractionModeWhileEditing = Plot2D.InteractionMode;
            Plot2D.InteractionMode = InteractionMode.None;

            // The calculator receives the start position, snapping flag, X limits, dataset index
            // and direction, and is then attached to the 2D plot and subscribed.
            _movePointCalculator = new MovePointCalculator(pos, snapToDataPoints, minimumX, 
                                        maximumX, datasetIndex, direction);
            _movePointCalculator.NPlot2DPlot = Plot2D;
            _movePointCalculator.PositionChanged += new ValueChangeEventHandler<XYPosition>(mp_PositionChanged);
        }
        
        public void CancelEditValue()
        {
            if (_movePointCalculator != null)
            {
                // Removing a new delegate works because C# delegate removal matches on target and
                // method, not on the instance.
                _movePointCalculator.PositionChanged -= new ValueChangeEventHandler<XYPosition>(mp_PositionChanged);
                _movePointCalculator.NPlot2DPlot = null;
            }
            _movePointCalculator = null;

            if (Plot2D != null)
            {
                // The saved mode is restored only if a plot is still attached; the saved field
                // then goes back to None.
                Plot2D.InteractionMode = _storedInteractionModeWhileEditing;
            }
            _storedInteractionModeWhileEditing = InteractionMode.None;
        }

        private void mp_PositionChanged(object sender, ValueChangeEventArgs<XYPosition> e)
        {
            // The position is forwarded before the check, so listeners also receive the NaN
            // position that ends the edit.
            OnNewPositionOnPlot(sender, e);
            // A NaN position ends editing and restores the plot's previous interaction mode.
            if (XYPosition.IsNaN(e.Value))
            {
                CancelEditValue();
            }
        }

        private void OnNewPositionOnPlot(object sender, ValueChangeEventArgs<XYPosition> e)
        {
            // The event is raised with this controller as sender instead of the calculator.
            if (NewPositionOnPlot != null)
            {
                NewPositionOnPlot(this, e);
            }
        }

        private ContextMenuStrip _contextMenu;

        /// <summary>
        /// The menu is used by points created in later Draw calls; points already drawn keep the
        /// menu they were given.
        /// </summary>
        public void SetContextMenu(ContextMenuStrip menu)
        {
            _contextMenu = menu;
        }

        #region IAnalysisValueProvider

        /// <summary>
        /// Each public event forwards add and remove to a private backing event, and its On method
        /// raises it with this as sender when there are subscribers.
        /// </summary>
        private event ValueChangeEventHandler _valueChangedEvent;
        public event ValueChangeEventHandler ValueChangedEvent
        {
            add
            {
                _valueChangedEvent += value;
            }

            remove
            {
                _valueChangedEvent -= value;
            }
        }

        /// <summary>
        /// Carries the XYPosition array from a 2D point or line selection.
        /// </summary>
        protected void OnValueChangedEvent(ValueChangeEventArgs args)
        {
            if (_valueChangedEvent != null)
            {
                _valueChangedEvent(this, args);
            }
        }

        private event EventHandler _settingsChangedEvent;
        public event EventHandler SettingsChangedEvent
        {
            add
            {
                _settingsChangedEvent += value;
            }

            remove
            {
                _settingsChangedEvent -= value;
            }
        }

        /// <summary>
        /// Raised after every ApplyProperty call, whether or not a property was found.
        /// </summary>
        protected void OnSettingsChangedEvent(EventArgs args)
        {
            if (_settingsChangedEvent != null)
            {
                _settingsChangedEvent(this, args);
            }
        }

        private event EventHandler _signalChangedEvent;
        public event EventHandler SignalChangedEvent
        {
            add
            {
                _signalChangedEvent += value;
            }

            remove
            {
                _signalChangedEvent -= value;
            }
        }

        /// <summary>
        /// Raised by Signal_ValueChanged after the view has been redrawn.
        /// </summary>
        protected void OnSignalChangedEvent(EventArgs args)
        {
            if (_signalChangedEvent != null)
            {
                _signalChangedEvent(this, args);
            }
        }

        /// <summary>
        /// Unsubscribes events of external controls
        /// </summary>
        public void UnsubscribePlotEvents()
        {
            // Draw does not touch these plot events. Call SubscribePlotEvents after Draw and this
            // method before the next Draw or Remove, which replace or null the plot fields it
            // uses.
            if (Plot2D != null)
            {
                Plot2D.SinglePointEvent -= this.Plot2D_SinglePointEvent;
                Plot2D.LinePointsEvent -= this.Plot2D_LinePointsEvent;
                Plot2D.LinePointsContinuousEvent -= this.Plot2D_LinePointsContinuousEvent;

                Plot2D.SettingChanged -= this.Plot2D_SettingChanged;
            }

            if (Plot3D != null)
            {
                Plot3D.SettingChanged -= this.Plot3D_SettingChanged;
            }
        }

        /// <summary>
        /// Subscribes events of external controls
        /// </summary>
        public void SubscribePlotEvents()
        {
            if (Plot2D != null)
            {
                // Subscribing twice without unsubscribing attaches each handler twice, so every
                // selection would be reported twice.
                Plot2D.SinglePointEvent += this.Plot2D_SinglePointEvent;
                Plot2D.LinePointsEvent += this.Plot2D_LinePointsEvent;
                Plot2D.LinePointsContinuousEvent += this.Plot2D_LinePointsContinuousEvent;

                Plot2D.SettingChanged += new SettingChangedEventHandler(Plot2D_SettingChanged);
            }

            if (Plot3D != null)
            {
                Plot3D.SettingChanged += new SettingChangedEventHandler(Plot3D_SettingChanged);
            }
        }

        /// <summary>
        /// Unsubscribes events of internal controls
        /// </summary>
        private void UnsubscribePrivateEvents()
        {
            // Detaches from the signals and datasets currently held, which are the ones
            // SubscribePrivateEvents attached to in the last Draw.
            if (SignalX != null)
            {
                SignalX.ValueChanged -= Signal_ValueChanged;
            }
            if (SignalY != null)
            {
                SignalY.ValueChanged -= Signal_ValueChanged;
            }
            if (SignalZ != null)
            {
                SignalZ.ValueChanged -= Signal_ValueChanged;
            }

            if (DataSet2D != null)
            {
                DataSet2D.SettingsChanged -= this.Dataset2D_SettingChanged;
            }

            if (DataSet3D != null)
            {
                DataSet3D.SettingsChanged -= this.Dataset3D_SettingChanged;
            }
        }

        /// <summary>
        /// Subscribes events of internal controls
        /// </summary>
        private void SubscribePrivateEvents()
        {
            if (SignalX != null)
            {
                SignalX.ValueChanged += Signal_ValueChanged;
            }
            if (SignalY != null)
            {
                SignalY.ValueChanged += Signal_ValueChanged;
            }
            if (SignalZ != null)
            {
                SignalZ.ValueChanged += Signal_ValueChanged;
            }

            if (DataSet2D != null)
            {
                DataSet2D.SettingsChanged += this.Dataset2D_SettingChanged;
            }

            if (DataSet3D != null)
            {
                DataSet3D.SettingsChanged += this.Dataset3D_SettingChanged;
            }
        }

        /// <summary>
        /// Any axis signal change rebuilds the whole view with the same command and plots, then
        /// tells listeners the signal changed.
        /// </summary>
        private void Signal_ValueChanged(object sender, ValueChangeEventArgs e)
        {
            Draw(CommandData, Plot2D, Plot3D);
            OnSignalChangedEvent(new EventArgs());
        }

        private void ApplyProperty(object obj, KeyValueEventArgs e)
        {
            if (obj == null)
            {
                return;
            }

            // The key is a dotted property path. For "Axis.Label", the first pass finds the Axis
            // property on obj; the second reads Axis from obj and finds Label on that value.
            string[] keyWords = e.KeyName.ToString().Split('.');

            PropertyInfo pi = null;
            foreach (string key in keyWords)
            {
                if (pi != null)
                {
                    obj = pi.GetValue(obj, null);
                }
                // Lookup uses the exact public property name, so the case of each key part must
                // match.
                pi = obj.GetType().GetProperty(key);
            }

            if (pi != null)
            {
                // If the last name is not found nothing is set. e.Value must already have the
                // property's type, because SetValue does not convert it.
                pi.SetValue(obj, e.Value, null);
            }
            
            OnSettingsChangedEvent(new EventArgs());
        }

        private void Plot2D_SettingChanged(object sender, KeyValueEventArgs e)
        {
            // Only IExecCommand commands store per-command settings; changes on other commands are
            // ignored and no SettingsChangedEvent is raised.
            if (CommandData != null && CommandData.Command != null && CommandData.Command is IExecCommand)
            {
                IExecCommand cdata = CommandData.Command as IExecCommand;
                // The missing general table and 2D plot table are created on demand so the change
                // always has a place to go.
                if (cdata.GeneralSettingsTable == null)
                {
                    cdata.GeneralSettingsTable = new GeneralSettingsTable();
                }

                if (cdata.GeneralSettingsTable.NPlotSettingsTable2D == null)
                {
                    cdata.GeneralSettingsTable.NPlotSettingsTable2D = new NPlotSettingsTable2D();
                }

                // The merged table is re-read before ApplyProperty writes the new value into the
                // command's own 2D plot table.
                PlotSettingsTable2D = CommandDataController.GetMergedNPlotSettingsTable2D(CommandData);
                ApplyProperty(cdata.GeneralSettingsTable.NPlotSettingsTable2D, e);
            }
        }

        /// <summary>
        /// Same flow as Plot2D_SettingChanged, writing into the command's 3D plot settings table.
        /// </summary>
        private void Plot3D_SettingChanged(object sender, KeyValueEventArgs e)
        {
            if (CommandData != null && CommandData.Command != null && CommandData.Command is IExecCommand)
            {
                IExecCommand cdata = CommandData.Command as IExecCommand;
                if (cdata.GeneralSettingsTable == null)
                {
                    cdata.GeneralSettingsTable = new LanvaVan.Utils.Datastore.GeneralSettingsTable();
                }

                if (cdata.GeneralSettingsTable.NPlotSettingsTable3D == null)
                {
                    cdata.GeneralSettingsTable.NPlotSettingsTable3D = new NPlotSettingsTable3D();
                }

                PlotSettingsTable3D = CommandDataController.GetMergedNPlotSettingsTable3D(CommandData);
                ApplyProperty(cdata.GeneralSettingsTable.NPlotSettingsTable3D, e);
            }
        }

        /// <summary>
        /// Dataset-level changes go into the command's 2D dataset settings table, created on demand
        /// like the plot tables.
        /// </summary>
        private void Dataset2D_SettingChanged(object sender, KeyValueEventArgs e)
        {
            if (CommandData != null && CommandData.Command != null && CommandData.Command is IExecCommand)
            {
                IExecCommand cdata = CommandData.Command as IExecCommand;
                if (cdata.GeneralSettingsTable == null)
                {
                    cdata.GeneralSettingsTable = new GeneralSettingsTable();
                }

                if (cdata.GeneralSettingsTable.NPlotDatasetSettingsTable2D == null)
                {
                    cdata.GeneralSettingsTable.NPlotDatasetSettingsTable2D = new NPlotDatasetSettingsTable2D();
                }

                DataSettingsTable2D = CommandDataController.GetMergedNPlotDatasetSettingsTable2D(CommandData);
                ApplyProperty(cdata.GeneralSettingsTable.NPlotDatasetSettingsTable2D, e);
            }
        }

        /// <summary>
        /// Same flow as Dataset2D_SettingChanged for the 3D dataset settings table.
        /// </summary>
        private void Dataset3D_SettingChanged(object sender, KeyValueEventArgs e)
        {
            if (CommandData != null && CommandData.Command != null && CommandData.Command is IExecCommand)
            {
                IExecCommand cdata = CommandData.Command as IExecCommand;
                if (cdata.GeneralSettingsTable == null)
                {
                    cdata.GeneralSettingsTable = new GeneralSettingsTable();
                }

                if (cdata.GeneralSettingsTable.NPlotDatasetSettingsTable3D == null)
                {
                    cdata.GeneralSettingsTable.NPlotDatasetSettingsTable3D = new NPlotDatasetSettingsTable3D();
                }

                DataSettingsTable3D = CommandDataController.GetMergedNPlotDatasetSettingsTable3D(CommandData);
                ApplyProperty(cdata.GeneralSettingsTable.NPlotDatasetSettingsTable3D, e);
            }
        }

        private void Plot2D_LinePointsContinuousEvent(object sender, SelectPointsEventArgs e)
        {
            // Continuous updates during line drawing are reported the same way as the finished
            // line.
            Plot2D_LinePointsEvent(sender, e);
        }

        private void Plot2D_LinePointsEvent(object sender, SelectPointsEventArgs e)
        {
            // Positions measured against the left Y axis are reported unless the dataset settings
            // turn UseDefaultYAxis off, in which case the right-axis positions are used. With no
            // dataset settings, the left axis is used.
            XYPosition[] pointList = e.ListLeftYAxis;
            if ((DataSettingsTable2D != null) && (!DataSettingsTable2D.UseDefaultYAxis))
            {
                pointList = e.ListRightYAxis;
            }

            OnValueChangedEvent(new ValueChangeEventArgs(pointList));
        }

        private void Plot2D_SinglePointEvent(object sender, SelectPointsEventArgs e)
        {
            // A single-point selection picks its axis the same way and is reported as an array of
            // positions.
            XYPosition[] pointList = e.ListLeftYAxis;
            if ((DataSettingsTable2D != null) && (!DataSettingsTable2D.UseDefaultYAxis))
            {
                pointList = e.ListRightYAxis;
            }

            OnValueChangedEvent(new ValueChangeEventArgs(pointList));
        }

        #endregion
    }
}
