using System;
using System.Windows.Forms;
using LanvaVan.NPlot;
using System.Drawing;
using LanvaVan.Utils;
using System.ComponentModel;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Controls;
using System.Drawing.Imaging;
using LanvaVan.Graphics.ContextMenus;
using LanvaVan.Graphics.Datastore;

namespace LanvaVan.Graphics
{
    /// <summary>
    /// Plot control contract for both 2D and 3D surfaces; PlotLibrary tells which one backs an
    /// instance.
    /// </summary>
    public interface IPeldaDor : LanvaVan.Utils.Datastore.DataStorer.IDatastorerControlled, IThemeSupport
    {
        /// <summary>
        /// Gets the datasets that are in the control
        /// </summary>
        DatasetCollection Datasets { get; }

        /// <summary>
        /// A collection with drawable items that together form the
        /// image of the graph.
        /// </summary>
        /// <remarks>
        /// The first 2 items in the collection MUST(!) be the offscreenplot and the focusbox!!!!. 
        /// This is solely used for the zoom-in and zoom-out functions and for the points-between-line
        /// selection.
        /// Also the last 1 or 2 items in this collection MUST(!) be
        /// the distancetip and the tooltip!!!!. As the tooltips must be drawn last to prevent them being drawn
        /// over other items.
        /// Other that that the user can add items as is preferred.
        /// Added items are guaranteed to be always drawn after the required items (and before the last two).
        /// </remarks>
        DrawableCollection DrawableItems { get; }

        /// <summary>
        /// A collection of additional items that are not part of the graphs main drawing scheme. So these items are not used by the zooming functions of the Graph control.
        /// </summary>
        DrawableCollection DrawableItemsAdditional { get; }

        /// <summary>
        /// One entry per axis of the plot surface; callers should not assume a fixed length across
        /// 2D and 3D.
        /// </summary>
        IEcoAxis[] Axes { get; }

        void Clear();

        void ClearRealTimeLatestValueMarkers();

        void Refresh();
        /// <summary>
        /// Passing true signals that the datasets changed, so the axes may need to rescale to the
        /// new data.
        /// </summary>
        void Refresh(bool newData);

        /// <summary>
        /// While true, refresh requests may be held back; set it back to false to redraw after a
        /// batch of changes.
        /// </summary>
        bool SuspendRefresh { get; set; }

        /// <summary>
        /// Lighter refresh path for data arriving during a running measurement.
        /// </summary>
        void RefreshRealTime(bool newData);

        void SaveChart(string file);

        void SaveChart(string file, ImageFormat format);

        /// <summary>
        /// Width and height are unsigned 16-bit, so an exported image can be at most 65535 pixels
        /// per side.
        /// </summary>
        void SaveChart(string file, ImageFormat format, ushort width, ushort height);

        PlotStyle DefaultPlotStyle { get; set; }
        PointStyle DefaultPointStyle { get; set; }
        int DefaultPointSize { get; set; }
        int DefaultLineSize { get; set; }

        /// <summary>
        /// Only meaningful when the plot is backed by the 3D library.
        /// </summary>
        bool ShowZ { get; set; }

        string Title { get; set; }

        string SubTitle { get; set; }

        GridType GridType { get; set; }

        bool ShowLegend { get; set; }
        bool ShowTitle { get; set; }

        bool ShowCoordinates { get; set; }

        bool AntiAliasing { get; set; }

        bool ShrinkEnable { get; set; }
        /// <summary>
        /// Works together with ShrinkEnable; the size has no effect while shrinking is disabled.
        /// </summary>
        int ShrinkSize { get; set; }

        bool RightMouseMenuEnable { get; set; }

        GenericCollection<Color> DefaultColorCollection { get; set; }

        #region Events

        event SinglePointEventHandler SinglePointEvent;
        event LinePointsEventHandler LinePointsEvent;
        event LinePointsContinuousEventHandler LinePointsContinuousEvent;
        event EventHandler LeftMouseModeChanged;
        event EventHandler ControlsCleared;

        #endregion

        InteractionMode InteractionMode { get; set; }

        Color BackColor { get; set; }

        /// <summary>
        /// Exposes the inner WinForms control collection so callers can host child controls on the
        /// plot.
        /// </summary>
        Control.ControlCollection Controls { get; }

        int[] CustomColors { get; set; }
        Cursor Cursor { get; set; }
        /// <summary>
        /// Gives the WinForms control itself, for adding the plot to a form or container.
        /// </summary>
        UserControl AsUserControl { get; }

        #region using the Control's methods

