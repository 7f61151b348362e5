/*
 * Abstract WinForms chart control that wraps an inner plot surface (_ps) and adds chart settings,
 * dataset and drawable-item collections, legend and title options, printing and image export, and
 * a list of interaction objects that receive forwarded mouse, key and paint events. The
 * constructor runs InitializeComponent, then InitializeComponentCode, then Initialize, which first
 * calls the subclass's SetInnerPlotSurface so the later setters that reach into _ps have a surface
 * to work on. Most setters skip unchanged values, update a field or _ps, rebuild the legend or
 * redraw, and raise SettingChanged with a key name unless IgnoreEvents is set. Subclasses supply
 * the drawing, refresh, grid, legend, context menus and interaction factories; the base Refresh,
 * RightMouseMenu and ShowApplicableContextMenu throw.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using LanvaVan.Utils;
using LanvaVan.NPlot;

using LanvaVan.Utils.Controls;

using LanvaVan.Utils.Datastore;
using LanvaVan.Graphics.ContextMenus;
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using LanvaVan.Graphics.ThirdParty.Interactions;
using LanvaVan.Graphics.Datastore;
using LanvaVan.Utils.Collections;

#endregion

namespace LanvaVan.Graphics
{
    [ToolboxBitmap(typeof(NPlotSurface), "icon.ico")]
    public abstract class NPlotSurface : UserControl
    {
        #region Public consts

        public const string TageNameDefaultItem = "UserItem";

        #endregion Public consts

        #region NPlotSurface variables

        /// <summary>
        /// Hit-test result from the last right-button mouse up, written in DoMouseUp.
        /// </summary>
        private IList _selectedObjects;

        //sub-menu options
        protected ContextMenuStrip              _contextMenuLegend;
        /// <summary>
        /// Both menus are built in Initialize and given this control viewed as IPeldaDor.
        /// </summary>
        protected NPlotContextMenuStripDataset  _contextMenuDataset;

        //user defined interactions
        public List<Interactions.Interaction> UserInteractions { get; } = new List<Interactions.Interaction>();
        
        /// <summary>
        /// Created and added in Initialize, so double-click editing is in the interaction list from
        /// construction on.
        /// </summary>
        private ExtendedInteraction     _interactionDoubleClickEdits;
        /// <summary>
        /// The field initializer runs before the constructor body, but Initialize replaces this
        /// with an Office2003 theme through the Theme setter.
        /// </summary>
        private Theme _theme = new Theme(Style.Default);
        
        //interations to remove depending on user settings
        protected NPlotAxis[]         _axes;

        /// <summary>
        /// Each interaction/flag pair below is kept in step by its Enable property: the interaction
        /// field is meaningful only while the flag is true.
        /// </summary>
        private ExtendedInteraction _interactionDatasetSelection;
        private bool _allowDatasetSelection;

        private ExtendedInteraction _interactionStepThroughData;
        private bool _allowStepThroughData;

        private ExtendedInteraction _interactionPoint;
        private bool _allowPoint;

        //event delegate
        public delegate void PreRefreshHandler (object sender);

        //key down states for graphics functions, object properties.
        private bool _controlKeyDown;
        private bool _shiftKeyDown;

        #endregion NPlotSurface variables

        #region  Inner Plotsurface variables

        // Do not rename these variables, used by serializer for persistence code gen
        protected PlotSurface              _ps;
        /// <summary>
        /// Only SetGridType can change this; the GridType setter compares against it but does not
        /// write it.
        /// </summary>
        protected GridType                 _gridType;

        // Do not rename these variables, used by serializer for persistence code gen
        private System.Drawing.Font        _legendFont;
        
        // Do not rename these variables, used by serializer for persistence code gen
        private Color                      _legendTextColor;
        
        // Do not rename these variables, used by serializer for persistence code gen
        private bool                       _showLegend;
        
        // Do not rename these variables, used by serializer for persistence code gen
        private PositionLegend             _legendPosition;
        
        // Do not rename these variables, used by serializer for persistence code gen
        private LanvaVan.NPlot.LegendBase.BorderType _legendBorderStyle;

        //tooltip popup for user interaction
        private ToolTip _tooltip = null;
        private System.Windows.Forms.Timer _tooltipTimer = null;

        #endregion InnerPlotsurface variables

        #region  Common Properties

        private int _defaultPointSize;
        /// <summary>
        /// Initialize does not create these three collections; they stay null until a subclass
        /// assigns them through the protected setters, and Redraw, Add, Remove and the Default*
        /// setters need them.
        /// </summary>
        private DatasetCollection _datasets;
        private DrawableCollection _drawableItems;
        private DrawableCollection _drawableItemsAdditional;

        /// <summary>
        /// Both sizes start at 0 in Initialize; the Default* setters use the current value to
        /// decide which datasets still follow the default.
        /// </summary>
        private int _defaultLineSize;
        private PointStyle _defaultPointStyle;
        private PlotStyle _defaultPlotStyle;

        /// <summary>
        /// When true, Redraw skips the items attached to datasets but still draws DrawableItems and
        /// DrawableItemsAdditional.
        /// </summary>
        private bool _hideUserAdditions;

        private int[] _customColors;
        private string _subTitle;
        private string _title;

        /// <summary>
        /// When ShrinkEnable is on, changing ShrinkSize triggers a full Redraw(true).
        /// </summary>
        private bool _shrinkEnable;
        protected int _shrinkSize;
        [NonSerialized]
        private GenericCollection<Color> _colorCollection;

        #endregion Common Properties

        #region RealTime properties

        /// <summary>
        /// Stored and returned by RealTimeMarkerType only; nothing else in this class reads it.
        /// </summary>
        RealTimeMarkerType _realTimeMarkerType;

        #endregion RealTime properties

        #region Abstract methods

        /// <summary>
        /// Called first in Initialize, before any setter that reaches into _ps; it runs while the
        /// base constructor is still executing, so subclass constructor bodies have not run yet.
        /// </summary>
        protected abstract void SetInnerPlotSurface();

        /// <summary>
        /// Factories called each time the matching Enable property switches from false to true;
        /// each call's result replaces the previously stored interaction.
        /// </summary>
        protected abstract ExtendedInteraction GetStepThroughDataInteraction();
        protected abstract ExtendedInteraction GetDatasetSelectionInteraction();
        protected abstract ExtendedInteraction GetPointSelectionInteraction();

        #endregion Abstract methods

        #region Abstract Properties

        public abstract Axis[] InnerAxes
        {
            get;
        }

        #endregion Abstract Properties

        #region Abstract methods

        /// <summary>
        /// Called by the GridType setter only when the value differs from _gridType.
        /// </summary>
        public abstract void SetGridType(GridType value);

        /// <summary>
        /// Called by every legend setter after it stores its new value, so the rebuilt legend sees
        /// the updated field.
        /// </summary>
        protected abstract void CreateLegend();

        public abstract void CopyDataToClipboard();

        #endregion Abstract methods

        public UserControl AsUserControl
        {
            get { return this; }
        }

        #region Constructor and Initializer

        /// <summary>
        /// Order matters: the designer size is set, then the control defaults, then Initialize, and
        /// only after that are the paint styles and the PreRefresh subscription added.
        /// </summary>
        public NPlotSurface()
        {
            // Call the InitializeComponent method which is required by the windows.forms designer.
            InitializeComponent();

            // Setting BackColor to Transparent here goes through the overridden BackColor setter,
            // which enables SupportsTransparentBackColor first.
            InitializeComponentCode();
            
            // Add any initialization code after the InitializeComponent (auto generated code()) call

            Initialize();

            // AllPaintingInWmPaint, DoubleBuffer and UserPaint together make all drawing go
            // through OnPaint into an off-screen buffer; ResizeRedraw repaints the whole control
            // on every resize.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.Selectable, true);
            this.ResizeRedraw = true;

            // The empty OnPreRefresh handler keeps PreRefresh non-null when DoPaint invokes it
            // directly.
            PreRefresh += new PreRefreshHandler(OnPreRefresh);
        }

        private void Initialize()
        {
            // Must come first: the Theme setter below writes PlotBackBrush into _ps, and the
            // legend and grid setters call the subclass's CreateLegend and SetGridType.
            SetInnerPlotSurface();

            _defaultPointSize = 0;             
            _defaultLineSize  = 0;
            _defaultPointStyle = PointStyle.Dot;
            _defaultPlotStyle = PlotStyle.LinePlot;

            _legendBorderStyle             = LanvaVan.NPlot.LegendBase.BorderType.Shadow;
            // The size is in pixels, not points, so the legend text does not scale with the screen
            // DPI.
            _legendFont                    = new System.Drawing.Font(new FontFamily("Arial"), 10.0F, FontStyle.Regular,
                                                      GraphicsUnit.Pixel);
            _legendTextColor               = Color.Black;
            _legendPosition                = PositionLegend.TopRightIn;

            // add menus
            _contextMenuLegend    = new NPlotContextMenuStripLegend(this as IPeldaDor);
            _contextMenuDataset   = new NPlotContextMenuStripDataset(this as IPeldaDor);            

            // RightMouseMenuEnable gates the right-click menu in OnMouseDown; MultiDatasetSelect
            // is only stored here.
            RightMouseMenuEnable = true;
            MultiDatasetSelect = false;

            // settings are stored in settings dictionary.  Initialisation must be done in correct order
            Theme = new Theme(Style.Office2003);
            GridType = GridType.Fine;
            // _showLegend is still false here, so this passes the equality check, calls
            // CreateLegend and raises ShowLegend.
            ShowLegend = true;
            DefaultColorCollection = MakeDefaultColorCollection();

            // We always want to allow for double clicking on a dataset to pop up the edit options
            _interactionDoubleClickEdits = new DoubleClickEdits();
            AddInteraction(_interactionDoubleClickEdits);

            _allowStepThroughData = false;
            _allowDatasetSelection = false;
            _allowPoint = false;

            //handle paint direct on key up(down) event.
            this.KeyUp += new KeyEventHandler(NPlot_KeyUp);
            // Both key directions go to the same flag update; KeyUp also forwards to the chart
            // menu.
            this.KeyDown += new KeyEventHandler(NPlot_KeyUpDown);
        }

        #endregion Constructor and Initializer

        #region listener events
        public event EventHandler ControlsCleared;

        /// <summary>
        /// Raises ControlsCleared with empty args when anyone is subscribed; nothing else in this
        /// class calls it.
        /// </summary>
        protected void OnControlsCleared()
        {
            if (ControlsCleared != null) ControlsCleared(this, EventArgs.Empty);
        }

        public event SettingChangedEventHandler SettingChanged;
        public event SinglePointEventHandler SinglePointEvent;
        public event LinePointsEventHandler LinePointsEvent;
        public event LinePointsContinuousEventHandler LinePointsContinuousEvent;

        public event EventHandler LeftMouseModeChanged;
        #endregion

        /// <summary>
        /// Exposes the same array object as _axes, so changes to its elements are visible here; it
        /// is null until a subclass fills _axes.
        /// </summary>
        public IEcoAxis[] Axes
        {
            get
            {
                return _axes;
            }
        }

        /// <summary>
        /// Get current highlighted datasets.
        /// Getter returns a list (any object list to maintain always the correct state of the Dataset.HighLight property)
        /// Setter can be null or a list (any object list to maintain always the correct state of the Dataset.HighLight property)
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList SelectedDatasets 
        {
            get 
            {
                // A new list on every read, so adding to or removing from it does not change any
                // dataset's HighLight flag.
                List<Dataset> retVal = new List<Dataset>();
                foreach (Dataset dataset in Datasets)
                {
                    if (dataset.HighLight)
                    {
                        retVal.Add(dataset);
                    }
                }
                return retVal;
            }

            set 
            {
                // Preset all values
                foreach (Dataset dataset in Datasets)
                {
                    // Every dataset is cleared first, so a dataset missing from the new list ends
                    // up unhighlighted.
                    dataset.HighLight = false;
                }
                // A null value leaves all datasets unhighlighted; every item of a non-null list is
                // cast to Dataset, so a non-Dataset item throws InvalidCastException.
                if ( value != null )
                {
                    // Set all listed values overriding already checked.
                    foreach (Dataset dataset in value)
                    {
                        dataset.HighLight = true;
                    }
                }
                // Refresh image
                Refresh(false);
            } 
        }

        /// <summary>
        /// Affects only SettingChanged; the point, line and mouse-mode events fire regardless.
        /// </summary>
        public bool IgnoreEvents { get; set; }

        #region user event handlers
        
        public virtual void OnSettingChanged(KeyValueEventArgs e)
        {
            // Lets callers apply many settings, for example while restoring a DataStore, without
            // echoing each change to subscribers.
            if (SettingChanged == null || IgnoreEvents)        // forwards event to clients of this form.
            {
                return;
            }
            SettingChanged(this, e);
        }

        /// <summary>
        /// These raise their events with the given args when anyone is subscribed and do nothing
        /// otherwise.
        /// </summary>
        public virtual void OnPointSelect(SelectPointsEventArgs e)
        {
            if (SinglePointEvent != null)
            {
                SinglePointEvent(this, e);
            }
        }
        public virtual void OnLineSelect(SelectPointsEventArgs e)
        {
            if (LinePointsEvent != null)
            {
                LinePointsEvent(this, e);
            }
        }
        public virtual void OnLineContinuousSelect(SelectPointsEventArgs e)
        {
            if (LinePointsContinuousEvent != null)
            {
                LinePointsContinuousEvent(this, e);
            }
        }
        public virtual void OnLeftMouseModeChanged(EventArgs e)
        {
            if (LeftMouseModeChanged != null)
            {
                LeftMouseModeChanged(this, e);
            }
        }
        #endregion

        #region user interactions
        protected bool EnableDatasetSelection
        {
            get { return _allowDatasetSelection; }
            set 
            {
                // Acts only on a false-to-true or true-to-false change, so setting the same value
                // twice neither adds a duplicate interaction nor removes one that is absent.
                if ( value && !_allowDatasetSelection )
                {
                    _interactionDatasetSelection = GetDatasetSelectionInteraction();
                    AddInteraction(_interactionDatasetSelection);
                }
                if ( !value && _allowDatasetSelection )
                {
                    // The interaction is reset before it leaves the list, clearing its state
                    // before it stops getting events.
                    _interactionDatasetSelection.Reset();
                    RemoveInteraction(_interactionDatasetSelection);
                }
                _allowDatasetSelection = value;
            }
        }

        protected bool EnableStepThroughData
        {
            get { return _allowStepThroughData; }
            set
            {
                if (value && !_allowStepThroughData)
                {
                    // A fresh interaction is requested on each enable, so per-interaction state
                    // from an earlier enable period does not carry over.
                    _interactionStepThroughData = GetStepThroughDataInteraction();
                    AddInteraction(_interactionStepThroughData);
                }
                if (!value && _allowStepThroughData)
                {
                    _interactionStepThroughData.Reset();
                    RemoveInteraction(_interactionStepThroughData);
                }
                _allowStepThroughData = value;
            }
        }

        protected bool EnableSinglePoint
        {
            get { return _allowPoint; }
            set
            {
                // Same false-to-true and true-to-false handling as the other Enable properties;
                // disabling here only removes the interaction from the list.
                if (value && !_allowPoint)
                {
                    _interactionPoint = GetPointSelectionInteraction();
                    AddInteraction(_interactionPoint);
                }
                if (!value && _allowPoint)
                {
                    RemoveInteraction(_interactionPoint);
                }
                _allowPoint = value;
            }
        }

        /// <summary>
        /// When false, a right click shows the MenuDisabled tooltip instead of a context menu.
        /// </summary>
        public bool RightMouseMenuEnable { get;  set; }

        #endregion

        #region Graphic data store methods
        public StorableDrawableItemCollection GetStorableCollection()
        {
            // Wraps only DrawableItemsAdditional; datasets and DrawableItems are not part of this
            // stored form.
            return new StorableDrawableItemCollection(DrawableItemsAdditional);
        }

        public void ApplyStorableCollection(StorableDrawableItemCollection storableCollection)
        {
            // The stored items are applied into the existing additional collection; this method
            // does not refresh or redraw.
            storableCollection.ApplyTo(DrawableItemsAdditional);
        }
        #endregion Eventhandlers

        #region KeyDown/KeyUp methods (for line, rect, ellipse selection)
        void NPlot_KeyUpDown(object sender, KeyEventArgs e)
        {
            // Handled stays false so the key still reaches the other handlers and interactions.
            e.Handled = false;
            _controlKeyDown  = e.Control;
            _shiftKeyDown    = e.Shift;
        }

        /// <summary>
        /// Called on every key up, including the key up dispatched from OnKeyUp after the
        /// interactions have seen it.
        /// </summary>
        void NPlot_KeyUp(object sender, KeyEventArgs e)
        {
            // RightMouseMenu throws in this class and the cast needs an
            // NPlotContextMenuStripChart, so every key up depends on a subclass override that
            // returns that menu type.
            NPlot_KeyUpDown(sender, e);
            ((NPlotContextMenuStripChart)RightMouseMenu).OnKeyUp(sender, e);
        }


        public virtual ContextMenuStrip RightMouseMenu
        {
            get
            {
                // Subclasses override this; NPlot_KeyUp calls it on every key up.
                throw new Exception("Not supported in base class");
            }
        }
        
        public bool IsControlKeyDown 
        {
            get { return _controlKeyDown; }
        }

        public bool IsShiftKeyDown
        {
            get { return _shiftKeyDown; }
        }
        #endregion

        #region Form Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Size = new System.Drawing.Size(100, 100);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Draw order: dataset data, then dataset-attached items unless hidden, then DrawableItems,
        /// then DrawableItemsAdditional. newData is passed only to the dataset drawing.
        /// </summary>
        public virtual void Redraw(bool newData)
        {
            Datasets.DrawCollection(newData);
            if (!_hideUserAdditions)
            {
                Datasets.DrawCollectionItems();
            }
            DrawableItems.DrawCollection(this as IPeldaDor);
            DrawableItemsAdditional.DrawCollection(this as IPeldaDor);
        }

        /// <summary>
        /// Returns a new 14-colour collection on each call, in a fixed order, so callers can change
        /// their copy without touching another surface's palette.
        /// </summary>
        protected GenericCollection<Color> MakeDefaultColorCollection()
        {
            GenericCollection<Color> colors = new GenericCollection<Color>();
            colors.Add(Color.Blue);
            colors.Add(Color.DarkCyan);
            colors.Add(Color.Chocolate);
            colors.Add(Color.DarkTurquoise);
            colors.Add(Color.Brown);
            colors.Add(Color.DeepPink);
            colors.Add(Color.Green);
            colors.Add(Color.DarkGoldenrod);
            colors.Add(Color.BlueViolet);
            colors.Add(Color.MidnightBlue);
            colors.Add(Color.ForestGreen);
            colors.Add(Color.DarkSalmon);
            colors.Add(Color.DarkOrange);
            colors.Add(Color.Black);
            return colors;
        }
        private void InitializeComponentCode()
        {
            // Must go through the BackColor override: WinForms rejects a transparent back colour
            // unless SupportsTransparentBackColor is set, and the override sets it first.
            BackColor = Color.Transparent;
            Dock = DockStyle.Fill;
            Name = "NPlotSurface";
            Size = new Size(100, 100);
        }

        /// <summary>
        /// pass through to inner plotsurface2d
        /// </summary>
        public PlotSurface InnerPlotSurface
        {
            get
            {
                return _ps;
            }
        }

        /// <summary>
        /// pass through to inner plotsurface2d
        /// </summary>
        public Rectangle TitleCache
        {
            get
            {
                // Reads through InnerPlotSurface, so it needs _ps to be set.
                return InnerPlotSurface.TitleCache;
            }
        }

        /// <summary>
        /// Interactions get events in list order; DoMouseUp alone walks the list from the end.
        /// </summary>
        public void AddInteraction(Interactions.Interaction i)
        {
            UserInteractions.Add(i);
        }

        public void ClearInteractions()
        {
            // Also removes the double-click edit interaction that Initialize added.
            UserInteractions.Clear();
        }

        public void RemoveInteraction(Interactions.Interaction i)
        {
            UserInteractions.Remove(i);
        }

        //////////////////////////////////////////////////////////////////////////////////////////////
        // inner plotsurface settable values....
        //////////////////////////////////////////////////////////////////////////////////////////////
       
        [Category("PlotSurface2D"),
        Description("Padding of this width will be left between what is drawn and the control border."),
        Browsable(true) ]
		public int PaddingInt
		{
            get
            {
                return InnerPlotSurface.PaddingInt;
            }

			set
			{
                // Writes only to the inner surface; the control's own Padding is not changed.
                InnerPlotSurface.PaddingInt = value;
			}
		}

        protected override void OnPaddingChanged ( EventArgs e )
        {
            // Padding.All is -1 when the four sides differ, and that value is passed on unchanged.
            InnerPlotSurface.PaddingInt = Padding.All;
			base.OnPaddingChanged(e);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // The chart is drawn before base.OnPaint, so Paint event subscribers draw on top of
            // it.
            DoPaint(pe, this.Width, this.Height);
            base.OnPaint(pe);
        }

        /// <summary>
        /// callable paint, mainly for output from graphics to encompass the output area
        /// </summary>
        /// <param name="pe"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void DoPaint(PaintEventArgs pe, int width, int height)
        {
            // Fires before anything is drawn, giving subscribers a chance to update state for this
            // paint.
            PreRefresh(this);
            
            // Interactions paint before the chart is drawn, onto the same Graphics.
            foreach (Interactions.Interaction ii in UserInteractions)
            {
                ii.DoPaint(pe, width, height);
            }

            System.Drawing.Graphics g = pe.Graphics;
            if (g == null)
                throw new ApplicationException("null graphics context!");
            
            // Only a 0x0 size equals Rectangle.Empty and throws; for example width 0 and height 50
            // passes through to Draw.
            Rectangle bounds = new Rectangle(0, 0, width, height);
            if (bounds == Rectangle.Empty)
                throw new ApplicationException("null border context");

            // The base Draw is empty, so subclasses supply all the chart drawing.
            Draw(g, bounds, pe); 
        }


        public virtual void Draw(System.Drawing.Graphics g, Rectangle bounds, PaintEventArgs pe)
        {
        }

        /// <summary>
        /// Used by NPlot_PrintPage with fix set to true; the base body is empty.
        /// </summary>
        public virtual void Draw(System.Drawing.Graphics g, Rectangle bounds, PaintEventArgs pe, bool fix)
        {
        }

        /// <summary>
        /// Both Refresh overloads throw here; Add, Remove, SelectedDatasets and DefaultPlotStyle
        /// call Refresh(bool), so subclasses must override it.
        /// </summary>
        public virtual void Refresh(bool newData)
        {
            throw new ApplicationException("Not implemented");
        }

        public virtual void Refresh(bool newData, bool clearData)
        {
            throw new ApplicationException("Not implemented");
        }

        public event PreRefreshHandler PreRefresh;
        /// <summary>
        /// Subscribed in the constructor so PreRefresh always has at least one handler unless it is
        /// removed.
        /// </summary>
        protected void OnPreRefresh(object sender)
        {
        }

        //////////////////////////////////////////////////////////////////////////////////////////////
        // fancy printing and copying
        //////////////////////////////////////////////////////////////////////////////////////////////
        public bool Print(PrintMethod method)
        {
            // Each call builds a new document printed in landscape, with coordinates taken from
            // the page corner rather than the margins.
            PrintDocument pd = new PrintDocument();
            pd.PrintPage += new PrintPageEventHandler(NPlot_PrintPage);
            pd.DefaultPageSettings.Landscape = true;
            pd.OriginAtMargins = false;
            DialogResult result = DialogResult.OK;

            // Direct skips any dialog and prints with result left at OK; any method other
            // than Dialog shows the preview dialog.
            if (method != PrintMethod.Direct)
            {
                if (method == PrintMethod.Dialog)
                {
                    result = new PrintDialog { Document = pd }.ShowDialog();
                }
                else
                {
                    result = new PrintPreviewDialog { Document = pd }.ShowDialog();
                }
            }

            // A cancelled dialog skips printing and still returns true; false comes only from an
            // exception thrown by Print.
            if (result == DialogResult.OK)
            {
                try
                {
                    pd.Print();
                }
                catch
                {
                    Console.WriteLine("caught\n");

                    return false;
                }
            }
            return true;
        }

        void NPlot_PrintPage(object sender, PrintPageEventArgs ev)
        {
            // The chart is fitted to the page's margin rectangle, not the full page.
            Rectangle b = ev.MarginBounds;

            // Uses the four-argument Draw with fix set to true, unlike the screen, clipboard and
            // file paths.
            Draw(ev.Graphics, b, new PaintEventArgs(ev.Graphics, Rectangle.Empty), true);

            // don't want to continue onto second page for this one.
            ev.HasMorePages = false;
        }

        public void CopyToClipboard()
        {
            // Renders off-screen at the control's current size on a white background,
            // independently of what is on screen.
            Bitmap bit = new Bitmap(this.Width, this.Height);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bit);

            g.Clear(Color.White);
            // One pixel smaller than the bitmap so the right and bottom edges land on the last
            // pixel; a 200x100 control gives bounds 0,0,199,99.
            Rectangle b = new Rectangle(0, 0, bit.Width-1, bit.Height-1);
            Draw(g, b, new PaintEventArgs(g,Rectangle.Empty));

            // The second argument true asks the clipboard to keep the image after the application
            // exits.
            Clipboard.SetDataObject(bit, true);
        }

        public void SaveChart(string file)
        {
            // Defaults to PNG at the control's current size.
            SaveChart(file, ImageFormat.Png);
        }

        public void SaveChart(string file, ImageFormat format)
        {
            // Width and Height are cast to ushort, so values above 65535 keep only their low 16
            // bits.
            SaveChart(file, format, (ushort)this.Size.Width, (ushort)this.Size.Height);
        }

        public void SaveChart(string file, ImageFormat format, ushort width, ushort height)
        {
            // Unlike CopyToClipboard, the bounds match the full bitmap size; a width or height of
            // 0 makes the Bitmap constructor throw.
            Rectangle b = new Rectangle(0, 0, width, height);
            Bitmap bit = new Bitmap(width, height);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bit);

            g.Clear(Color.White);
            Draw(g, b, new PaintEventArgs(g, Rectangle.Empty));

            bit.Save(file, format);
        }

        #region Themes

        /// <summary>
        /// should not need to call directly
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Theme Theme
        {
            // The getter is protected; outside code can set a theme but not read it back.
            protected get { return _theme; }

            set
            {
                _theme = value;
                // Rebuilds the plot background from the current brush style with the new theme,
                // then applies the theme's fore and back colours to this control.
                PlotBackBrush = NPlotRectangleBrushes.Get(_brushType, value);
                DefaultColors.SetThemeForeAndBackColors(this, value);
            }
        }

        private BrushType _brushType = BrushType.HorizontalCenterFade;
        public BrushType PlotBackBrushStyle
        {
            get { return _brushType ; }
            set
            {
                // Skipping unchanged values avoids rebuilding the brush and raising SettingChanged
                // for no change.
                if ( _brushType == value )
                {
                    return;
                }
                _brushType  = value;
                // Uses the stored theme, so the brush style and the theme can change independently
                // and always combine.
                PlotBackBrush = NPlotRectangleBrushes.Get(_brushType , _theme );
                Invalidate();
                OnSettingChanged(new KeyValueEventArgs("PlotBackBrushStyle", value ));
            }
        }

        private string _id = string.Empty;
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }


        public GridType GridType
        {
            get { return _gridType; }

            set
            {
                if (_gridType == value)
                {
                    return;
                }
                // SetGridType receives the new value before SettingChanged fires, so subscribers
                // see the grid already switched.
                SetGridType(value);
                OnSettingChanged(new KeyValueEventArgs("GridType", value));
            }
        }

        public System.Drawing.Font LegendFont
        {
            get { return _legendFont; }

            // No equality check: every assignment, even the same font, rebuilds the legend and
            // raises SettingChanged.
            set
            {
                _legendFont = value;
                CreateLegend();
                OnSettingChanged(new KeyValueEventArgs("LegendFont", value));
            }
        }

        public Color LegendTextColor
        {
            get
            {
                return _legendTextColor;
            }

            // Like LegendFont, this rebuilds and notifies on every assignment.
            set
            {
                _legendTextColor = value;
                CreateLegend();
                OnSettingChanged(new KeyValueEventArgs("LegendTextColor", value));
            }
        }

        public bool ShowLegend
        {
            get
            {
                return _showLegend;
            }

            set
            {
                // ShowLegend, LegendPosition and LegendBorderStyle return early on an unchanged
                // value, so they rebuild the legend only on a real change.
                if ( _showLegend == value )
                {
                    return;
                }
                _showLegend = value;
                CreateLegend();
                OnSettingChanged(new KeyValueEventArgs("ShowLegend", value));
            }
        }

        public PositionLegend LegendPosition
        {
            get
            {
                return _legendPosition;
            }

            set
            {
                if (_legendPosition == value)
                {
                    return;
                }
                _legendPosition = value;
                CreateLegend();
                OnSettingChanged(new KeyValueEventArgs("LegendPosition", value));
            }
        }

        public LanvaVan.NPlot.LegendBase.BorderType LegendBorderStyle
        {
            get
            {
                return _legendBorderStyle;
            }

            set
            {
                if ( _legendBorderStyle == value  )
                {
                    return;
                }
                _legendBorderStyle = value;
                CreateLegend();
                OnSettingChanged(new KeyValueEventArgs("LegendBorderStyle", value));
            }
        }

        #endregion Themes


        /// <summary>
        /// Show a tool tip message on the screen
        /// </summary>
        /// <param name="message"></param>
        public void ShowToolTipMessage( string message)
        {
            ShowToolTipMessage(message, 3000);
        }

        /// <summary>
        /// Each call makes a new ToolTip attached to this control, so repeated calls stack popups;
        /// msDelay is how long it stays shown.
        /// </summary>
        public void ShowToolTipMessage(string message, int msDelay)
        {
            ToolTip tt = new ToolTip { AutoPopDelay = msDelay, InitialDelay = 1 };
            tt.SetToolTip(this, message);
            tt.Active = true;
            tt.ShowAlways = true;
        }

        /// <summary>
        /// Shows at most one popup per 3-second window: while _tooltip is set, later calls are
        /// ignored. For example, calls at 0 s and 1 s show only the first message, and a call at 4
        /// s shows again.
        /// </summary>
        public void ShowOneToolTipMessage(string message)
        {
            if ( _tooltip == null )
            {
                _tooltip = new ToolTip{ AutoPopDelay = 3000, InitialDelay = 1 };
                _tooltip.SetToolTip(this, message);
                _tooltip.Active = true;
                _tooltip.ShowAlways = true;

                _tooltipTimer = new System.Windows.Forms.Timer();
                _tooltipTimer.Interval = 3000;
                _tooltipTimer.Tick += _tooltipTimer_Tick;
                _tooltipTimer.Enabled = true;
            }
        }

        void _tooltipTimer_Tick(object sender, EventArgs e)
        {
            // The timer fires once, stops itself and drops both references, which reopens
            // ShowOneToolTipMessage for the next message.
            _tooltipTimer.Enabled = false;
            _tooltipTimer = null;
            _tooltip = null;
        }

        #region Properties

        public int DefaultPointSize
        {
            get { return _defaultPointSize; }

            set
            {
                if (value == _defaultPointSize)
                {
                    return;
                }

                // Only datasets that are not fixed and still carry the old default follow the
                // change; for example, going from 0 to 3 moves datasets at size 0 to 3 and leaves
                // one set to 5 unchanged.
                foreach (Dataset ds in Datasets)
                {
                    if (!ds.PlotStyleIsFixed && ds.PointSize == _defaultPointSize)
                    {
                        ds.PointSize = value;
                    }
                }
                // The old default is compared before it is overwritten, so this assignment must
                // stay after the loop.
                _defaultPointSize = value;
                OnSettingChanged(new KeyValueEventArgs("DefaultPointSize", value));
            }
        }

        public DatasetCollection Datasets
        {
            get
            {
                return _datasets;
            }
            protected set
            {
                _datasets = value;
            }
        }

        /// <summary>
        /// Each Add or Remove refreshes with new data once; the array overloads change every
        /// dataset first and refresh once at the end.
        /// </summary>
        public void Add(IDataset dataset)
        {
            Datasets.Add(dataset);
            Refresh(true);
        }

        public void Add(IDataset[] datasetList)
        {
            foreach (IDataset ds in datasetList)
            {
                Datasets.Add(ds);
            }
            Refresh(true);
        }

        public void Remove(IDataset dataset)
        {
            Datasets.Remove(dataset);
            Refresh(true);
        }

        public void Remove(IDataset[] datasetList)
        {
            foreach (IDataset ds in datasetList)
            {
                Datasets.Remove(ds);
            }
            Refresh(true);
        }

        /// <summary>
        /// Stores the collection of user added drawable items which are added to the plot,
        /// but are treated like a dataset.
        /// </summary>
        public DrawableCollection DrawableItems
        {
            get
            {
                return _drawableItems;
            }

            protected set
            {
                _drawableItems = value;
            }
        }

        /// <summary>
        /// Stores the collection of drawableitems which are added and can be removed.
        /// </summary>
        public DrawableCollection DrawableItemsAdditional
        {
            get
            {
                return _drawableItemsAdditional;
            }

            protected set
            {
                _drawableItemsAdditional = value;
            }
        }

        public int DefaultLineSize
        {
            get { return _defaultLineSize; }

            set
            {
                if (value == _defaultLineSize)
                {
                    return;
                }

                // Same rule as DefaultPointSize: only non-fixed datasets still at the old line
                // size are moved to the new one.
                foreach (Dataset ds in Datasets)
                {
                    if (!ds.PlotStyleIsFixed && ds.LineSize == _defaultLineSize)
                    {
                        ds.LineSize = value;
                    }
                }
                _defaultLineSize = value;
                OnSettingChanged(new KeyValueEventArgs("DefaultLineSize", value));
            }
        }

        public PointStyle DefaultPointStyle
        {
            get { return _defaultPointStyle; }

            set
            {
                if (value == _defaultPointStyle)
                {
                    return;
                }

                foreach (Dataset ds in Datasets)
                {
                    // Same rule again: only non-fixed datasets still using the old point style are
                    // moved.
                    if (!ds.PlotStyleIsFixed && ds.PointStyle == _defaultPointStyle)
                    {
                        ds.PointStyle = value;
                    }
                }
                _defaultPointStyle = value;
                OnSettingChanged(new KeyValueEventArgs("DefaultPointStyle", value));
            }
        }

        public PlotStyle DefaultPlotStyle
        {
            get { return _defaultPlotStyle; }

            set
            {
                if (value == _defaultPlotStyle)
                {
                    return;
                }

                // The dataset collection gets both the new and old style to decide which datasets
                // follow; unlike the other default setters, this one also refreshes.
                Datasets.ChangePlotStyle(value, _defaultPlotStyle);
                _defaultPlotStyle = value;
                OnSettingChanged(new KeyValueEventArgs("DefaultPlotStyle", value));
                Refresh(false);
            }
        }

        public bool HideUserAdditions
        {
            get { return _hideUserAdditions; }

            set
            {
                // No equality check; every assignment redraws without new data.
                _hideUserAdditions = value;
                Redraw(false);
            }
        }

        public bool AutoScaleAutoGeneratedAxes
        {
            get
            {
                return _ps.AutoScaleAutoGeneratedAxes;
            }

            set
            {
                _ps.AutoScaleAutoGeneratedAxes = value;
            }
        }

        public bool AutoScaleTitle
        {
            get { return _ps.ChartTitle.AutoScale; }
            set { _ps.ChartTitle.AutoScale = value; }
        }

        public int[] CustomColors
        {
            get { return _customColors; }
            set { _customColors = value; }
        }

        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }

            set
            {
                // The style flag is set before the base colour because the base setter rejects
                // Transparent without it; any other colour turns the flag off.
                SetStyle(ControlStyles.SupportsTransparentBackColor, value == Color.Transparent);
                base.BackColor = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GridBase Grid
        {
            get { return _ps.Grid; }
            set { _ps.Grid = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LegendBase Legend
        {
            get { return _ps.Legend; }
            set { _ps.Legend = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TitleBase ChartTitle
        {
            get { return _ps.ChartTitle; }
            set { _ps.ChartTitle = value; }
        }

        [Browsable(true),
         Bindable(true),
         Category("PlotSurface2D"),
         Description("Determines the order with respect to other IDrawables on the plot surface in which the legend is drawn. The higher this value, the higher the position in the draw order.")]
        public int LegendZOrder
		{
            get
            {
                return _ps.LegendZOrder;
            }

			set
			{
                _ps.LegendZOrder = value;
			}
		}

        public Bitmap PlotBackImage
        {
            get { return _ps.PlotBackImage; }

            // Both background setters invalidate the control so the change shows at the next
            // paint.
            set
            {
                _ps.PlotBackImage = value;
                Invalidate();
            }
        }

        public virtual IRectangleBrush PlotBackBrush
        {
            get { return _ps.PlotBackBrush; }

            set 
            { 
                _ps.PlotBackBrush = value;
                Invalidate();
            }
        }

        public Color PlotBackColor
        {
            set
            {
                // Set-only shortcut that replaces any themed or image-style brush with a solid one
                // of this colour.
                PlotBackBrush = new RectangleBrushes.Solid(value);
            }
        }

       
        [Category("PlotSurface2D"),
        Description("Set smoothing mode for drawing plot objects."),
        Browsable(true) ]
        public SmoothingMode SmoothingMode
        {
            get
            {
                return _ps.SmoothingMode;
            }

            set
            {
                _ps.SmoothingMode = value;
            }
        }


        public string SubTitle
        {
            get
            {
                return _subTitle;
            }

            set
            {
                // set the text
                if (value == null)
                    _subTitle = string.Empty;
                else
                    _subTitle = value;

                if (ShowTitle)
                {
                    // The title text is rebuilt from both parts; for example Title "Flow" and
                    // SubTitle "Run 2" give "Flow\nRun 2", and an empty subtitle gives just
                    // "Flow".
                    _ps.ChartTitle.Text = _title ;
                    if (!string.IsNullOrEmpty(_subTitle))
                    {
                        _ps.ChartTitle.Text += "\n" + _subTitle;
                    }
                }
                else
                {
                    _ps.ChartTitle.Text = string.Empty;
                }
                OnSettingChanged(new KeyValueEventArgs("SubTitle", value));
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }

            set
            {
                // set the text
                if (value == null)
                    _title = string.Empty;
                else
                    _title = value;

                if (ShowTitle)
                {
                    _ps.ChartTitle.Text = _title;
                    if (!string.IsNullOrEmpty(_subTitle))
                    {
                        _ps.ChartTitle.Text += "\n" + _subTitle;
                    }
                }
                else
                {
                    _ps.ChartTitle.Text = string.Empty;
                }
                OnSettingChanged(new KeyValueEventArgs("Title", value));
            }
        }

        public bool ShowTitle
        {
            get { return _ps.ChartTitle.Visible ; }
            set
            {
                if (_ps.ChartTitle.Visible == value)
                {
                    return;
                }
                _ps.ChartTitle.Visible = value;

                //show the _title
                if (_ps.ChartTitle.Visible)
                {
                    if (string.IsNullOrEmpty(_title))
                        _title = Properties.Resource.Title;
                    Title = _title;
                }
                else
                    _ps.ChartTitle.Text = string.Empty;
                OnSettingChanged(new KeyValueEventArgs("ShowTitle", value ));
            }
        }

        public System.Drawing.Brush TitleBrush
        {
            get { return _ps.ChartTitle.Brush; }
            set { _ps.ChartTitle.Brush = value; }
        }

        public virtual Color TitleColor
        {
            get
            {
                return _ps.ChartTitle.Color;
            }

            set
            {
                _ps.ChartTitle.Color = value;
                OnSettingChanged(new KeyValueEventArgs("TitleColor", value));
            }
        }

        [Category("PlotSurface"),
        Description("The font used to draw the title."),
        Browsable(true) ]
        public virtual System.Drawing.Font TitleFont
        {
            get
            {
                return _ps.ChartTitle.Font;
            }
            set
            {
                _ps.ChartTitle.Font = value;
                OnSettingChanged(new KeyValueEventArgs("TitleFont", value));
            }
        }

        public virtual PositionTitle TitlePosition
        {
            get
            {
                return _ps.ChartTitle.Position;
            }

            set
            {
                if (_ps.ChartTitle.Position == value)
                {
                    return;
                }
                _ps.ChartTitle.Position = value;
                OnSettingChanged(new KeyValueEventArgs("TitlePosition", value));
            }
        }

        public bool AntiAliasing
        {
            // True only for AntiAlias; modes such as HighQuality read as false.
            get { return (SmoothingMode == SmoothingMode.AntiAlias); }

            set
            {
                if (value)
                {
                    SmoothingMode = SmoothingMode.AntiAlias;
                }
                else
                {
                    SmoothingMode = SmoothingMode.None;
                }
                // Raised on every assignment, since the SmoothingMode setter itself raises
                // nothing.
                OnSettingChanged(new KeyValueEventArgs("AntiAliasing", value));
            }
        }

        public bool ShrinkEnable
        {
            get { return _shrinkEnable; }

            set
            {
                if (value == _shrinkEnable)
                {
                    return;
                }

                _shrinkEnable = value;
                // Redraws with new data because the shrink setting changes how the datasets are
                // drawn.
                Redraw(true);
                OnSettingChanged(new KeyValueEventArgs("ShrinkEnable", value));
            }
        }

        public int ShrinkSize
        {
            get { return _shrinkSize; }

            set
            {
                if (_shrinkSize == value)
                {
                    return;
                }
                _shrinkSize = value;
                // A size change redraws only while shrinking is on; otherwise it is stored and
                // takes effect when ShrinkEnable is turned on.
                if (_shrinkEnable)
                {
                    Redraw(true);
                }
                OnSettingChanged(new KeyValueEventArgs("ShrinkSize", value));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GenericCollection<Color> DefaultColorCollection
        {
            get { return _colorCollection; }
            set { _colorCollection = value; }
        }
        #endregion Properties

        #region PlotSurface2D Wrapped Variables

        public IList Drawables
        {
            get
            {
                return _ps.Drawables;
            }
        }
        #endregion PlotSurface2D Wrapped Variables

        public bool MultiDatasetSelect { get; set; }

        #region Key press handled events

        protected override bool ProcessDialogKey(Keys key)
        {
            //cursor keys...
            if (key == Keys.Left || key == Keys.Up ||
                key == Keys.Down || key == Keys.Right)
                return false;

            return base.ProcessDialogKey(key);
        }

        //Keep up to date on Lastkeyevent
        private KeyEventArgs _lastKeyEventArgs;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Kept for DoMouseMove, which passes the latest key event to every interaction.
            _lastKeyEventArgs = e;

            // Iterates a copy so an interaction can add or remove interactions during its key
            // handling without breaking the loop.
            foreach (Interactions.Interaction ii in new List<Interactions.Interaction>(UserInteractions))
            {
                ii.DoKeyDown(e, this);
            }

            // base.OnKeyDown raises KeyDown, so the modifier flags update only after the
            // interactions have seen the key.
            base.OnKeyDown(e);
        }

        #endregion

        #region Mouse programatic events for zoom graphic

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (RightMouseMenuEnable)
                {
                    // Determine if we are on a plot surface...
                    Point selectionPoint = new Point(e.X, e.Y);
                    // Hit-tests in the inner surface's coordinates, then lets the subclass choose
                    // which menu fits what was hit.
                    IList objects = InnerPlotSurface.HitTest(selectionPoint);
                    ShowApplicableContextMenu(selectionPoint, objects);
                }
                else
                {
                    ShowToolTipMessage(Properties.Resource.MenuDisabled);
                }
            }

            // Interactions get every mouse down, the right button included, after any menu has
            // been opened.
            foreach (Interactions.Interaction ii in UserInteractions)
            {
                ii.DoMouseDown(e, this);
            }

            base.OnMouseDown(e);
        }

        /// <summary>
        /// Assign applicable context menus at this location.
        /// </summary>
        /// <param name="here"></param>
        /// <param name="objects"></param>
        protected virtual void ShowApplicableContextMenu(Point here, IList objects)
        {
            // Only reached when RightMouseMenuEnable is true and a subclass has not overridden
            // this.
            throw new ApplicationException("No context menu here");
        }


        /// <summary>
        /// handle mouse up on keyup, will also trigger a mouse up event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            _lastKeyEventArgs = e;

            foreach (Interactions.Interaction ii in UserInteractions)
            {
                ii.DoKeyUp(e, this);
            }

            base.OnKeyUp(e);
        }

        /// <summary>
        /// CallMouseDown, CallMouseMove and CallMouseUp make the protected handlers callable from
        /// other code, so forwarded mouse events go through the same interaction dispatch.
        /// </summary>
        public void CallMouseDown(MouseEventArgs e)
        {
            OnMouseDown(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            foreach (Interactions.Interaction ii in UserInteractions)
            {
                ii.DoMouseWheel(e, this);
            }

            base.OnMouseWheel(e);
        }

        public void CallMouseMove(MouseEventArgs e)
        {
            OnMouseMove(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            foreach (Interactions.Interaction ii in UserInteractions)
            {
                ii.DoMouseMove(e, this, _lastKeyEventArgs);
            }

            base.OnMouseMove(e);
        }

        public void DoMouseUp(MouseEventArgs e, Control ctr)
        {
            //the left mouse button select points event

            if (UserInteractions != null)
            {
                // Walks from the end so an interaction can remove itself or later entries during
                // DoMouseUp without an entry being skipped; the last added interaction handles the
                // release first.
                for (int i = UserInteractions.Count - 1; i >= 0; i--)
                {
                    UserInteractions[i].DoMouseUp(e, ctr);
                }
            }

            if (e.Button == MouseButtons.Right)
            {
                Point selectionPoint = new Point(e.X, e.Y);
                // Recorded after the interactions have run, so the stored hit list reflects the
                // point where the right button was released.
                _selectedObjects = InnerPlotSurface.HitTest(selectionPoint);
            }
        }

        public void CallMouseUp(MouseEventArgs e)
        {
            OnMouseUp(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            DoMouseUp(e, this);

            base.OnMouseUp(e);
        }

        protected override void OnMouseHover(EventArgs e)
        {
            if (UserInteractions != null)
            {
                foreach (Interactions.Interaction ii in UserInteractions)
                {
                    ii.DoMouseHover(e, this);
                }
            }

            base.OnMouseHover(e);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            foreach (Interactions.Interaction ii in UserInteractions)
            {
                // The args are cast with as, so interactions receive null when they are not
                // MouseEventArgs.
                ii.DoDoubleClick(e as MouseEventArgs, this);
            }

            base.OnDoubleClick(e);
        }

        #endregion Mouse programatic events

        #region user interaction classes
        public class Interactions
        {
            /// <summary>
            /// Base class for pluggable behaviours: every hook is an empty virtual, so a subclass
            /// overrides only the events it needs.
            /// </summary>
            public class Interaction
            {
                public virtual void DoMouseDown(MouseEventArgs e, Control ctr)
                {
                }

                public virtual void DoMouseUp(MouseEventArgs e, Control ctr)
                {
                }

                public virtual void DoMouseMove(MouseEventArgs e, Control ctr, KeyEventArgs lastKeyEventArgs)
                {
                }

                public virtual void DoMouseHover(EventArgs e, Control ctr)
                {
                }

                public virtual void DoMouseWheel(MouseEventArgs e, UserControl ctr)
                {
                }

                public virtual void DoPaint(PaintEventArgs pe, int width, int height)
                {
                }

                public virtual void DoKeyUp(KeyEventArgs ke, UserControl ctr)
                {
                }

                public virtual void DoKeyDown(KeyEventArgs ke, UserControl ctr)
                {
                }

                public virtual void DoDoubleClick(MouseEventArgs e, Control ctr)
                {
                }
            }
        }
        #endregion User interaction classes

        #region RealTime line update methods

        public void ClearRealTimeLatestValueMarkers()
        {
             // Calls Clear on DrawableItemsAdditional with the tag "LatestValue" and true; no
             // redraw follows here.
             DrawableItemsAdditional.Clear("LatestValue",true);
        }

        public RealTimeMarkerType RealTimeMarkerType
        {
            get { return _realTimeMarkerType; }
            set { _realTimeMarkerType = value; }
        }

        #endregion RealTime line update methods

        #region Datastore methods

        /// <summary>
        /// Main data store object for store/retreive session/file methods
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object DataStore
        {
            get
            {
                // Each read builds a new store object from the current state, so it is a snapshot
                // and does not follow later changes.
                return new NPlotStoreObject(this as IPeldaDor);
            }

            set
            {
                // Restores only for a non-null value; any other object type fails the cast.
                NPlotStoreObject obj = (NPlotStoreObject)value;
                if (value != null)
                    obj.RestoreSettings(this as IPeldaDor);

            }
        }

        /// <summary>
        /// apply settings from an existing file. The settings should point to this object to have any effect.
        /// </summary>
        /// <param name="table"></param>
        public void ApplySettingsTable(IDictionary table)
        {
            // Any dictionary that is not a SettingsDictionary is ignored.
            if (table is SettingsDictionary)
            {
                // Starts from a snapshot of the current settings, loads the table into it, then
                // writes it back through the DataStore setter to apply it.
                NPlotStoreObject conf = (NPlotStoreObject)DataStore;

                conf.LoadFromSettingsDictionary((SettingsDictionary)table);

                DataStore = conf;
            }
        }

        /// <summary>
        /// Empty in this class; interactions or subclasses may call it to report that an
        /// interaction took place.
        /// </summary>
        public virtual void OnInteractionOccured(object sender)
        {

        }
        #endregion
    }
}
