/*
 * Builds the right-click menu for a 2D plot and wires its items to the plot's state. The
 * constructor adds the zoom reset and zoom back items, the zoom and step-through mode toggles,
 * grid and background submenus, a Show submenu and then the common options. Each custom menu item
 * subclass reads the plot again in OnPaint to set its checked state, enabled state or icon, so the
 * menu follows changes made anywhere else. The plot's InteractionMode is shared state: enabling
 * zoom and adding fixed text each save the current mode and put it back afterwards. Adding text
 * runs from point mode through SinglePointEvent to a TextBox that Return or Escape closes, and a
 * left-mouse-mode change aborts it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Graphics.ThirdParty.Interactions;

namespace LanvaVan.Graphics.ContextMenus {
  public class NPlot2DContextMenuStripChart : NPlotContextMenuStripChart {
    /// <summary>
    /// The order of these values is used as an index into Items in OnOpening, so entries read there
    /// must match the order in which the constructor adds items.
    /// </summary>
    public enum ItemIndicator {
      OriginalDimensions,
      ZoomBack,
      Separator1,
      Zooming,
      StepThroughData,
      SelectDataset,
      AddItem,
      Separator2,
      Grid,
      PlotStyle,
      Coordinates,
      Origin,
      ShowLegend,
      ShowTitle,
      Print,
      PrintPreview,
      CopyToClipboard,
      CopyDataToClipBoard,
      SaveImage
    }

    #region fields

    private readonly IPeldaDor _nplot;
    /// <summary>
    /// Mode saved by menuAddFixedTextItem_Click and restored by addtext_KeyUp once no text box is
    /// pending.
    /// </summary>
    private InteractionMode _storedInteractionMode;
    /// <summary>
    /// Mode saved when zoom is switched on; it is kept apart from _storedInteractionMode so the two
    /// save-and-restore cycles cannot overwrite each other.
    /// </summary>
    private InteractionMode _storedZoomInteractionMode;

    #endregion

    //-----------------------------------------------------

    #region constructors

    public NPlot2DContextMenuStripChart(IPeldaDor nplot) : this(nplot, false) {
    }

    /// <summary>
    /// Syncs the two mode toggles with the plot just before the menu shows. Items are looked up by
    /// position, so the constructor must keep the zoom toggle at index 3 and step-through at index
    /// 4.
    /// </summary>
    protected override void OnOpening(CancelEventArgs e) {
      ((ToolStripMenuItem) Items[(int) ItemIndicator.Zooming]).Checked =
        (_nplot.InteractionMode == InteractionMode.ZoomOrRotate);
      ((ToolStripMenuItem) Items[(int) ItemIndicator.StepThroughData]).Checked =
        (_nplot.InteractionMode == InteractionMode.StepThroughData);
      
      // Called last so the base class and any Opening subscribers see the updated check marks.
      base.OnOpening(e);
    }

    public NPlot2DContextMenuStripChart(IPeldaDor nplot, bool extended) : base(nplot, extended) {
      _nplot = nplot;

      // The icons are read by fixed index from this list, so the image order in AddIconImageList
      // must stay as these indices expect.
      ImageList icons = AddIconImageList();

      // F4 is shown as the shortcut here and is also handled in OnKeyUp; Shift+F4 goes to the zoom
      // back item.
      ToolStripMenuItem item =
        new OriginalDimensionsIconPlotMenuItem(_nplot, Properties.Resource.OriginalDimensions, mnuZoomReset_Click,
          Keys.F4);
      item.Image = icons.Images[35];
      Items.Add(item);

      item = new ZoomBackIconPlotMenuItem(_nplot, Properties.Resource.ZoomBack, mnuZoomBack_Click,
        Keys.F4 | Keys.Shift);
      item.Image = icons.Images[35];
      Items.Add(item);

      ToolStripSeparator sep = new ToolStripSeparator();
      Items.Add(sep);

      // The zoom toggle gets both the unchecked and the checked image and switches between them
      // itself in OnPaint.
      item = new ZoomMenuItem(nplot, Properties.Resource.StringEnableZooming, zoomEnableCallback, icons.Images[36],
        icons.Images[37]);
      Items.Add(item);

      item = new StepThroughMenuItem(nplot, Properties.Resource.StepThroughData, stepThroughData_Click,
        icons.Images[38], icons.Images[39]);
      Items.Add(item);

      sep = new ToolStripSeparator();
      Items.Add(sep);

      item = new PlotGridMenuItem(nplot, Properties.Resource.Grid, null);
      item.Image = icons.Images[40];
      AddGridSubMenu((PlotGridMenuItem) item);
      Items.Add(item);

      item = new PlotBackgroundMenuItem(nplot, Properties.Resource.PlotBackground, null);
      AddBackgroundSubMenu((PlotBackgroundMenuItem) item);
      Items.Add(item);

      item = new ToolStripMenuItem(Properties.Resource.StringShow);
      AddShowMenu(_nplot, (ToolStripMenuItem) item, icons);
      Items.Add(item);

      // Added after the items above, so those keep the low indices that OnOpening relies on.
      AddCommonOptions(Items, icons);

      // A change of left mouse mode aborts any text entry in progress through StopAddingItem.
      _nplot.LeftMouseModeChanged += _nplot_LeftMouseModeChanged;
    }

    /// <summary>
    /// Fills the Show submenu. Each item redraws its own state when painted, so only the click
    /// handlers are linked here.
    /// </summary>
    protected void AddShowMenu(IPeldaDor nplot, ToolStripMenuItem menuItem, ImageList icons) {
      ToolStripMenuItem item = new PlotOriginMenuItem(nplot, Properties.Resource.StringShowOrigin, menuOrigin_Click);
      menuItem.DropDownItems.Add(item);

      item = new PlotShowLegendMenuItem(nplot, Properties.Resource.StringShowLegend, menuShowLegend_Click);
      menuItem.DropDownItems.Add(item);

      item = new PlotShowTitleMenuItem(nplot, Properties.Resource.StringShowTitle, menuShowTitle_Click);
      menuItem.DropDownItems.Add(item);

      item = new PlotGlobalMinMaxMenuItem(nplot, Properties.Resource.StringShowGlobalMinMax, showGlobalMinMax_Click);
      menuItem.DropDownItems.Add(item);

      item = new PlotLocalMinMaxMenuItem(nplot, Properties.Resource.StringShowLocalMinMax, showLocalMinMax_Click);
      menuItem.DropDownItems.Add(item);

      item = new PlotShowCoordinatesMenuItem(nplot, Properties.Resource.StringShowCoordinates,
        mnuDisplayCoordinates_Click, icons.Images[41], icons.Images[42]);
      menuItem.DropDownItems.Add(item);

      item = new PlotShowPositioningLinesMenuItem(nplot, Properties.Resource.StringShowPositioningLines,
        showPositioningLines_Click);
      menuItem.DropDownItems.Add(item);
    }

    #endregion

    //-----------------------------------------------------

    #region event handlers

    public override void OnKeyUp(object sender, KeyEventArgs e) {
      Keys _keyData = e.KeyCode;

      // Without Shift, F4 resets to the original dimensions; with Shift it steps back one zoom
      // level. Shift is read from the plot, not from the event arguments, and every other key is
      // ignored.
      if (_keyData == Keys.F4) {
        if (_nplot.IsShiftKeyDown) {
          mnuZoomBack_Click(sender, e);
        } else {
          mnuZoomReset_Click(sender, e);
        }
      }
    }

    private void mnuDisplayCoordinates_Click(object sender, EventArgs e) {
      _nplot.ShowCoordinates = !_nplot.ShowCoordinates;
    }

    /// <summary>
    /// The plot must be an NPlot2DPlot, because the cast throws otherwise. After the view changes,
    /// every user interaction is reset.
    /// </summary>
    private void mnuZoomBack_Click(object sender, EventArgs e) {
      ((NPlot2DPlot) _nplot).ZoomBackOneStep();

      foreach (ExtendedInteraction interaction in ((NPlot2DPlot) _nplot).UserInteractions) {
        interaction.Reset();
      }
    }

    /// <summary>
    /// Same order as zoom back: change the view, then reset every user interaction.
    /// </summary>
    private void mnuZoomReset_Click(object sender, EventArgs e) {
      ((NPlot2DPlot) _nplot).OriginalDimensions();

      foreach (ExtendedInteraction interaction in ((NPlot2DPlot) _nplot).UserInteractions) {
        interaction.Reset();
      }
    }

    /// <summary>
    /// Removes only the drawable items tagged with TagName, first on the plot and then on each
    /// dataset, and redraws with Refresh(false).
    /// </summary>
    private void menuClearTextItems_Click(object sender, EventArgs e) {
      _nplot.DrawableItemsAdditional.Clear(TagName);

      foreach (Dataset dataset in _nplot.Datasets) {
        dataset.DrawableItemsAdditional.Clear(TagName);
      }

      _nplot.Refresh(false);
    }

    private void menuAddFixedTextItem_Click(object sender, EventArgs e) {
      _storedInteractionMode = _nplot.InteractionMode;

      // The flag is set only while the mode changes. If that change leads to a
      // LeftMouseModeChanged call, StopAddingItem returns early and leaves the new drawing setup
      // in place.
      _ignoreMouseModeChange = true;
      _nplot.InteractionMode = InteractionMode.Point;
      _ignoreMouseModeChange = false;

      _drawingMode = DrawingMode.FixedText;
      // Removing before adding keeps exactly one subscription when the menu item is clicked again.
      // Removing a handler that is not attached does nothing.
      _nplot.SinglePointEvent -= PointToDrawEvent;
      _nplot.SinglePointEvent += PointToDrawEvent;
    }

    private void PointToDrawEvent(object sender, SelectPointsEventArgs e) {
      // A click that delivered no points is ignored, and the interaction is not reported.
      if (e.ListRelative == null || e.ListRelative.Length == 0) {
        return;
      }

      // A text box opens only for a single point and only while no other box is pending. The box
      // stores the relative position in Tag for later and sits at the physical pixel position.
      // Convert.ToInt32 rounds, with halves going to the even number, so 12.5 becomes 12.
      if (e.ListRelative.Length == 1 && !_adding) {
        TextBox textBox = new TextBox();
        textBox.Tag = e.ListRelative[0];
        textBox.Location = new System.Drawing.Point(Convert.ToInt32(e.ListPhysical[0].X), Convert.ToInt32(e.ListPhysical[0].Y));
        textBox.KeyUp += addtext_KeyUp;
        _nplot.Controls.Add(textBox);
        _adding = true;
        textBox.Focus();
      }

      // Reported for every non-empty click, including clicks ignored because a box is already
      // open.
      _nplot.OnInteractionOccured(this);
    }

    /// <summary>
    /// Cancels text entry: clears the drawing mode and the pending flag, unsubscribes from clicks,
    /// and removes every child control of the plot, including an open text box.
    /// </summary>
    private void StopAddingItem() {
      if (_ignoreMouseModeChange) {
        return;
      }
      _drawingMode = DrawingMode.None;
      _adding = false;
      _nplot.SinglePointEvent -= PointToDrawEvent;
      _nplot.Controls.Clear();
    }

    private void addtext_KeyUp(object sender, KeyEventArgs e) {
      if (sender is TextBox) {
        TextBox s = sender as TextBox;

        // Return turns the box into a black fixed text at the stored position, tagged with TagName
        // so menuClearTextItems_Click can remove it later. The Tag must hold an XYPosition.
        if (e.KeyCode == Keys.Return) {
          _nplot.Controls.Remove(s);
          _nplot.DrawableItemsAdditional.Add(
            new ThirdParty.NPlotChart.NPlotFixedText(TagName,
              (LanvaVan.Utils.XYPosition) s.Tag, s.Text, System.Drawing.Color.Black));
          _nplot.Refresh(true);
          _adding = false;
        } else if (e.KeyCode == Keys.Escape) {
          _nplot.Controls.Remove(s);
          _adding = false;
        }
      }

      // Any other key leaves _adding true, so the box stays. Once it is closed, the click
      // subscription ends and the mode saved before adding text is restored.
      if (!_adding) {
        _nplot.SinglePointEvent -= PointToDrawEvent;
        _nplot.InteractionMode = _storedInteractionMode;
      }
    }

    private void menuOrigin_Click(object sender, EventArgs e) {
      // Toggles the origin display and redraws with Refresh(true).
      if (_nplot != null) {
        _nplot.ShowOrigin = !_nplot.ShowOrigin;
        _nplot.Refresh(true);
      }
    }

    private void zoomEnableCallback(object sender, EventArgs e) {
      // Turning zoom off restores the mode saved when zoom was turned on. This uses its own
      // stored mode, separate from the label mode. ZoomEnableChangedEvent is raised only when
      // zoom is enabled.
      if (_nplot.InteractionMode == InteractionMode.ZoomOrRotate) {
        _nplot.InteractionMode = _storedZoomInteractionMode;
      }
      else {
        _storedZoomInteractionMode = _nplot.InteractionMode;
        _nplot.InteractionMode = InteractionMode.ZoomOrRotate;

        // The event is raised only on this branch, with true as its argument.
        OnZoomEnableChanged(new ZoomEnabledEventArgs(true));
      }
    }

    /// <summary>
    /// Global and local min/max share two flags, ShowMinMax and MinMaxAutoAdjust. Global means
    /// shown with auto adjust off. From off, a click turns global on. From global, it turns
    /// everything off. From local, it switches to global and keeps the display on.
    /// </summary>
    private void showGlobalMinMax_Click(object sender, EventArgs e) {
      NPlot2DPlot plot = (NPlot2DPlot) _nplot;
      
      if(plot.ShowMinMax) {
        if(plot.MinMaxAutoAdjust) {
          plot.MinMaxAutoAdjust = false;
        } else {
          plot.ShowMinMax = false;
        }
      } else {
        plot.ShowMinMax = true;
        plot.MinMaxAutoAdjust = false;
      }
    }

    /// <summary>
    /// The mirror of the global handler, where local means shown with auto adjust on. From off, a
    /// click turns local on. From local, it turns the display off. From global, it switches to
    /// local.
    /// </summary>
    private void showLocalMinMax_Click(object sender, EventArgs e) {
      NPlot2DPlot plot = (NPlot2DPlot) _nplot;
     
      if(plot.ShowMinMax) {
        if(plot.MinMaxAutoAdjust) {
          plot.ShowMinMax = false;
        } else {
          plot.MinMaxAutoAdjust = true;
        }
      } else {
        plot.ShowMinMax = true;
        plot.MinMaxAutoAdjust = true;
      }
    }

    private void showPositioningLines_Click(object sender, EventArgs e) {
      ((NPlot2DPlot) _nplot).ShowPositioningLines = !((NPlot2DPlot) _nplot).ShowPositioningLines;
    }

    #endregion

    //-----------------------------------------------------

    #region ZoomEnableChanged

    public event ZoomEnabledEventHandler ZoomEnableChangedEvent;

    /// <summary>
    /// Subscribers receive this menu strip as the sender.
    /// </summary>
    protected virtual void OnZoomEnableChanged(ZoomEnabledEventArgs e) {
      if (ZoomEnableChangedEvent != null) {
        ZoomEnableChangedEvent(this, e);
      }
    }

    private void _nplot_LeftMouseModeChanged(object sender, EventArgs e) {
      StopAddingItem();
    }

    /// <summary>
    /// Sets the default plot style to step plots.
    /// </summary>
    private void menuStyleStep_Click(object sender, EventArgs e) {
      _nplot.DefaultPlotStyle = PlotStyle.StepPlot;
    }

    /// <summary>
    /// Sets the default plot style to histogram plots.
    /// </summary>
    private void menuStyleHistogram_Click(object sender, EventArgs e) {
      _nplot.DefaultPlotStyle = PlotStyle.HistogramPlot;
    }

    /// <summary>
    /// Menu item for the zoom toggle that works out its check mark and icon from the plot's mode
    /// each time it is painted.
    /// </summary>
    public class ZoomMenuItem : ToolStripMenuItem {
      private readonly IPeldaDor _nplot;
      private readonly Image _checked;
      private readonly Image _unchecked;
      /// <summary>
      /// Static, so the flag is shared by every ZoomMenuItem. While one is inside OnPaint, any
      /// nested paint call on any instance returns at once.
      /// </summary>
      private static bool _paintOnce;

      public ZoomMenuItem(IPeldaDor nplot, string text, EventHandler callback, Image uncheck, Image check)
        : base(text, null, callback) {
        _nplot = nplot;
        _checked = check;
        _unchecked = uncheck;
      }

      protected override void OnPaint(PaintEventArgs e) {
        if (_paintOnce) {
          return;
        }
        _paintOnce = true;

        // Setting Checked and Image inside OnPaint can trigger another paint, and the flag stops
        // that from recursing.
        Checked = (_nplot.InteractionMode == InteractionMode.ZoomOrRotate);
        if (Checked) {
          Image = _checked;
        } else {
          Image = _unchecked;
        }

        base.OnPaint(e);

        _paintOnce = false;
      }
    }

    /// <summary>
    /// Same pattern as ZoomMenuItem, keyed to ShowCoordinates instead of the zoom mode.
    /// </summary>
    public class PlotShowCoordinatesMenuItem : ToolStripMenuItem {
      private readonly IPeldaDor _nplot;
      private readonly Image _checked;
      private readonly Image _unchecked;
      private static bool _paintOnce;

      public PlotShowCoordinatesMenuItem(IPeldaDor nplot, string text, EventHandler callback, Image uncheck, Image check)
        : base(text, null, callback) {
        _nplot = nplot;
        _checked = check;
        _unchecked = uncheck;
      }

      protected override void OnPaint(PaintEventArgs e) {
        if (_paintOnce) {
          return;
        }
        _paintOnce = true;

        Checked = _nplot.ShowCoordinates;
        if (Checked) {
          Image = _checked;
        } else {
          Image = _unchecked;
        }

        base.OnPaint(e);

        _paintOnce = false;
      }
    }

    /// <summary>
    /// Enabled while zoom history remains, while the view differs from the original dimensions, or
    /// after the mouse wheel has zoomed or moved it.
    /// </summary>
    public class OriginalDimensionsIconPlotMenuItem : ToolStripMenuItem {
      private readonly NPlot2DPlot _nplot;
      private static bool _paintOnce;

      public OriginalDimensionsIconPlotMenuItem(IPeldaDor nplot, string text, EventHandler callback, Keys keys)
        : base(text, null, callback, keys) {
        _nplot = nplot as NPlot2DPlot;
      }

      protected override void OnPaint(PaintEventArgs e) {
        // Worked out before the re-entry guard, so it is updated even on paints that return early.
        Enabled = (_nplot.NrZoomStepsBackLeft > 0 || !_nplot.IsOriginalDimensions || _nplot.IsMouseWheelZoomedOrMoved);
        if (_paintOnce) {
          return;
        }
        _paintOnce = true;

        base.OnPaint(e);

        _paintOnce = false;
      }
    }

    /// <summary>
    /// Enabled only while at least one zoom step back is left. It is worked out before the guard,
    /// as in the reset item.
    /// </summary>
    public class ZoomBackIconPlotMenuItem : ToolStripMenuItem {
      private readonly NPlot2DPlot _nplot;
      private static bool _paintOnce;

      public ZoomBackIconPlotMenuItem(IPeldaDor nplot, string text, EventHandler callback, Keys keys)
        : base(text, null, callback, keys) {
        _nplot = nplot as NPlot2DPlot;
      }

      protected override void OnPaint(PaintEventArgs e) {
        Enabled = (_nplot.NrZoomStepsBackLeft > 0);
        if (_paintOnce) {
          return;
        }
        _paintOnce = true;

        base.OnPaint(e);

        _paintOnce = false;
      }
    }

    /// <summary>
    /// Mirrors ShowOrigin as the check mark.
    /// </summary>
    public class PlotOriginMenuItem : ToolStripMenuItem {
      private readonly IPeldaDor _nplot;
      private static bool _paintOnce;

      public PlotOriginMenuItem(IPeldaDor nplot, string text, EventHandler callback)
        : base(text, null, callback) {
        _nplot = nplot;
      }

      protected override void OnPaint(PaintEventArgs e) {
        if (_paintOnce) {
          return;
        }
        _paintOnce = true;

        // Disabled when either of the first two axes is LogarithmicAbsolute, and enabled
        // otherwise.
        if (_nplot.Axes[0].AxisType == AxisType.LogarithmicAbsolute ||
            _nplot.Axes[1].AxisType == AxisType.LogarithmicAbsolute) {
          Enabled = false;
        } else {
          Enabled = true;
        }

        Checked = _nplot.ShowOrigin;

        base.OnPaint(e);

        _paintOnce = false;
      }
    }


    /// <summary>
    /// Checked only for global mode: shown with auto adjust off.
    /// </summary>
    public class PlotGlobalMinMaxMenuItem : ToolStripMenuItem {
      private readonly NPlot2DPlot  _nplot;
      private static bool _paintOnce;

      public PlotGlobalMinMaxMenuItem(IPeldaDor nplot, string text, EventHandler callback)
        : base(text, null, callback) {
        _nplot = nplot as NPlot2DPlot;
      }

      protected override void OnPaint(PaintEventArgs e) {
        if (_paintOnce) {
          return;
        }
        _paintOnce = true;

        Checked = _nplot.ShowMinMax && !_nplot.MinMaxAutoAdjust;

        base.OnPaint(e);

        _paintOnce = false;
      }
    }

    /// <summary>
    /// Checked only for local mode: shown with auto adjust on. At most one of the two min/max items
    /// is checked at a time.
    /// </summary>
    public class PlotLocalMinMaxMenuItem : ToolStripMenuItem {
      private readonly NPlot2DPlot _nplot;
      private static bool _paintOnce;

      public PlotLocalMinMaxMenuItem(IPeldaDor nplot, string text, EventHandler callback)
        : base(text, null, callback) {
        _nplot = nplot as NPlot2DPlot;
      }

      protected override void OnPaint(PaintEventArgs e) {
        if (_paintOnce) {
          return;
        }
        _paintOnce = true;

        Checked = _nplot.ShowMinMax && _nplot.MinMaxAutoAdjust;

        base.OnPaint(e);

        _paintOnce = false;
      }
    }

    /// <summary>
    /// Mirrors ShowPositioningLines, which showPositioningLines_Click toggles.
    /// </summary>
    public class PlotShowPositioningLinesMenuItem : ToolStripMenuItem {
      private readonly NPlot2DPlot _nplot;
      private static bool _paintOnce;

      public PlotShowPositioningLinesMenuItem(IPeldaDor nplot, string text, EventHandler callback)
        : base(text, null, callback) {
        _nplot = nplot as NPlot2DPlot;
      }

      protected override void OnPaint(PaintEventArgs e) {
        if (_paintOnce) {
          return;
        }
        _paintOnce = true;

        Checked = _nplot.ShowPositioningLines;

        base.OnPaint(e);

        _paintOnce = false;
      }
    }

    #endregion
  }
}
