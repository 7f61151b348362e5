/*
 * Builds the shared right-click menu for a chart control reached through IPeldaDor, which
 * subclasses extend with their own items. It wires handlers for grid, background, legend, title
 * and second axis toggles, printing, clipboard copy and image saving. Small inline editors
 * (EditControl / EditControl2) are added to the chart's Controls near the plot area's top-left
 * corner to read point size, line size or a custom export size. The single _control slot and the
 * _selectionInitiated flag track the open editor, and each editor's reset method removes it again.
 * Nested menu item classes refresh their checked state or icon from the chart when opened or
 * painted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using LanvaVan.Graphics.ThirdParty.NPlotChart.NPlotAdditions;
using LanvaVan.NPlot;
using LanvaVan.Properties;
using LanvaVan.Utils.Collections.Images;

namespace LanvaVan.Graphics.ContextMenus
{
  /// <summary>
  /// Subclasses supply the concrete menu layout and the OnKeyUp handler, and they call the
  /// protected Add* helpers to fill it.
  /// </summary>
  public abstract class NPlotContextMenuStripChart : ContextMenuStrip
  {
    public enum DrawingMode
    {
      None = 0,
      Text = 1,
      ArrowText = 2,
      FixedText = 3,
    }

    /// <summary>
    /// Each value is an index into the ImageList built by AddIconImageList, so value n must stay at
    /// position n in that list. Most entries come as a plain and a "Checked" pair.
    /// </summary>
    public enum ImageName
    {
      GraphLine = 0,
      GraphLineChecked = 1,
      GraphPoint = 2,
      GraphPointChecked = 3,
      GraphLinePoint = 4,
      GraphLinePointChecked = 5,
      GraphStepped = 6,
      GraphSteppedChecked = 7,
      GraphHistogram = 8,
      GraphHistogramChecked = 9,
      GraphDot = 10,
      GraphDotChecked = 11,
      GraphCross = 12,
      GraphCrossChecked = 13,
      GraphPlus = 14,
      GraphPlusChecked = 15,
      GraphStar = 16,
      GraphStarChecked = 17,
      GraphPyramid = 18,
      GraphPyramidChecked = 19,
      GraphPyramidUpsideDown = 20,
      GraphPyramidUpsideDownChecked = 21,
      GraphArrowUp = 22,
      GraphArrowUpChecked = 23,
      GraphArrowDown = 24,
      GraphArrowDownChecked = 25,
      GraphTriangleUp = 26,
      GraphTriangleUpChecked = 27,
      GraphTriangleDown = 28,
      GraphTriangleDownChecked = 29,
      Printer = 30,
      PrintPreview = 31,
      ClipboardImage = 32,
      ClipboardData = 33,
      Save = 34,
      Undo = 35,
      Zoom = 36,
      ZoomChecked = 37,
      StepThrough = 38,
      StepThroughChecked = 39,
      Grid = 40,
      WorldCoordinates = 41,
      WorldCoordinatesChecked = 42,
      AddText = 43,
      AddArrowText = 44,
      Delete = 45,
      Rotate = 46,
      RotateChecked = 47,
      Orthogonal = 48,
      OrthogonalChecked = 49,
      Perspective = 50,
      PerspectiveChecked = 51
    }


    /// <summary>
    /// Only stores the chart and the flag. Item visibility for _extendedMenuItems is applied only
    /// when the ExtendedMenu setter runs.
    /// </summary>
    public NPlotContextMenuStripChart(IPeldaDor nplot, bool extendedMenu)
    {
      _extendedMenu = extendedMenu;
      _nplot = nplot;
    }


    /// <summary>
    /// Positions in this list must match ImageName. There are 52 entries for values 0 to 51, and
    /// AddCommonOptions reads icons by (int)ImageName. Reordering or inserting an entry shifts
    /// every later icon. Each call builds a new EcoImagelist and a new ImageList.
    /// </summary>
    public static ImageList AddIconImageList()
    {
      var icons16 = new EcoImagelist();
      return new ImageList
             {
               Images =
               {
                 icons16.Images16x16[89],
                 icons16.Images16x16[90],
                 icons16.Images16x16[91],
                 icons16.Images16x16[92],
                 icons16.Images16x16[93],
                 icons16.Images16x16[94],
                 icons16.Images16x16[95],
                 icons16.Images16x16[96],
                 icons16.Images16x16[97],
                 icons16.Images16x16[98],
                 icons16.Images16x16[99],
                 icons16.Images16x16[100],
                 icons16.Images16x16[103],
                 icons16.Images16x16[104],
                 icons16.Images16x16[101],
                 icons16.Images16x16[102],
                 icons16.Images16x16[105],
                 icons16.Images16x16[106],
                 icons16.Images16x16[107],
                 icons16.Images16x16[108],
                 icons16.Images16x16[109],
                 icons16.Images16x16[110],
                 icons16.Images16x16[115],
                 icons16.Images16x16[116],
                 icons16.Images16x16[117],
                 icons16.Images16x16[118],
                 icons16.Images16x16[111],
                 icons16.Images16x16[112],
                 icons16.Images16x16[113],
                 icons16.Images16x16[114],
                 icons16.Images16x16[46],
                 icons16.Images16x16[60],
                 icons16.Images16x16[74],
                 icons16.Images16x16[73],
                 icons16.Images16x16[0],
                 icons16.Images16x16[26],
                 icons16.Images16x16[24],
                 icons16.Images16x16[25],
                 icons16.Images16x16[63],
                 icons16.Images16x16[64],
                 icons16.Images16x16[27],
                 icons16.Images16x16[61],
                 icons16.Images16x16[62],
                 icons16.Images16x16[28],
                 icons16.Images16x16[29],
                 icons16.Images16x16[45],
                 icons16.Images16x16[57],
                 icons16.Images16x16[58],
                 icons16.Images16x16[20],
                 icons16.Images16x16[21],
                 icons16.Images16x16[22],
                 icons16.Images16x16[23]
               }
             };
    }


    /// <summary>
    /// Toggles stepping. If the chart is in StepThroughData mode it goes back to None, and from any
    /// other mode, None included, it switches to StepThroughData.
    /// </summary>
    protected void stepThroughData_Click(object sender, EventArgs e)
    {
      if (_nplot.InteractionMode == InteractionMode.StepThroughData)
      {
        _nplot.InteractionMode = InteractionMode.None;
        return;
      }
      _nplot.InteractionMode = InteractionMode.StepThroughData;
    }


    /// <summary>
    /// The order fine, coarse, off is relied on by PlotGridMenuItem.OnDropDownOpened, which checks
    /// DropDownItems[0..2] by position.
    /// </summary>
    protected void AddGridSubMenu(ToolStripMenuItem gridMenuItem)
    {
      var menuItem = new ToolStripMenuItem(Resource.GridFine, null, menuGridFine_Click);
      gridMenuItem.DropDownItems.Add(menuItem);

      menuItem = new ToolStripMenuItem(Resource.GridCoarse, null, menuGridCoarse_Click);
      gridMenuItem.DropDownItems.Add(menuItem);

      menuItem = new ToolStripMenuItem(Resource.GridOff, null, menuGridOff_Click);
      gridMenuItem.DropDownItems.Add(menuItem);
    }


    private void menuGridOff_Click(object sender, EventArgs e)
    {
      _nplot.GridType = GridType.None;
      _nplot.Refresh(false);
    }


    private void menuGridCoarse_Click(object sender, EventArgs e)
    {
      _nplot.GridType = GridType.Coarse;
      _nplot.Refresh(false);
    }


    private void menuGridFine_Click(object sender, EventArgs e)
    {
      _nplot.GridType = GridType.Fine;
      _nplot.Refresh(false);
    }


    /// <summary>
    /// Adds one item per BrushType value and stores the enum in Tag. menuBackgroundValue_Click and
    /// PlotBackgroundMenuItem both read that Tag back, so each item here must keep a non-null
    /// BrushType Tag.
    /// </summary>
    protected void AddBackgroundSubMenu(ToolStripMenuItem backgroundMenuItem)
    {
      var converter = new BrushTypeTypeConverter();
      foreach (BrushType value in Enum.GetValues(typeof (BrushType)))
      {
        var menuItem = new ToolStripMenuItem(converter.ConvertToString(value), null, menuBackgroundValue_Click) {Tag = value};
        backgroundMenuItem.DropDownItems.Add(menuItem);
      }
    }


    /// <summary>
    /// The sender must be one of the items created in AddBackgroundSubMenu, because the cast and
    /// the unboxing of Tag assume that.
    /// </summary>
    private void menuBackgroundValue_Click(object sender, EventArgs e)
    {
      var menuItem = (ToolStripMenuItem) sender;
      _nplot.PlotBackBrushStyle = (BrushType) menuItem.Tag;
      _nplot.Refresh(false);
    }


    protected void menuShowLegend_Click(object sender, EventArgs e)
    {
      if (_nplot != null)
      {
        _nplot.ShowLegend = !_nplot.ShowLegend;
        _nplot.Refresh(false);
      }
    }


    protected void menuShowTitle_Click(object sender, EventArgs e)
    {
      if (_nplot != null)
      {
        _nplot.ShowTitle = !_nplot.ShowTitle;
        _nplot.Refresh(false);
      }
    }


    /// <summary>
    /// Only charts that are NPlot2DPlot have ShowZ. For any other IPeldaDor the click does nothing
    /// and no refresh happens.
    /// </summary>
    protected void menuShowSecondYAxis_Click(object sender, EventArgs e)
    {
      if (_nplot != null)
      {
        var plot2Dplot = _nplot as NPlot2DPlot;
        if (plot2Dplot == null)
        {
          return;
        }

        plot2Dplot.ShowZ = !plot2Dplot.ShowZ;
        _nplot.Refresh(false);
      }
    }


    /// <summary>
    /// The icons argument is expected to be laid out like AddIconImageList, because images are
    /// looked up by ImageName index. Both save entries use the Save icon. The second one opens the
    /// custom-size editor instead of saving at the chart's current size.
    /// </summary>
    protected void AddCommonOptions(ToolStripItemCollection items, ImageList icons)
    {
      var menuItem = new ToolStripMenuItem(Resource.PrintPreview, icons.Images[(int) ImageName.PrintPreview], menuPrintPreview_Click);
      items.Add(menuItem);

      menuItem = new ToolStripMenuItem(Resource.Print, icons.Images[(int) ImageName.Printer], menuPrint_Click);
      items.Add(menuItem);

      menuItem = new ToolStripMenuItem(Resource.CopyToClipboard, icons.Images[(int) ImageName.ClipboardImage], menuCopyToClipboard_Click);
      items.Add(menuItem);

      menuItem = new ToolStripMenuItem(Resource.CopyDataToClipboard, icons.Images[(int) ImageName.ClipboardData], menuCopyDataToClipboard_Click);
      items.Add(menuItem);

      menuItem = new ToolStripMenuItem(Resource.StringSaveImageFile, icons.Images[(int) ImageName.Save], menuSaveImage_Click);
      items.Add(menuItem);

      menuItem = new ToolStripMenuItem(string.Format("{0} ({1})", Resource.StringSaveImageFile, Resource.CustomSize), icons.Images[(int) ImageName.Save], menuSaveImageCustom_Click);
      items.Add(menuItem);
    }


    protected void menuCopyToClipboard_Click(object sender, EventArgs e)
    {
      _nplot.CopyToClipboard();
    }


    protected void menuCopyDataToClipboard_Click(object sender, EventArgs e)
    {
      _nplot.CopyDataToClipboard();
    }


    /// <summary>
    /// FilterIndex is 1-based, so 4 preselects the fourth entry, PNG (BMP=1, GIF=2, JPEG=3, PNG=4).
    /// The chosen file's extension, not the selected filter, decides the format in SaveChartAs.
    /// </summary>
    protected void menuSaveImage_Click(object sender, EventArgs e)
    {
      var saveDialog = new SaveFileDialog();
      string filter = null;
      filter += "Bitmap (BMP) (*.bmp)|*.bmp";
      filter += "|Graphics Interchange Format (GIF) (*.gif)|*.gif";
      filter += "|Joint Photographic Experts Group (JPEG) (*.jpg)|*.jpg";
      filter += "|W3C Portable Network Graphics (PNG) (*.png)|*.png";
      filter += "|Tag Image File Format (TIFF) (*.tif)|*.tif";
      filter += "|Windows Meta File (WMF) (*.wmf)|*.wmf";
      filter += "|" + Resource.StringSaveImageFileAllFiles + " (*.*)|*.*";

      saveDialog.Filter = filter;
      saveDialog.FilterIndex = 4;
      saveDialog.RestoreDirectory = true;

      if (saveDialog.ShowDialog() == DialogResult.OK)
      {
        SaveChartAs(saveDialog.FileName);
      }
    }


    /// <summary>
    /// Opens a two-field size editor prefilled with the last accepted width and height, 1600 and
    /// 1200 at first. The editor is placed _controlPadding pixels inside the plot area. For
    /// example, a plot area at (50,30) puts it at (70,50). Setting _selectionInitiated makes
    /// menuEditPointSize_Click and menuEditLineSize_Click return early while the editor is open.
    /// </summary>
    protected void menuSaveImageCustom_Click(object sender, EventArgs e)
    {
      var control2 = new EditControl2();
      PlotSurface ps = _nplot.InnerPlotSurface;

      control2.Location = new Point(ps.PlotAreaBoundingBoxCache.Left + _controlPadding, ps.PlotAreaBoundingBoxCache.Top + _controlPadding);
      control2.KeyUp += control2_KeyUp;
      control2.LabelText = Resource.GiveGraphSize;
      control2.Text1 = _customWidth.ToString();
      control2.Text2 = _customHeight.ToString();

      _nplot.Controls.Add(control2);

      _control = control2;
      _selectionInitiated = true;

      _control.Focus();
    }


    /// <summary>
    /// Only key events whose sender is a TextBox are handled, and only while an editor is stored in
    /// _control.
    /// </summary>
    private void control2_KeyUp(object sender, KeyEventArgs e)
    {
      if (sender is TextBox)
      {
        if (_control == null)
        {
          return;
        }

        if (e.KeyCode == Keys.Enter)
        {
          // Convert.ToUInt16 throws on text that is not a number or lies outside 0 to 65535. For
          // example, "70000" or "-5" throws. In that case both fields are reset to the last
          // accepted size and the editor stays open. Both fields are parsed before either is
          // stored, so a bad height leaves the width unchanged too.
          try
          {
            var sizeX = Convert.ToUInt16(((EditControl2) _control).Text1);
            var sizeY = Convert.ToUInt16(((EditControl2) _control).Text2);
            _customWidth = sizeX;
            _customHeight = sizeY;
          }
          catch
          {
            ((EditControl2) _control).Text1 = _customWidth.ToString();
            ((EditControl2) _control).Text2 = _customHeight.ToString();
            return;
          }

          // Same filter and PNG default as menuSaveImage_Click. The editor is removed after the
          // dialog whether the user saved or cancelled, while the parsed size stays remembered for
          // next time.
          var saveDialog = new SaveFileDialog();
          string filter = null;
          filter += "Bitmap (BMP) (*.bmp)|*.bmp";
          filter += "|Graphics Interchange Format (GIF) (*.gif)|*.gif";
          filter += "|Joint Photographic Experts Group (JPEG) (*.jpg)|*.jpg";
          filter += "|W3C Portable Network Graphics (PNG) (*.png)|*.png";
          filter += "|Tag Image File Format (TIFF) (*.tif)|*.tif";
          filter += "|Windows Meta File (WMF) (*.wmf)|*.wmf";
          filter += "|" + Resource.StringSaveImageFileAllFiles + " (*.*)|*.*";

          saveDialog.Filter = filter;
          saveDialog.FilterIndex = 4;
          saveDialog.RestoreDirectory = true;

          if (saveDialog.ShowDialog() == DialogResult.OK)
          {
            SaveChartAs(saveDialog.FileName, _customWidth, _customHeight);
          }
          ControlReset();
        }


        if (e.KeyCode == Keys.Escape)
        {
          ControlReset();
        }
      }
    }


    /// <summary>
    /// Undoes menuSaveImageCustom_Click by removing the editor, clearing the flag and unhooking
    /// control2_KeyUp. It assumes _control is not null, which control2_KeyUp checks before calling
    /// it.
    /// </summary>
    private void ControlReset()
    {
      _nplot.Controls.Remove(_control);
      _selectionInitiated = false;
      _control.KeyUp -= control2_KeyUp;
      _control = null;
    }


    /// <summary>
    /// Picks the ImageFormat from the lower-cased extension, so "Chart.PNG" saves as PNG. ".jpeg"
    /// and ".tiff" are accepted alongside the ".jpg" and ".tif" shown in the filter. Any other
    /// extension, for example ".svg" or the "All files" choice with no known suffix, saves nothing
    /// and shows a message instead.
    /// </summary>
    private void SaveChartAs(string filename)
    {
      if (filename.ToLower().EndsWith(".bmp"))
      {
        _nplot.SaveChart(filename, System.Drawing.Imaging.ImageFormat.Bmp);
        return;
      }

      if (filename.ToLower().EndsWith(".gif"))
      {
        _nplot.SaveChart(filename, System.Drawing.Imaging.ImageFormat.Gif);
        return;
      }

      if (filename.ToLower().EndsWith(".jpg") || filename.ToLower().EndsWith(".jpeg"))
      {
        _nplot.SaveChart(filename, System.Drawing.Imaging.ImageFormat.Jpeg);
        return;
      }

      if (filename.ToLower().EndsWith(".png"))
      {
        _nplot.SaveChart(filename, System.Drawing.Imaging.ImageFormat.Png);
        return;
      }

      if (filename.ToLower().EndsWith(".tif") || filename.ToLower().EndsWith(".tiff"))
      {
        _nplot.SaveChart(filename, System.Drawing.Imaging.ImageFormat.Tiff);
        return;
      }

      if (filename.ToLower().EndsWith(".wmf"))
      {
        _nplot.SaveChart(filename, System.Drawing.Imaging.ImageFormat.Wmf);
        return;
      }

      MessageBox.Show(Resource.StringSaveImageFileUnsupported, Resource.StringSaveImageFile);
    }


    /// <summary>
    /// Same extension-to-format mapping as the one-argument overload, but passes the explicit pixel
    /// width and height on to SaveChart.
    /// </summary>
    private void SaveChartAs(string filename, ushort width, ushort height)
    {
      if (filename.ToLower().EndsWith(".bmp"))
      {
        _nplot.SaveChart(filename, System.Drawing.Imaging.ImageFormat.Bmp, width, height);
        return;
      }

      if (filename.ToLower().EndsWith(".gif"))
      {
        _nplot.SaveChart(filename, System.Drawing.Imaging.ImageFormat.Gif, width, height);
        return;
      }

      if (filename.ToLower().EndsWith(".jpg") || filename.ToLower().EndsWith(".jpeg"))
      {
        _nplot.SaveChart(filename, System.Drawing.Imaging.ImageFormat.Jpeg, width, height);
        return;
      }

      if (filename.ToLower().EndsWith(".png"))
      {
        _nplot.SaveChart(filename, System.Drawing.Imaging.ImageFormat.Png, width, height);
        return;
      }

      if (filename.ToLower().EndsWith(".tif") || filename.ToLower().EndsWith(".tiff"))
      {
        _nplot.SaveChart(filename, System.Drawing.Imaging.ImageFormat.Tiff, width, height);
        return;
      }

      if (filename.ToLower().EndsWith(".wmf"))
      {
        _nplot.SaveChart(filename, System.Drawing.Imaging.ImageFormat.Wmf, width, height);
        return;
      }

      MessageBox.Show(Resource.StringSaveImageFileUnsupported, Resource.StringSaveImageFile);
    }


    protected void menuPrint_Click(object sender, EventArgs e)
    {
      _nplot.Print(PrintMethod.Dialog);
    }


    protected void menuPrintPreview_Click(object sender, EventArgs e)
    {
      _nplot.Print(PrintMethod.PreviewDialog);
    }


    /// <summary>
    /// The three style handlers only set DefaultPlotStyle. They do not call Refresh themselves.
    /// </summary>
    protected void menuStyleLine_Click(object sender, EventArgs e)
    {
      _nplot.DefaultPlotStyle = PlotStyle.LinePlot;
    }


    protected void menuStylePoint_Click(object sender, EventArgs e)
    {
      _nplot.DefaultPlotStyle = PlotStyle.PointPlot;
    }


    protected void menuStyleCombi_Click(object sender, EventArgs e)
    {
      _nplot.DefaultPlotStyle = PlotStyle.CombiPlot;
    }


    /// <summary>
    /// Refuses to open while another editor is active. Otherwise it shows a one-field editor
    /// prefilled with the current DefaultPointSize and positioned like the custom-size editor. Its
    /// KeyUp goes to control_KeyUpPointSize.
    /// </summary>
    protected void menuEditPointSize_Click(object sender, EventArgs e)
    {
      if (_selectionInitiated)
      {
        return;
      }

      var control = new EditControl();
      PlotSurface ps = _nplot.InnerPlotSurface;

      control.Location = new Point(ps.PlotAreaBoundingBoxCache.Left + _controlPadding, ps.PlotAreaBoundingBoxCache.Top + _controlPadding);
      control.KeyUp += control_KeyUpPointSize;
      control.LabelText = Resource.StringPlotStyleChangePointSize;
      control.Text = _nplot.DefaultPointSize.ToString();

      _nplot.Controls.Add(control);

      _control = control;
      _selectionInitiated = true;

      _control.Focus();
    }


    /// <summary>
    /// Same as menuEditPointSize_Click, but for DefaultLineSize, with control_KeyUpLineSize as the
    /// key handler.
    /// </summary>
    protected void menuEditLineSize_Click(object sender, EventArgs e)
    {
      if (_selectionInitiated)
      {
        return;
      }

      var control = new EditControl();
      PlotSurface ps = _nplot.InnerPlotSurface;

      control.Location = new Point(ps.PlotAreaBoundingBoxCache.Left + _controlPadding, ps.PlotAreaBoundingBoxCache.Top + _controlPadding);
      control.KeyUp += control_KeyUpLineSize;
      control.LabelText = Resource.StringPlotStyleChangeLineSize;
      control.Text = _nplot.DefaultLineSize.ToString();

      _nplot.Controls.Add(control);

      _control = control;
      _selectionInitiated = true;

      _control.Focus();
    }


    /// <summary>
    /// On Enter, the text is parsed and must lie from 0 to 16. Out-of-range input is replaced by
    /// the nearest bound and not applied. For example, "20" becomes "16", and the user must press
    /// Enter again to accept it. Text that is not a number restores the current point size. Only a
    /// valid value is stored, refreshed and closes the editor, and Escape closes it without
    /// changes.
    /// </summary>
    private void control_KeyUpPointSize(object sender, KeyEventArgs e)
    {
      if (sender is TextBox)
      {
        var textBox = sender as TextBox;

        if (e.KeyCode == Keys.Enter)
        {
          try
          {
            var res = Convert.ToInt32(textBox.Text);

            if (res < 0)
            {
              textBox.Text = "0";
              return;
            }
            if (res > 16)
            {
              textBox.Text = "16";
              return;
            }

            _nplot.DefaultPointSize = res;
          }

          catch
          {
            textBox.Text = _nplot.DefaultPointSize.ToString();
            return;
          }

          _nplot.Refresh(false);
          ControlResetPointSize();
        }

        if (e.KeyCode == Keys.Escape)
        {
          ControlResetPointSize();
        }
      }
    }


    /// <summary>
    /// Same flow as control_KeyUpPointSize, with the accepted range 0 to 10 applied to
    /// DefaultLineSize. For example, "12" is rewritten to "10" and not yet applied.
    /// </summary>
    private void control_KeyUpLineSize(object sender, KeyEventArgs e)
    {
      if (sender is TextBox)
      {
        var textBox = sender as TextBox;

        if (e.KeyCode == Keys.Enter)
        {
          try
          {
            var res = Convert.ToInt32(textBox.Text);

            if (res < 0)
            {
              textBox.Text = "0";
              return;
            }
            if (res > 10)
            {
              textBox.Text = "10";
              return;
            }

            _nplot.DefaultLineSize = res;
          }

          catch
          {
            textBox.Text = _nplot.DefaultLineSize.ToString();
            return;
          }

          _nplot.Refresh(false);
          ControlResetLineSize();
        }

        if (e.KeyCode == Keys.Escape)
        {
          ControlResetLineSize();
        }
      }
    }


    /// <summary>
    /// Public so that code outside the menu can close the point-size editor. It tolerates a null
    /// _control and does nothing when there is no chart. It unhooks only control_KeyUpPointSize, so
    /// it matches editors opened by menuEditPointSize_Click.
    /// </summary>
    public void ControlResetPointSize()
    {
      if (_nplot != null)
      {
        _nplot.Controls.Remove(_control);
        if (_control != null)
        {
          _control.KeyUp -= control_KeyUpPointSize;
        }
        _control = null;
        _selectionInitiated = false;
      }
    }


    /// <summary>
    /// Counterpart of ControlResetPointSize for the line-size editor. It unhooks
    /// control_KeyUpLineSize.
    /// </summary>
    public void ControlResetLineSize()
    {
      if (_nplot != null)
      {
        _nplot.Controls.Remove(_control);
        if (_control != null)
        {
          _control.KeyUp -= control_KeyUpLineSize;
        }
        _control = null;
        _selectionInitiated = false;
      }
    }


    /// <summary>
    /// Menu item whose drop-down shows the chart's current grid type as the checked entry.
    /// </summary>
    public class PlotGridMenuItem : ToolStripMenuItem
    {
      private readonly IPeldaDor _nplot;

      public PlotGridMenuItem(IPeldaDor nplot, string text, EventHandler callback)
        : base(text, null, callback)
      {
        _nplot = nplot;
      }


      /// <summary>
      /// Every drop-down item must be a ToolStripMenuItem, because the foreach casts each one. The
      /// indices 0, 1 and 2 assume the fine, coarse, off order added by AddGridSubMenu. For
      /// example, with GridType.Coarse only the second item ends up checked.
      /// </summary>
      protected override void OnDropDownOpened(EventArgs e)
      {
        foreach (ToolStripMenuItem item in DropDownItems)
        {
          item.Checked = false;
        }

        switch (_nplot.GridType)
        {
          case GridType.Fine:

            ((ToolStripMenuItem) DropDownItems[0]).Checked = true;
            break;

          case GridType.Coarse:

            ((ToolStripMenuItem) DropDownItems[1]).Checked = true;
            break;

          case GridType.None:

            ((ToolStripMenuItem) DropDownItems[2]).Checked = true;
            break;
        }
      }
    }

    public class PlotBackgroundMenuItem : ToolStripMenuItem
    {
      private readonly IPeldaDor _nplot;

      public PlotBackgroundMenuItem(IPeldaDor nplot, string text, EventHandler callback)
        : base(text, null, callback)
      {
        _nplot = nplot;
      }


      /// <summary>
      /// Checks the one item whose boxed BrushType Tag equals the chart's PlotBackBrushStyle and
      /// unchecks the rest. Equals on boxed enums compares both type and value, and an item with a
      /// null Tag would throw here.
      /// </summary>
      protected override void OnDropDownOpened(EventArgs e)
      {
        foreach (ToolStripMenuItem item in DropDownItems)
        {
          if (item.Tag.Equals(_nplot.PlotBackBrushStyle))
          {
            item.Checked = true;
          }
          else
          {
            item.Checked = false;
          }
        }
      }
    }

    public class PlotShowTitleMenuItem : ToolStripMenuItem
    {
      private readonly IPeldaDor _nplot;
      /// <summary>
      /// Static, so the flag is shared by every PlotShowTitleMenuItem. While any instance is inside
      /// OnPaint, a nested OnPaint call on any instance returns without drawing.
      /// </summary>
      private static bool _paintOnce;

      public PlotShowTitleMenuItem(IPeldaDor nplot, string text, EventHandler callback)
        : base(text, null, callback)
      {
        _nplot = nplot;
      }


      /// <summary>
      /// Syncs Checked with the chart's ShowTitle just before drawing, so the tick follows changes
      /// made elsewhere. The flag guards against re-entering OnPaint while Checked is being set
      /// during a paint.
      /// </summary>
      protected override void OnPaint(PaintEventArgs e)
      {
        if (_paintOnce)
        {
          return;
        }
        _paintOnce = true;
        Checked = _nplot.ShowTitle;
        base.OnPaint(e);
        _paintOnce = false;
      }
    }

    public class PlotShowLegendMenuItem : ToolStripMenuItem
    {
      private readonly IPeldaDor _nplot;
      /// <summary>
      /// Static reentrancy guard shared by all PlotShowLegendMenuItem instances, with the same role
      /// as in PlotShowTitleMenuItem.
      /// </summary>
      private static bool _paintOnce;

      public PlotShowLegendMenuItem(IPeldaDor nplot, string text, EventHandler callback)
        : base(text, null, callback)
      {
        _nplot = nplot;
      }


      /// <summary>
      /// Pulls ShowLegend into Checked on each paint, guarded the same way as
      /// PlotShowTitleMenuItem.OnPaint.
      /// </summary>
      protected override void OnPaint(PaintEventArgs e)
      {
        if (_paintOnce)
        {
          return;
        }
        _paintOnce = true;
        Checked = _nplot.ShowLegend;
        base.OnPaint(e);
        _paintOnce = false;
      }
    }

    /// <summary>
    /// Shows one of two icons depending on Checked. Whoever owns the item sets Checked, and the
    /// item does not read its state from the chart.
    /// </summary>
    public class ZoomOrRotateMenuItem : ToolStripMenuItem
    {
      private IPeldaDor _nplot;
      private readonly Image _checked;
      private readonly Image _unchecked;

      public ZoomOrRotateMenuItem(IPeldaDor nplot, string text, EventHandler callback, Image uncheck, Image check)
        : base(text, null, callback)
      {
        _nplot = nplot;
        _checked = check;
        _unchecked = uncheck;
      }


      /// <summary>
      /// The icon is swapped before base.OnPaint, so the frame being drawn already shows the image
      /// that matches the current Checked value.
      /// </summary>
      protected override void OnPaint(PaintEventArgs e)
      {
        if (Checked)
        {
          Image = _checked;
        }
        else
        {
          Image = _unchecked;
        }

        base.OnPaint(e);
      }
    }

    /// <summary>
    /// Same icon swap as ZoomOrRotateMenuItem, with an added static reentrancy guard shared by all
    /// StepThroughMenuItem instances.
    /// </summary>
    public class StepThroughMenuItem : ToolStripMenuItem
    {
      private IPeldaDor _nplot;
      private readonly Image _checked;
      private readonly Image _unchecked;
      private static bool _paintOnce;

      public StepThroughMenuItem(IPeldaDor nplot, string text, EventHandler callback, Image uncheck, Image check)
        : base(text, null, callback)
      {
        _nplot = nplot;
        _checked = check;
        _unchecked = uncheck;
      }


      protected override void OnPaint(PaintEventArgs e)
      {
        if (_paintOnce)
        {
          return;
        }
        _paintOnce = true;
        if (Checked)
        {
          Image = _checked;
        }
        else
        {
          Image = _unchecked;
        }

        base.OnPaint(e);
        _paintOnce = false;
      }
    }

    public const string TagName = "UserItem";

    private readonly IPeldaDor _nplot;
    /// <summary>
    /// True while an inline editor from this class is attached to the chart, and it blocks opening
    /// the point-size or line-size editor.
    /// </summary>
    private bool _selectionInitiated;
    /// <summary>
    /// Holds the one editor currently attached to _nplot.Controls. Each reset method removes it and
    /// sets it back to null.
    /// </summary>
    private Control _control;
    protected bool _ignoreMouseModeChange;
    protected bool _adding;
    protected DrawingMode _drawingMode;

    private bool _extendedMenu;

    public abstract void OnKeyUp(object sender, KeyEventArgs e);

    /// <summary>
    /// Offset in pixels of an inline editor from the plot area's top-left corner.
    /// </summary>
    private readonly int _controlPadding = 20;

    /// <summary>
    /// Items listed here are shown or hidden together by the ExtendedMenu setter. Subclasses add
    /// them.
    /// </summary>
    protected List<ToolStripMenuItem> _extendedMenuItems = new List<ToolStripMenuItem>();

    /// <summary>
    /// Last accepted custom export size, 1600 by 1200 until the user enters valid values. It is
    /// only overwritten after both fields parse.
    /// </summary>
    private ushort _customWidth = 1600;
    private ushort _customHeight = 1200;

    public DrawingMode DrawMode
    {
      get { return _drawingMode; }
    }


    /// <summary>
    /// The setter stores the flag and applies it at once to every item in _extendedMenuItems. The
    /// getter only returns the stored flag.
    /// </summary>
    public bool ExtendedMenu
    {
      get { return _extendedMenu; }
      set
      {
        _extendedMenu = value;
        foreach (ToolStripMenuItem item in _extendedMenuItems)
        {
          item.Visible = value;
        }
      }
    }
  }
}