        /// <summary>
        /// Forwards the call to the inner Control implementation for this method.<br/>
        /// <inheritdoc cref="Control{}"/>
        /// </summary>
        [Localizable(true)]
        Size Size { get; set; }
        /// <summary>
        /// Mirrors the designer attributes of the WinForms member this property forwards to.
        /// </summary>
        [Localizable(true), MergableProperty(false)]
        int TabIndex { get; set; }
        string Name { get; set; }
        Point Location { get; set; }
        DockStyle Dock { get; set; }
        event EventHandler Load;


        #endregion using the Control's methods

        PlotLibrary PlotLibrary { get; }

        /// <summary>
        /// This is for advanced users only. Do not use unless you know what you are doing
        /// </summary>
        PlotSurface InnerPlotSurface { get; }

        /// <summary>
        /// Delay is in milliseconds.
        /// </summary>
        void ShowToolTipMessage(string message, int msDelay);
        void ShowToolTipMessage(string message);
        /// <summary>
        /// This method overrides the showing of toolstips by other software, a single max delay is applied to the new tooltip
        /// </summary>
        void ShowOneToolTipMessage(string message);

        #region The Print Methods
        /// <summary>
        /// Returns whether printing went ahead, for example false when a dialog is cancelled.
        /// </summary>
        bool Print(PrintMethod method);

        #endregion The Print Methods

        void CopyDataToClipboard();
        void CopyToClipboard();

        #region Legend Functions

        PositionLegend LegendPosition { get; set; }
        #endregion Legend Functions

        #region Tuning 3D properties
        bool ShowOrigin { get; set; }
        #endregion Tuning 3D properties

        /// <summary>
        /// Refreshes the plotsurface and propageates the new data back to the axes so they can adjust to it
        /// </summary>
        /// <param name="newData"></param>
        void Redraw(bool newData);

        #region Title & Subtitle Functions
        Color TitleColor { get; set; }
        Font TitleFont { get; set; }

        PositionTitle TitlePosition { get; set; }
        #endregion Title & Subtitle Functions

        #region Legend Functions

        LegendBase.BorderType LegendBorderStyle { get; set; }

        Color LegendTextColor { get; set; }

        Font LegendFont { get; set; }

        #endregion Legend Functions

        LanvaVan.NPlot.P3D.ProjectionType ProjectionType { get; set; }
        /// <summary>
        /// Controls whether axis scales are tied together; see AxesCoupling for the modes.
        /// </summary>
        AxesCoupling AxesCoupled { get; set; }

        RealTimeMarkerType RealTimeMarkerType { get; set; }

        #region inline code snippets

        /// <summary>
        /// Hide or Show the 'DrawableItemsAdditional', which contains the user drawn content.
        /// </summary>
        /// <remarks>Handy for visualising the application frame separate from the content</remarks>
        bool HideUserAdditions { get; set; }
        ThirdParty.NPlotChart.BrushType PlotBackBrushStyle { get; set; }
        #endregion

        StorableDrawableItemCollection GetStorableCollection();
        /// <summary>
        /// Counterpart of GetStorableCollection, used to restore drawn items saved earlier.
        /// </summary>
        void ApplyStorableCollection(StorableDrawableItemCollection storableCollection);

        /// <summary>
        /// While true, the plot should not raise its selection and mode events.
        /// </summary>
        bool IgnoreEvents { get; set; }

        bool IsShiftKeyDown { get; }
        bool IsControlKeyDown { get; }

        /// <summary>
        /// These raise the matching public events; the three select methods all carry
        /// SelectPointsEventArgs.
        /// </summary>
        void OnPointSelect(SelectPointsEventArgs e);
        void OnLineSelect(SelectPointsEventArgs e);
        void OnLineContinuousSelect(SelectPointsEventArgs e);
        void OnLeftMouseModeChanged(EventArgs e);

        /// <summary>
        /// Used for selection datasets in the datasetselection mode
        /// </summary>
        /// <remarks>Uses weak referenced, by design</remarks>
        System.Collections.IList SelectedDatasets { get; set; }


        #region hidden methods from rapidcontrol

        //this method is hidden, but shouldnt be
        bool Focus();

        #endregion hidden methods from rapidcontrol

        //this method is in the innerplotsurface2d, but needed at the RealtimeStepping repaint
        void OnInteractionOccured(object sender);

        /// <summary>
        /// The ability to select multiple datasets to display in the plot. 
        /// </summary>
        /// <remarks>Please be aware that the plotting can become slow when large number of datasets
        /// are displayed on the screen</remarks>
        bool MultiDatasetSelect { get; set; }
    }
}
