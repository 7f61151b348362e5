/*
 * Holds one plotted data series and the overlay shapes drawn with it, and turns changes to either
 * into events for the plot. Dataset keeps X, Y and Z value arrays plus display settings. Data
 * setters and the AddDataPoints overloads raise DataChanged, several style setters raise
 * SettingsChanged, and HighLight raises SelectionChanged. Each event is keyed by a string naming
 * what changed, and each is muted while the assigned Plot reports IgnoreEvents. Subclasses supply
 * single-point insertion, the plot style and the Z flag. DrawableCollection is a locked list of
 * IPlotDrawable items whose user-level adds, removals and replacements surface through
 * CollectionChanged, which Dataset listens to on its additional collection so it can publish
 * storable snapshots of text items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

using LanvaVan.Graphics.ThirdParty.NPlotChart;

namespace LanvaVan.Graphics
{
    /// <summary>
    /// Base for concrete series. Plot must be assigned before any handler is attached to the
    /// events, because each raise method reads Plot.IgnoreEvents once a subscriber exists.
    /// </summary>
    public abstract class Dataset : IDataset
    {
        public const string LatestValueTagName = "LatestValue";
        /// <summary>
        /// Key sent with every DataChanged raised in this class, so the key alone does not tell a
        /// handler which array changed.
        /// </summary>
        public const string DefaultName = "Data";

        /// <summary>
        /// Marker for the newest point in real-time mode: a horizontal cross of size 15 with a
        /// 2-pixel pen, whose colour the PointColor setter keeps equal to the point colour.
        /// </summary>
        protected NPlot.Marker _markerRealTime;

        #region Member Variables

        /// <summary>
        /// Capacity for real-time mode. Any value above zero makes IsRealTime true, and zero means
        /// a plain series.
        /// </summary>
        protected int _maxNrPoints;
        private IDataArray<double> _x;
        private IDataArray<double> _y;
        private IDataArray<double> _z;
        private DrawableCollection _drawableItems;
        private DrawableCollection _drawableItemsAdditional;
        private string _name;
        private string _pointLabel;

        // display settings
        private bool _fixedPlotStyle;
        private bool _visible;
        private int _pointSize;
        private int _lineSize;
        private NPlot.Marker.MarkerType _markerType;
        private Color _pointColor;
        private string _unitX;
        private string _unitY;
        private string _unitZ;
        private bool _showUnitInValues;
        private bool _highLight;
        private DashStyle _lineStyle;
        #endregion

        /// <summary>
        /// Scale factors that widen the log and square-root axis ranges by 10% at each end. For
        /// example, absolute data from 2 to 50 gives an axis from 1.8 to 55.
        /// </summary>
        private const double RatioUp = 1.1;
        private const double RatioDown = .9;

        public Dataset(int nrOfPoints)
        {
            _maxNrPoints = nrOfPoints;
            _unitX = _unitY = _unitZ = string.Empty;

            // display properties
            _visible = true;
            Color color = Color.Blue;
            _markerType = NPlot.Marker.MarkerType.CircleFilled;
            // The real-time marker must exist before PointColor is assigned below, since that
            // setter writes the marker's pen colour.
            _markerRealTime = new NPlot.Marker(NPlot.Marker.MarkerType.HorizontalCross, 15,
                                         new Pen(color, 2));
            PointColor = color;
        }

        public IPeldaDor Plot { get; set; }

        #region Instance Preparation

        /// <summary>
        /// Copies the plot's default point and line sizes into this series. Plot has to be set
        /// first, and the constructor leaves both sizes at zero.
        /// </summary>
        private void Init()
        {
            _pointSize = Plot.DefaultPointSize;
            _lineSize = Plot.DefaultLineSize;
        }

        public NPlot.Marker MarkerRealTime
        {
            get { return _markerRealTime; }
        }

        public event Utils.KeyValueEventHandler DataChanged;

        public event Utils.KeyValueEventHandler SettingsChanged;

        public event Utils.ValueChangeEventHandler SelectionChanged;
        /// <summary>
        /// The latest values start as NaN. NaN never equals itself, so a test for "no value yet"
        /// must use double.IsNaN rather than ==.
        /// </summary>
        protected double _latestX = double.NaN;
        protected double _latestY = double.NaN;
        protected double _latestZ = double.NaN;

        #endregion

        #region Dataset Specifics

        public bool IsRealTime
        {
            get { return _maxNrPoints > 0; }
            set
            {
                // Turning real time off zeroes the capacity, and the check below then stops it
                // from being turned back on. Asking for real time on a plain series throws, while
                // asking again on a real-time series changes nothing.
                if (!value)
                {
                    _maxNrPoints = 0;
                }
                else
                {
                    if (_maxNrPoints == 0)
                        throw new Exception(@"Cannot make a real time plot out of a non-real time plot");
                }
            }
        }

        public int MaxNrOfPoints
        {
            get { return _maxNrPoints; }
        }

        public abstract bool ZUse { get; set; }

        #endregion

        #region Add Data (points)

        public void AddDatapoint(Utils.XYPosition point)
        {
            AddDatapoint(point.X, point.Y);
        }

        public void AddDatapoint(Utils.XYZPosition point)
        {
            AddDatapoint(point.X, point.Y, point.Z);
        }

        public abstract void AddDatapoint(double x, double y);
        public abstract void AddDatapoint(double x, double y, double z);

        /// <summary>
        /// Appends the lists to the existing X and Y arrays, which must already be assigned, and
        /// raises one DataChanged for the whole batch. Lengths are not compared, so the caller
        /// keeps the lists paired index by index.
        /// </summary>
        public virtual void AddDataPoints(IList<double> x, IList<double> y)
        {
            X.AddRange(x);
            Y.AddRange(y);
            OnDatasetDataChanged(new Utils.KeyValueEventArgs(Dataset.DefaultName, null));
        }

        public virtual void AddDataPoints(IList x, IList y)
        {
            X.AddRange(x);
            Y.AddRange(y);
            OnDatasetDataChanged(new Utils.KeyValueEventArgs(Dataset.DefaultName, null));
        }

        /// <summary>
        /// Same as the two-list form but also extends Z, so Z has to be assigned as well.
        /// </summary>
        public virtual void AddDataPoints(IList<double> x, IList<double> y, IList<double> z)
        {
            X.AddRange(x);
            Y.AddRange(y);
            Z.AddRange(z);
            OnDatasetDataChanged(new Utils.KeyValueEventArgs(Dataset.DefaultName, null));
        }

        public virtual void AddDataPoints(IList x, IList y, IList z)
        {
            X.AddRange(x);
            Y.AddRange(y);
            Z.AddRange(z);
            OnDatasetDataChanged(new Utils.KeyValueEventArgs(Dataset.DefaultName, null));
        }

        /// <summary>
        /// Empties each array that exists but keeps the array objects. It raises no DataChanged,
        /// unlike the setters below.
        /// </summary>
        public virtual void Clear()
        {
            // clear all data points
            if (_x != null)
                _x.Clear();
            if (_y != null)
                _y.Clear();
            if (_z != null)
                _z.Clear();
        }

        public virtual IDataArray<double> X
        {
            get { return _x; }
            set
            {
                _x = value;
                // Replacing an array raises DataChanged even when the same instance is assigned
                // again.
                OnDatasetDataChanged(new Utils.KeyValueEventArgs(Dataset.DefaultName, null));
            }
        }

        public virtual IDataArray<double> Y
        {
            get { return _y; }
            set
            {
                _y = value;
                OnDatasetDataChanged(new Utils.KeyValueEventArgs(Dataset.DefaultName, null));
            }
        }

        public virtual IDataArray<double> Z
        {
            get { return _z; }
            set
            {
                _z = value;
                OnDatasetDataChanged(new Utils.KeyValueEventArgs(Dataset.DefaultName, null));
            }
        }

        /// <summary>
        /// Plain holder: unlike DrawableItemsAdditional it subscribes to nothing and raises no
        /// event.
        /// </summary>
        public DrawableCollection DrawableItems
        {
            get { return _drawableItems; }
            set
            {
                if (_drawableItems == value) return;
                _drawableItems = value;
            }
        }

        public DrawableCollection DrawableItemsAdditional
        {
            get { return _drawableItemsAdditional; }
            set
            {
                if (_drawableItemsAdditional == value) return;
                // Detach from the old collection first so its later edits no longer reach this
                // dataset, then attach to the new one.
                if (_drawableItemsAdditional != null)
                {
                    _drawableItemsAdditional.CollectionChanged -= _additionalItems_CollectionChanged;
                }
                _drawableItemsAdditional = value;
                if (_drawableItemsAdditional != null)
                {
                    _drawableItemsAdditional.CollectionChanged += _additionalItems_CollectionChanged;
                }
                // Publishes a "DrawableItemAdd" snapshot. The overload called here builds that
                // snapshot from DrawableItemsAdditional, which by now holds the new collection.
                OnDatasetSettingsChanged(_drawableItemsAdditional);
            }
        }

        /// <summary>
        /// Reacts to edits of the additional items. Only the text-bearing kinds (ArrowText,
        /// FixedText, LineText, Text) produce an event; markers, lines and the other kinds are
        /// ignored here.
        /// </summary>
        private void _additionalItems_CollectionChanged(object sender, Utils.KeyValueEventArgs e)
        {
            if (e.Value is IPlotDrawable)
            {
                // Wrapping the drawable is how its DrawableType is read.
                Graphics.Datastore.StorableDrawableItem item = new Datastore.StorableDrawableItem((IPlotDrawable)e.Value);
                if (item.Type == DrawableCollection.DrawableType.ArrowText ||
                    item.Type == DrawableCollection.DrawableType.FixedText ||
                    item.Type == DrawableCollection.DrawableType.LineText ||
                    item.Type == DrawableCollection.DrawableType.Text)
                {
                    // The event carries a snapshot of the whole collection under "StorableItems",
                    // not just the changed item, so a handler gets the full set at once.
                    Datastore.StorableDrawableItemCollection netobj = new Datastore.StorableDrawableItemCollection(this.DrawableItemsAdditional);
                    OnDatasetSettingsChanged(new Utils.KeyValueEventArgs("StorableItems", netobj));
                }
            }
        }

        public Datastore.StorableDrawableItemCollection GetStorableCollection()
        {
            return new Datastore.StorableDrawableItemCollection(DrawableItemsAdditional);
        }

        /// <summary>
        /// Static form that works on any collection, without needing a dataset instance.
        /// </summary>
        public static Datastore.StorableDrawableItemCollection GetStorableCollection(DrawableCollection drawableItems)
        {
            return new Datastore.StorableDrawableItemCollection(drawableItems);
        }

        public void ApplyStorableCollection(Datastore.StorableDrawableItemCollection storableCollection)
        {
            // Pushes saved items into DrawableItemsAdditional; the storable collection's ApplyTo
            // does the work.
            storableCollection.ApplyTo(this.DrawableItemsAdditional);
        }

        #endregion

        #region Data Management

        public virtual string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public virtual string PointLabel
        {
            get { return _pointLabel; }
            set { _pointLabel = value; }
        }

        public bool DrawAxes
        {
            get { return _drawAxes; }
            set { _drawAxes = value; }
        }
        private bool _drawAxes = true;

        public virtual string LegendText
        {
            get { return _legendText; }
            set { _legendText = value; }
        }
        private string _legendText = string.Empty;

        #endregion

        #region Display Settings

        public PlotStyle PlotStyle
        {
            get
            {
                return GetPlotStyle();
            }
            set
            {
                // Setting the current style again is a no-op and raises nothing. Otherwise the
                // subclass applies the style before "PlotStyle" is reported.
                if (GetPlotStyle() == value) return;
                SetPlotStyle(value);
                OnDatasetSettingsChanged(new Utils.KeyValueEventArgs("PlotStyle", value));
            }
        }

        protected abstract PlotStyle GetPlotStyle();
        protected abstract void SetPlotStyle(PlotStyle plotStyle);


        #region Renderer Settings

        public bool PlotStyleIsFixed
        {
            get { return _fixedPlotStyle; }
            set { _fixedPlotStyle = value; }
        }

        public virtual bool Visible
        {
            get { return _visible; }
            set
            {
                // Repeated values are ignored, so handlers hear only real changes. PointSize and
                // LineSize below use the same guard.
                if (_visible == value) return;
                _visible = value;
                OnDatasetSettingsChanged(new Utils.KeyValueEventArgs("Visible", _visible));
            }
        }

        public int PointSize
        {
            get { return _pointSize; }
            set
            {
                if (_pointSize == value) return;
                _pointSize = value;
                OnDatasetSettingsChanged(new Utils.KeyValueEventArgs("PointSize", value));
            }
        }

        public int LineSize
        {
            get { return _lineSize; }
            set
            {
                if (_lineSize == value) return;
                _lineSize = value;
                OnDatasetSettingsChanged(new Utils.KeyValueEventArgs("LineSize", value));
            }
        }

        public PointStyle PointStyle
        {
            // The style is stored as the NPlot marker type and converted on each read, so the
            // equality guard in the setter compares converted values.
            get { return PointStyleConvert.ToPointStyle(_markerType); }
            set
            {
                if (this.PointStyle == value) return;
                _markerType = PointStyleConvert.ToNPlotPointStyle(value);
                OnDatasetSettingsChanged(new Utils.KeyValueEventArgs("PointStyle", value));
            }
        }
        /// <summary>
        /// Builds a fresh marker from the current type, size and colour with a 1-pixel pen. Later
        /// setting changes therefore don't alter markers already handed out.
        /// </summary>
        public NPlot.Marker GetMarker()
        {
            return new NPlot.Marker(this._markerType, _pointSize, new Pen(this.PointColor, 1));
        }

        public virtual int DatapointVsMarkerRate
        {
            get { return _datapointVsMarkerRate; }
            set { _datapointVsMarkerRate = value; }
        }
        private int _datapointVsMarkerRate = 1;

        public virtual Color PointColor
        {
            get { return _pointColor; }
            set
            {
                _pointColor = value;
                // Recolours the existing real-time marker's pen in place, so anyone holding
                // MarkerRealTime sees the new colour without fetching the marker again.
                MarkerRealTime.Pen.Color = value;
            }
        }

        public virtual Color LineColor
        {
            get { return _lineColor; }
            set { _lineColor = value; }
        }
        private Color _lineColor = Color.Blue;


        #endregion

        #region Data Series Handling

        /// <summary>
        /// The units, and likewise Name, PointLabel, LegendText, LineColor and LineStyle, are plain
        /// properties: changing them raises no event.
        /// </summary>
        public virtual string UnitX
        {
            get { return _unitX; }
            set { _unitX = value; }
        }

        public virtual string UnitY
        {
            get { return _unitY; }
            set { _unitY = value; }
        }

        public virtual string UnitZ
        {
            get { return _unitZ; }
            set { _unitZ = value; }
        }

        public bool ShowUnitInValues
        {
            get { return _showUnitInValues; }
            set { _showUnitInValues = value; }
        }

        public virtual bool HighLight
        {
            get { return _highLight; }
            set
            {
                if (_highLight == value) return;
                _highLight = value;
                // Highlighting goes out as SelectionChanged rather than SettingsChanged.
                OnDatasetSelectionChanged(new Utils.ValueChangeEventArgs(value));
            }
        }

        public virtual DashStyle LineStyle
        {
            get { return _lineStyle; }
            set { _lineStyle = value; }
        }

        public virtual bool UseDefaultYAxis
        {
            get { return true; }
            set { }
        }

        #endregion


        protected void OnDatasetDataChanged(Utils.KeyValueEventArgs args)
        {
            // Skips the raise when nobody listens or the plot asks to ignore events. The null
            // check comes first, so Plot is read only once a handler is attached.
            if (DataChanged == null || this.Plot.IgnoreEvents) return;
            DataChanged(this, args);
        }

        protected void OnDatasetSettingsChanged(DrawableCollection drawableCollection)
        {
            // The parameter is not read: the snapshot always comes from DrawableItemsAdditional.
            Graphics.Datastore.StorableDrawableItemCollection netobj = this.GetStorableCollection();
            OnDatasetSettingsChanged(new Utils.KeyValueEventArgs("DrawableItemAdd", netobj));
        }

        protected void OnDatasetSettingsChanged(Graphics.Datastore.StorableDrawableItem storableItem, bool add)
        {
            // Picks the key by direction, "Add DrawableItem" or "Remove DrawableItem", with the
            // single item as the value.
            if (add) OnDatasetSettingsChanged(new Utils.KeyValueEventArgs("Add DrawableItem", storableItem));
            else OnDatasetSettingsChanged(new Utils.KeyValueEventArgs("Remove DrawableItem", storableItem));
        }

        protected void OnDatasetSettingsChanged(Utils.KeyValueEventArgs args)
        {
            if (SettingsChanged == null || this.Plot.IgnoreEvents) return;
            SettingsChanged(this, args);
        }

        #endregion

        protected void OnDatasetSelectionChanged(Utils.ValueChangeEventArgs args)
        {
            if (SelectionChanged == null || this.Plot.IgnoreEvents) return;
            SelectionChanged(this, args);
        }

        /// <summary>
        /// Builds a log axis from the absolute data range and falls back to 1e-6 and 1e6 when
        /// Minimum or Maximum is NaN. Each bound is tested separately, so a known maximum of 50
        /// with an unknown minimum gives 9e-7 up to 55.
        /// </summary>
        protected NPlot.Axis SetLogAbsAxis(NPlot.Axis axis, MinMaxInfo minMaxInfo)
        {
            // calculate world coordinates        
            double worldMin = 1.0e-6;
            double worldMax = 1.0e+6;

            if (!Double.IsNaN(minMaxInfo.Maximum))
            {
                worldMax = minMaxInfo.MaximumAbsolute;
            }
            if (!Double.IsNaN(minMaxInfo.Minimum))
            {
                worldMin = minMaxInfo.MinimumAbsolute;
            }
            return new NPlot.LogAbsAxis(axis) { WorldMin = worldMin * RatioDown, WorldMax = worldMax * RatioUp, LargeTickStep = 1 };
        }
        /// <summary>
        /// Index-based form: the range runs from 1e-12 to the last index, so 1024 points give a
        /// maximum of 1023. The lower bound stays just above zero because a logarithmic scale
        /// cannot reach zero.
        /// </summary>
        protected NPlot.Axis SetLogAbsAxis(NPlot.Axis axis, int indexCount)
        {
            return new NPlot.Log2AbsAxis() { WorldMin = 1.0e-12, WorldMax = indexCount - 1, LargeTickStep = 1};
        }


        /// <summary>
        /// Square-root counterpart of the log axis above, with the same fallback range and the same
        /// 10% margins.
        /// </summary>
        protected NPlot.Axis SetSqrtAbsAxis(NPlot.Axis axis, MinMaxInfo minMaxInfo)
        {
            // calculate world coordinates        
            double worldMin = 1.0e-6;
            double worldMax = 1.0e+6;

            if (!Double.IsNaN(minMaxInfo.Maximum))
            {
                worldMax = minMaxInfo.MaximumAbsolute;
            }
            if (!Double.IsNaN(minMaxInfo.Minimum))
            {
                // only! when we have this value, i.e. don't mess with initial settings
                worldMin = minMaxInfo.MinimumAbsolute;
            }
            return new NPlot.SquareRootAbsAxis(axis) { WorldMin = worldMin * RatioDown, WorldMax = worldMax * RatioUp, LargeTickStep = 1 };
        }

        protected NPlot.Axis SetSqrtAbsAxis(NPlot.Axis axis, int indexCount)
        {
            // Index-based form with the same bounds as the log version: 1e-12 up to indexCount -
            // 1.
            return new NPlot.SquareRootAbsAxis() { WorldMin = 1.0e-12, WorldMax = indexCount - 1, LargeTickStep = 1 };
        }

        protected static int[] smallTickCounts = new int[] { 9, 1, 4 };

    }


    #region Custom Drawable Object Collection

    [Serializable]
    public abstract class DrawableCollection : System.Collections.CollectionBase
    {
        /// <summary>
        /// Explicit numbers keep each member's value fixed if members are reordered or new ones are
        /// added.
        /// </summary>
        public enum DrawableType : int
        {
            Unspecified = 0,
            UserMarker = 1,
            FixedText = 2,
            Text = 3,
            UserObject = 4,
            ArrowText = 5,
            ArrowTextVisibleText = 6,
            LineThrough = 7,
            LineText = 8,
            Line = 9,
            MarkerArrow = 10,
            MarkerArrowFilled = 11,
            MarkerPlus = 12
        }
        
        public event EventHandler Removed;
        public class RemovedEventArgs : EventArgs
        {
            public object Value;
            public RemovedEventArgs(object value)
            {
                Value = value;
            }
        }
        /// <summary>
        /// Raises Removed with the removed object wrapped in RemovedEventArgs. The event is
        /// declared as a plain EventHandler, so handlers cast the arguments to read Value.
        /// </summary>
        protected void OnRemoved(object value)
        {
            RemovedEventArgs e = new RemovedEventArgs(value);
            if (Removed != null)
                Removed(this, e);
        }

        // used to detect changes specifically done by the user            
        #region CollectionChanged
        public event Utils.KeyValueEventHandler CollectionChanged;
        protected void OnCollectionChanged(Utils.KeyValueEventArgs args)
        {
            if (CollectionChanged != null)
                CollectionChanged(this, args);
        }
        #endregion

        public abstract IPlotDrawable AddMarker(NPlot.Marker marker, Utils.XYPosition position, string name, NPlot.PlotSurface.XAxisPosition xAxisPos, NPlot.PlotSurface.YAxisPosition yAxisPos);
        public abstract IPlotDrawable AddMarker(NPlot.Marker marker, Utils.XYZPosition position, string name, NPlot.PlotSurface.XAxisPosition xAxisPos, NPlot.PlotSurface.YAxisPosition yAxisPos, NPlot.PlotSurface.ZAxisPosition zAxisPos);
        public abstract IPlotDrawable AddObjectItem(System.Windows.Forms.Control control, Utils.XYPosition position, string name);
        public abstract IPlotDrawable AddObjectItem(System.Windows.Forms.Control control, Utils.XYZPosition position);
        public abstract void Remove(int i);

        public abstract void DrawCollection(IPeldaDor plot);
        public abstract void DrawCollection(IPeldaDor plot, NPlot.PlotSurface.XAxisPosition xpos, NPlot.PlotSurface.YAxisPosition ypos);

        /// <summary>
        /// Copies items straight into the list under the lock without reporting them, so bulk loads
        /// raise no CollectionChanged.
        /// </summary>
        public void AddRange(DrawableCollection collection)
        {
            lock (this)
            {
                foreach (IPlotDrawable draw in collection)
                {
                    this.List.Add(draw);
                }
            }
        }

        public void AddRange(IEnumerable<IPlotDrawable> list)
        {
            lock (this)
            {
                foreach (IPlotDrawable draw in list)
                {
                    this.List.Add(draw);
                }
            }
        }

        /// <summary>
        /// Each base AddNew overload throws, so an item kind can be created only through a subclass
        /// that overrides the matching overload.
        /// </summary>
        public virtual IPlotDrawable AddNew(DrawableType type, IList xValues, IList yValues, string name, Color color, int lineSize)
        {
            throw new Exception("Not supported");
        }

        public virtual IPlotDrawable AddNew(DrawableType type, List<double> xValues, List<double> yValues, string name, Color color, int lineSize)
        {
            throw new Exception("Not supported");
        }

        public virtual IPlotDrawable AddNew(DrawableType type, Utils.XYPosition positionStart, Utils.XYPosition positionEnd, string name, System.Drawing.Color color, int lineSize)
        {
            throw new Exception("Not supported");
        }

        public virtual IPlotDrawable AddNew(DrawableType type, Utils.XYZPosition positionStart, Utils.XYZPosition positionEnd, string name, System.Drawing.Color color, int lineSize)
        {
            throw new Exception("Not supported");
        }

        public virtual IPlotDrawable AddNew(DrawableType type, Utils.XYPosition position, string name, string label, Color color)
        {
            throw new Exception("Not supported");
        }

        public virtual IPlotDrawable AddNew(DrawableType type, Utils.XYPosition position, string name, string label, Color color, Font font, double angle, float length)
        {
            throw new Exception("Not supported");
        }

        public virtual IPlotDrawable AddNew(DrawableType type, Utils.XYZPosition position, string name, string label, Color color)
        {
            throw new Exception("Not supported");
        }

        public virtual IPlotDrawable AddNew(DrawableType type, Utils.XYZPosition position, string name, string label, Color color, Font font, double angle, float length)
        {
            throw new Exception("Not supported");
        }

        /// <summary>
        /// Always reports the item as "DrawableAdded", even though Add(drawable) itself treats the
        /// item as a non-user item and stays silent.
        /// </summary>
        public void AddDrawable(IPlotDrawable drawable)
        {
            this.Add(drawable);
            OnCollectionChanged(new Utils.KeyValueEventArgs("DrawableAdded", drawable));
        }

        /// <summary>
        /// This base version leaves the list unchanged. It only reports the drawable as
        /// "DrawableChanged", and only when userItem is true.
        /// </summary>
        public virtual void Replace(IPlotDrawable drawable, bool userItem)
        {
            if (userItem)
            {
                OnCollectionChanged(new Utils.KeyValueEventArgs("DrawableChanged", drawable));
            }
        }

        /// <summary>
        /// The index comes from the list's Add. The event is raised after the lock is released, and
        /// only for user items, which is how user-made changes are told apart from internal ones.
        /// </summary>
        public virtual int Add(IPlotDrawable drawable, bool userItem)
        {
            int retVal;
            lock (this)
            {
                retVal = this.List.Add(drawable);
            }
            if (userItem)
            {
                OnCollectionChanged(new Utils.KeyValueEventArgs("DrawableAdded", drawable));
            }
            return retVal;
        }

        public virtual int Add(IPlotDrawable drawable)
        {
            return Add(drawable, false);
        }

        public bool Clear(string name)
        {
            return Clear(name, false);
        }

        /// <summary>
        /// Walks from the end so removing index i doesn't shift items not yet checked; clearing "A"
        /// from [A, B, A] removes index 2 and then index 0. With partialMatch, any name containing
        /// the text also matches. Returns true if at least one item was removed.
        /// </summary>
        public bool Clear(string name, bool partialMatch)
        {
            lock (this)
            {
                bool found = false;
                for (int i = this.List.Count - 1; i >= 0; i--)
                {
                    IPlotDrawable drawable = this[i];
                    if (drawable.Name == name ||
                        (partialMatch && drawable.Name.Contains(name)))
                    {
                        Remove(i);
                        found = true;
                        // Removals of the step-through marker and the min/max arrows are not
                        // reported; other matching removals are.
                        if (drawable.Name != "StepThroughMarker" &&
                            drawable.Name != "MinMaxArrows")
                        {
                            OnCollectionChanged(new Utils.KeyValueEventArgs("DrawableRemoved", drawable));
                        }
                    }
                }
                return found;
            }
        }

        /// <summary>
        /// Matches by reference on the wrapped object and returns the first hit, or null when
        /// nothing matches.
        /// </summary>
        public IPlotDrawable Find(object innerDrawable)
        {
            lock (this)
            {
                foreach (IPlotDrawable drawable in this.List)
                {
                    if (drawable.InternalDrawableObject == innerDrawable)
                    {
                        return drawable;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Scans from the end, so only the last item wrapping the given object is removed. That
        /// item is reported as "DrawableRemoved" and returned; null is returned if nothing matches.
        /// </summary>
        public virtual IPlotDrawable Remove(object innerDrawable)
        {
            lock (this)
            {
                for (int i = this.List.Count - 1; i >= 0; i--)
                {
                    IPlotDrawable drawable = List[i] as IPlotDrawable;
                    if (drawable.InternalDrawableObject == innerDrawable)
                    {
                        Remove(i);
                        OnCollectionChanged(new Utils.KeyValueEventArgs("DrawableRemoved", drawable));
                        return drawable;
                    }
                }
            }
            return null;
        }

        public IPlotDrawable Remove(IPlotDrawable drawable)
        {
            // Looks the item up by its wrapped object, so removing works even with a different
            // wrapper around the same inner object.
            return Remove(drawable.InternalDrawableObject);
        }

        public IPlotDrawable Remove<T>(NPlotDrawable<T> drawable)
        {
            // The cast to object sends the call to the virtual Remove(object) rather than to
            // another Remove overload.
            return Remove((object)drawable.InternalDrawable);
        }

        public virtual IPlotDrawable this[int index]
        {
            get
            {
                lock (this)
                {
                    // The as cast yields null for an entry that isn't an IPlotDrawable instead of
                    // throwing.
                    return this.List[index] as IPlotDrawable;
                }
            }
            set
            {
                lock (this)
                {
                    // Setting an entry reports it as "DrawableChanged" while the lock is still
                    // held.
                    this.List[index] = value;
                    OnCollectionChanged(new Utils.KeyValueEventArgs("DrawableChanged", value));
                }
            }
        }


        /// <summary>
        /// Handler for a drawable's own setting change. It forwards the changed item, taken from
        /// sender, as "DrawableChanged".
        /// </summary>
        protected void draw_SettingChanged(object sender, EventArgs e)
        {
            OnCollectionChanged(new Utils.KeyValueEventArgs("DrawableChanged", sender));
        }
    }

    #endregion
}
