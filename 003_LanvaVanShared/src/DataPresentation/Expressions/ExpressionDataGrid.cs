/*
 * A WinForms user control that shows the signals of a CommandData as columns of a read-only
 * DataGridView in virtual mode. RefreshDataGrid builds one column and one NumberFormatter per
 * signal, adds any result parameters of ExecCommand, and sets the row count to the longest value
 * list. gridSignals_CellValueNeeded then fetches each cell on demand, going through the row
 * permutation in _sortOrder and that column's formatter. Context-menu handlers change the format
 * style, the significant digits, auto sizing, copying and export. GetColumnOfContextMenu decides
 * whether a change hits one column or all of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Maths.Commands.Generators;
using LanvaVan.NPlot;
using LanvaVan.Shared.ViewData;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Controls;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.DataPresentation.Expressions {
  public class ExpressionDataGrid : UserControl {
    private DataGridView gridSignals;
    /// <summary>
    /// Maps a displayed row index to an index in the data list; an empty array means natural order,
    /// and rows past its length read their own index.
    /// </summary>
    private int[] _sortOrder = new int[0];

    /// <summary>
    /// One entry per grid column, index for index, so a column index is used directly on this list
    /// and on _numberFormatters.
    /// </summary>
    private List<ICommandParameter> _signals;
    /// <summary>
    /// Rebuilt in RefreshDataGrid with the same count and order as _signals.
    /// </summary>
    private List<NumberFormatter> _numberFormatters;
    /// <summary>
    /// Writer settings from the last confirmed ASCII export; ExportAsciiData seeds the next dialog
    /// with them so the user's choices persist for the life of this control.
    /// </summary>
    private DecimalSeparator _lastUsedSeparator;
    private DelimiterType _lastUsedDelimiter = DelimiterType.Tab;
    private AsciiFileMode _lastUsedFileMode;
    private bool _lastUsedWriteHeaders = true;

    private CommandData _commandData;
    private ContextMenuStrip contextMenuStrip;
    private ToolStripMenuItem exportDataToCSVFileToolStripMenuItem;
    private ToolStripMenuItem exportDataToExcelFileToolStripMenuItem;
    private ToolStripMenuItem formatToolStripMenuItem;
    private ToolStripMenuItem cellAutoSizingToolStripMenuItem;
    private ToolStripMenuItem generalToolStripMenuItem;
    private ToolStripMenuItem engineeringToolStripMenuItem;
    private ToolStripMenuItem scientificToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripMenuItem precisionToolStripMenuItem;
    private ToolStripMenuItem decimalToolStripMenuItem;
    private ToolStripMenuItem copyToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripSeparator toolStripSeparator3;
    private ToolStripMenuItem decimalPlacesToolStripMenuItem;
    private System.ComponentModel.IContainer components;

    public ExpressionDataGrid() {
      InitializeComponent();
      InitializeStrings();

      var exportToExcelIcon = LanvaVan.Shared.Properties.Resources.icon_Convert2Excel;
      exportDataToExcelFileToolStripMenuItem.Image = exportToExcelIcon.ToBitmap();

      // Each Tag holds the style its item applies; formatSubItem_Click casts it back and the
      // drop-down handler compares it with a column's style to set the check marks.
      generalToolStripMenuItem.Tag       = NumberFormatter.Style.General;
      engineeringToolStripMenuItem.Tag   = NumberFormatter.Style.Engineering;
      scientificToolStripMenuItem.Tag    = NumberFormatter.Style.Scientific;
      decimalToolStripMenuItem.Tag       = NumberFormatter.Style.Decimal;

      decimalPlacesToolStripMenuItem.Tag = NumberFormatter.Style.DecimalPlaces;
    }
    private void InitializeStrings() {
      exportDataToCSVFileToolStripMenuItem.Text = LanvaVan.Shared.ViewData.Resources.MathSignalAsciiWriter;
      exportDataToExcelFileToolStripMenuItem.Text = LanvaVan.Shared.Properties.Resources.StringExportDatapointsToXLS;
      cellAutoSizingToolStripMenuItem.Text = LanvaVan.Shared.Properties.Resources.AutoSizeCells;
      generalToolStripMenuItem.Text = LanvaVan.Shared.Properties.Resources.StringFormatGeneral;
      engineeringToolStripMenuItem.Text = LanvaVan.Shared.Properties.Resources.StringFormatEngineering;
      scientificToolStripMenuItem.Text = LanvaVan.Shared.Properties.Resources.StringFormatScientific;
      decimalToolStripMenuItem.Text = LanvaVan.Shared.Properties.Resources.StringFormatDecimal;
      precisionToolStripMenuItem.Text = LanvaVan.Shared.Properties.Resources.StringFormatPrecision;
      decimalPlacesToolStripMenuItem.Text = LanvaVan.Shared.Properties.Resources.StringFormatDecimalPlaces;
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
      gridSignals = new DataGridView();
      contextMenuStrip = new ContextMenuStrip(components);
      copyToolStripMenuItem = new ToolStripMenuItem();
      toolStripSeparator2 = new ToolStripSeparator();
      exportDataToCSVFileToolStripMenuItem = new ToolStripMenuItem();
      exportDataToExcelFileToolStripMenuItem = new ToolStripMenuItem();
      toolStripSeparator3 = new ToolStripSeparator();
      formatToolStripMenuItem = new ToolStripMenuItem();
      generalToolStripMenuItem = new ToolStripMenuItem();
      engineeringToolStripMenuItem = new ToolStripMenuItem();
      scientificToolStripMenuItem = new ToolStripMenuItem();
      decimalToolStripMenuItem = new ToolStripMenuItem();
      decimalPlacesToolStripMenuItem = new ToolStripMenuItem();
      toolStripSeparator1 = new ToolStripSeparator();
      precisionToolStripMenuItem = new ToolStripMenuItem();
      cellAutoSizingToolStripMenuItem = new ToolStripMenuItem();
      ((System.ComponentModel.ISupportInitialize)(gridSignals)).BeginInit();
      contextMenuStrip.SuspendLayout();
      SuspendLayout();
      // 
      // gridSignals
      // 
      gridSignals.AllowUserToAddRows = false;
      gridSignals.AllowUserToDeleteRows = false;
      gridSignals.AllowUserToOrderColumns = true;
      gridSignals.ContextMenuStrip = contextMenuStrip;
      gridSignals.Dock = DockStyle.Fill;
      gridSignals.Location = new System.Drawing.Point(0, 0);
      gridSignals.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;
      gridSignals.Name = "gridSignals";
      gridSignals.ReadOnly = true;
      gridSignals.Size = new System.Drawing.Size(328, 256);
      gridSignals.TabIndex = 0;
      gridSignals.VirtualMode = true;
      gridSignals.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(gridSignals_ColumnHeaderMouseClick);
      gridSignals.CellValueNeeded += new DataGridViewCellValueEventHandler(gridSignals_CellValueNeeded);
      //
      // contextMenuStrip
      //
      contextMenuStrip.Items.AddRange(new ToolStripItem[] {
            copyToolStripMenuItem,
            toolStripSeparator2,
            exportDataToCSVFileToolStripMenuItem,
            exportDataToExcelFileToolStripMenuItem,
            toolStripSeparator3,
            formatToolStripMenuItem,
            cellAutoSizingToolStripMenuItem});
      contextMenuStrip.Name = "contextMenuStrip";
      contextMenuStrip.Size = new System.Drawing.Size(201, 148);

      // 
      // copyToolStripMenuItem
      // 
      copyToolStripMenuItem.Image = Shared.Properties.Resources.CopyHS;
      copyToolStripMenuItem.Name = "copyToolStripMenuItem";
      copyToolStripMenuItem.ShortcutKeys = Keys.C | Keys.Control;
      copyToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
      copyToolStripMenuItem.Text = "Copy";
      copyToolStripMenuItem.Click += new System.EventHandler(copyToolStripMenuItem_Click);
      // 
      // toolStripSeparator2
      // 
      toolStripSeparator2.Name = "toolStripSeparator2";
      toolStripSeparator2.Size = new System.Drawing.Size(197, 6);
      // 
      // exportDataToCSVFileToolStripMenuItem
      // 
      exportDataToCSVFileToolStripMenuItem.Name = "exportDataToCSVFileToolStripMenuItem";
      exportDataToCSVFileToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
      exportDataToCSVFileToolStripMenuItem.Text = "Export data to CSV file";
      exportDataToCSVFileToolStripMenuItem.Click += new System.EventHandler(exportToCSVFileToolStripMenuItem_Click);
      // 
      // exportDataToExcelFileToolStripMenuItem
      // 
      exportDataToExcelFileToolStripMenuItem.Name = "exportDataToExcelFileToolStripMenuItem";
      exportDataToExcelFileToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
      exportDataToExcelFileToolStripMenuItem.Text = "Export data to Excel file";
      exportDataToExcelFileToolStripMenuItem.Visible = false;
      exportDataToExcelFileToolStripMenuItem.Click += new System.EventHandler(exportToExcelToolStripMenuItem_Click);
      // 
      // toolStripSeparator3
      // 
      toolStripSeparator3.Name = "toolStripSeparator3";
      toolStripSeparator3.Size = new System.Drawing.Size(197, 6);
      // 
      // formatToolStripMenuItem
      // 
      formatToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            generalToolStripMenuItem,
            engineeringToolStripMenuItem,
            scientificToolStripMenuItem,
            decimalToolStripMenuItem,
            decimalPlacesToolStripMenuItem,
            toolStripSeparator1,
            precisionToolStripMenuItem});
      formatToolStripMenuItem.Name = "formatToolStripMenuItem";
      formatToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
      formatToolStripMenuItem.Text = "Format";
      formatToolStripMenuItem.DropDownOpening += new System.EventHandler(formatToolStripMenuItem_DropDownOpening);
      // 
      // generalToolStripMenuItem
      // 
      generalToolStripMenuItem.Checked = true;
      generalToolStripMenuItem.CheckState = CheckState.Checked;
      generalToolStripMenuItem.Name = "generalToolStripMenuItem";
      generalToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
      generalToolStripMenuItem.Text = "General";
      generalToolStripMenuItem.Click += new System.EventHandler(formatSubItem_Click);
      // 
      // engineeringToolStripMenuItem
      // 
      engineeringToolStripMenuItem.Name = "engineeringToolStripMenuItem";
      engineeringToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
      engineeringToolStripMenuItem.Text = "Engineering";
      engineeringToolStripMenuItem.Click += new System.EventHandler(formatSubItem_Click);
      // 
      // scientificToolStripMenuItem
      // 
      scientificToolStripMenuItem.Name = "scientificToolStripMenuItem";
      scientificToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
      scientificToolStripMenuItem.Text = "Scientific";
      scientificToolStripMenuItem.Click += new System.EventHandler(formatSubItem_Click);
      // 
      // decimalToolStripMenuItem
      // 
      decimalToolStripMenuItem.Name = "decimalToolStripMenuItem";
      decimalToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
      decimalToolStripMenuItem.Text = "Decimal";
      decimalToolStripMenuItem.Click += new System.EventHandler(formatSubItem_Click);
      // 
      // decimalPlacesToolStripMenuItem
      // 
      decimalPlacesToolStripMenuItem.Name = "decimalPlacesToolStripMenuItem";
      decimalPlacesToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
      decimalPlacesToolStripMenuItem.Text = "Decimal places";
      decimalPlacesToolStripMenuItem.Click += new System.EventHandler(formatSubItem_Click);
      // 
      // toolStripSeparator1
      // 
      toolStripSeparator1.Name = "toolStripSeparator1";
      toolStripSeparator1.Size = new System.Drawing.Size(151, 6);
      // 
      // precisionToolStripMenuItem
      // 
      precisionToolStripMenuItem.Name = "precisionToolStripMenuItem";
      precisionToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
      precisionToolStripMenuItem.Text = "Precision";
      precisionToolStripMenuItem.Click += new System.EventHandler(nrSignificantsMenuItem_Click);
      // 
      // cellAutoSizingToolStripMenuItem
      // 
      cellAutoSizingToolStripMenuItem.Name = "cellAutoSizingToolStripMenuItem";
      cellAutoSizingToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
      cellAutoSizingToolStripMenuItem.Text = "Cell auto sizing";
      cellAutoSizingToolStripMenuItem.Click += new System.EventHandler(autoSizeCellsMenuItem_Click);
      // 
      // ExpressionDataGrid
      // 
      Controls.Add(gridSignals);
      Name = "ExpressionDataGrid";
      Size = new System.Drawing.Size(328, 256);
      VisibleChanged += new System.EventHandler(ExpressionDataGrid_VisibleChanged);
      ((System.ComponentModel.ISupportInitialize)(gridSignals)).EndInit();
      contextMenuStrip.ResumeLayout(false);
      ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// A value that is not a list appears only in row 0, converted to double when a converter
    /// allows it. A list value is looked up through _sortOrder. Rows past a shorter list's end stay
    /// blank.
    /// </summary>
    private void gridSignals_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e) {
      ICommandParameter param = _signals[e.ColumnIndex];
      IList plist = param.Value as IList;
      if(plist == null) {// also handle non array values
        if(e.RowIndex == 0 && param.Value != null) {
          if(System.ComponentModel.TypeDescriptor.GetConverter(param.Value).CanConvertTo(typeof(double))) {
            e.Value = _numberFormatters[e.ColumnIndex].Format(Convert.ToDouble(param.Value));
          } else {
            e.Value = param.Value;
          }
        }
      }
      // Example: with _sortOrder [2,0,1], displayed row 0 shows element 2 of the list.
      int rowIndex = e.RowIndex < _sortOrder.Length ? _sortOrder[e.RowIndex] : e.RowIndex;
      if(plist != null && plist.Count > rowIndex) {
        try {
          if(plist[rowIndex] is IConvertible) {
            e.Value = _numberFormatters[e.ColumnIndex].Format(Convert.ToDouble(plist[rowIndex]));
          } else {
            e.Value = plist[rowIndex];
          }
        } catch(InvalidCastException) {
          e.Value = plist[rowIndex];
        } catch(FormatException) {
          e.Value = plist[rowIndex];
        }
      }
    }

    /// <summary>
    /// An ascending column switches to descending; a column with no glyph or a descending one
    /// switches to ascending.
    /// </summary>
    private void gridSignals_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e) {
      if(gridSignals.Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection == SortOrder.Ascending) {
        Sort(e.ColumnIndex, false);
      } else {
        Sort(e.ColumnIndex, true);
      }
    }

    private void exportToCSVFileToolStripMenuItem_Click(object sender, System.EventArgs e) {
      ExportAsciiData(gridSignals);
    }
    private void exportToExcelToolStripMenuItem_Click(object sender, System.EventArgs e) {
      ExportExcel(gridSignals);
    }
    /// <summary>
    /// The current mode is read from ColumnHeadersHeightSizeMode rather than the check mark, and
    /// the menu check is kept in step with it.
    /// </summary>
    private void autoSizeCellsMenuItem_Click(object sender, System.EventArgs e) {
      if(gridSignals.ColumnHeadersHeightSizeMode == DataGridViewColumnHeadersHeightSizeMode.AutoSize) {
        gridSignals.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.EnableResizing;
        gridSignals.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
        cellAutoSizingToolStripMenuItem.Checked = false;
      } else {
        gridSignals.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        gridSignals.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        cellAutoSizingToolStripMenuItem.Checked = true;
      }
    }
    /// <summary>
    /// When the menu opened outside any column (column -1), the prompt is prefilled with the
    /// largest digit count and the new value goes to every column.
    /// </summary>
    private void nrSignificantsMenuItem_Click(object sender, System.EventArgs e) {
      int column = GetColumnOfContextMenu();
      if(_numberFormatters == null || _numberFormatters.Count == 0) {
        return;
      }
      int oldDigits = column < 0 ? _numberFormatters.Max(nf => nf.NumberSignificantDigits) : _numberFormatters[column].NumberSignificantDigits;
      InputBox input = new InputBox();
      input.Text = LanvaVan.Shared.Properties.Resources.NumberOfSignifantDigits;
      input.Message = LanvaVan.Shared.Properties.Resources.EnterNewNumber;
      input.InputText = oldDigits.ToString();
      if(input.ShowDialog() == DialogResult.OK) {
        try {
          // Math.Abs turns input such as "-4" into 4. An ArgumentException from the setter shows
          // its own message; any other failure, such as "abc", shows the cannot-convert message.
          int newDigits = Math.Abs(Convert.ToInt32(input.InputText));
          if(column < 0) {
            _numberFormatters.ForEach(nf => { nf.NumberSignificantDigits = newDigits; });
          } else {
            _numberFormatters[column].NumberSignificantDigits = newDigits;
          }
          gridSignals.Refresh();
        } catch(ArgumentException exc) {
          MessageBox.Show(exc.Message);
        } catch {
          MessageBox.Show(
            String.Format(LanvaVan.Shared.Properties.Resources.CannotConvertToNumber, input.InputText),
            LanvaVan.Shared.Properties.Resources.IllegalValue);
        }
      }
    }
    /// <summary>
    /// RefreshDataGrid clears the grid and stops while hidden, so the control rebuilds whenever it
    /// becomes visible again.
    /// </summary>
    private void ExpressionDataGrid_VisibleChanged(object sender, System.EventArgs e) {
      RefreshDataGrid();
    }
    private void CommandParametersChanged(object sender, System.EventArgs e) {
      RefreshDataGrid();
    }
    /// <summary>
    /// ClipboardCopyMode is set to include header text, so copied cells carry their column names.
    /// </summary>
    private void copyToolStripMenuItem_Click(object sender, System.EventArgs e) {
      System.Windows.Forms.Clipboard.SetDataObject(gridSignals.GetClipboardContent());
    }

    /// <summary>
    /// Check marks show the style of the column under the menu; outside a column none is checked.
    /// The precision item has no Tag, so it is never checked.
    /// </summary>
    private void formatToolStripMenuItem_DropDownOpening(object sender, System.EventArgs e) {
      var formatMenuItems = from item in formatToolStripMenuItem.DropDownItems.Cast<ToolStripItem>()
                            where item is ToolStripMenuItem
                            select (ToolStripMenuItem)item;

      int column = GetColumnOfContextMenu();

      foreach(ToolStripMenuItem menuItem in formatMenuItems) {
        menuItem.Checked = column < 0 ? false : _numberFormatters[column].FormatStyle.Equals(menuItem.Tag);
      }
    }
    private void formatSubItem_Click(object sender, System.EventArgs e) {
      int column = GetColumnOfContextMenu();
      // Tag is set in the constructor for every item that uses this handler, so the cast does not
      // see a null.
      NumberFormatter.Style style = (NumberFormatter.Style)((ToolStripMenuItem)sender).Tag;
      if(column < 0) {
        _numberFormatters.ForEach(nf => { nf.FormatStyle = style; });
      } else {
        _numberFormatters[column].FormatStyle = style;
      }
      // Refresh makes the virtual grid request its cell values again, so the new style appears at
      // once.
      gridSignals.Refresh();
    }
    #region properties

    private event System.EventHandler CommandDataChanged;
    /// <summary>
    /// Rebuilds the grid before raising CommandDataChanged, so handlers see the columns for the new
    /// data.
    /// </summary>
    protected void OnCommandDataChanged(System.EventArgs e) {
      RefreshDataGrid();
      if(CommandDataChanged != null) {
        CommandDataChanged(this, e);
      }
    }

    public CommandData CommandData {
      get { return _commandData; }
      // Returns early for the same instance so handlers are not attached twice. Otherwise it
      // detaches from the old command's parameter list, attaches to the new one and rebuilds.
      // Setting null leaves the grid empty.
      set {
        if(_commandData == value) {
          return;
        }
        if(_commandData != null) {
          _commandData.Command.CommandParameters13.InsertComplete -= new
            GenericCollectionChangeEventhandler<ICommandParameter>(CommandParametersChanged);
          _commandData.Command.CommandParameters13.RemoveComplete -= new
            GenericCollectionChangeEventhandler<ICommandParameter>(CommandParametersChanged);
        }
        _commandData = value;
        if(_commandData != null) {
          _commandData.Command.CommandParameters13.InsertComplete += new
            GenericCollectionChangeEventhandler<ICommandParameter>(CommandParametersChanged);
          _commandData.Command.CommandParameters13.RemoveComplete += new
            GenericCollectionChangeEventhandler<ICommandParameter>(CommandParametersChanged);
        }
        OnCommandDataChanged(new System.EventArgs());
      }
    }
    #endregion

    /// <summary>
    /// Clears columns, rows and the sort order first, so a hidden control or one without data shows
    /// an empty grid.
    /// </summary>
    public void RefreshDataGrid() {
      gridSignals.ColumnCount = 0;
      gridSignals.RowCount = 0;
      _sortOrder = new int[0];
      if(!this.Visible) {
        return;
      }
      if(_commandData == null) {
        return;
      }
      _signals = CommandDataController.GetAllSignals(_commandData);
      // Result parameters of ExecCommand are added only when not already present, which avoids
      // duplicate columns.
      if(_commandData.ExecCommand != null && _commandData.ExecCommand.CommandParameters13 != null) {
        _signals.AddRange(
          _commandData.ExecCommand.CommandParameters13.ResultCommandParameterList().FindAll(p =>
            !_signals.Contains(p)
          ));
      }
      if(_signals.Count < 1) {
        return;
      }
      gridSignals.ColumnCount = _signals.Count;
      // The grid name becomes the default file name in ExportCSV and ExportExcel.
      gridSignals.Name = _commandData.Command.Text;
      int length = 0;
      int colIdx = 0;
      foreach(ICommandParameter signal in _signals) {
        try {
          string txt = signal.Text;
          if(!string.IsNullOrEmpty(signal.Unit)) {
            txt += string.Format(" ({0})", signal.Unit);
          }
          gridSignals.Columns[colIdx].Name = txt;
          gridSignals.Columns[colIdx].Tag = signal;
          // A list contributes its count, a scalar counts as 1 and null as 0. Example: lists of
          // 100 and 250 items plus one scalar give 250 rows.
          if(signal.Value != null && signal.Value is IList) {
            length = Math.Max(length, ((IList)signal.Value).Count);
          } else if(signal.Value != null) {
            length = Math.Max(length, 1);
          }
        } catch(DuplicateNameException) {
          MessageBox.Show(LanvaVan.Shared.Properties.Resources.DuplicateNameMakeUnique);
        }
        colIdx++;
      }
      // RowCount is set after the formatters exist, so cell requests find a formatter for every
      // column.
      _numberFormatters = new List<NumberFormatter>();
      _signals.ForEach(s => { _numberFormatters.Add(CreateNumberFormatter()); });

      gridSignals.RowCount = length;
    }

    /// <summary>
    /// Converts the menu's top-left corner into grid coordinates and hit-tests it. The result is -1
    /// when the menu opened over a row header or empty space.
    /// </summary>
    private int GetColumnOfContextMenu() {
      Point p = new Point(0, 0);
      p = gridSignals.PointToClient(contextMenuStrip.PointToScreen(p));
      return gridSignals.HitTest(p.X, p.Y).ColumnIndex;
    }

    /// <summary>
    /// New columns start in General style with 6 significant digits and a ceiling of 20.
    /// </summary>
    private NumberFormatter CreateNumberFormatter() {
      return new NumberFormatter() {
        FormatStyle = NumberFormatter.Style.General,
        CustomFormatProvider = new SIFormat(),
        NumberSignificantDigits = 6,
        MaxSignificantDigits = 20
      };
    }

    /// <summary>
    /// Sorting leaves the data alone and stores only a permutation. Example: values [3,1,2] sort to
    /// _sortOrder [1,2,0], and descending reverses this to [0,2,1]. A column without a list keeps
    /// natural order and gets no glyph.
    /// </summary>
    private void Sort(int index, bool ascending) {
      _sortOrder = new int[0];
      foreach(var column in gridSignals.Columns) {
        ((DataGridViewColumn)column).HeaderCell.SortGlyphDirection = SortOrder.None;
      }

      var list = _signals[index].Value as IList;
      if(list != null) {
        // Sorts a copy, because Array.Sort reorders its key array and the signal's own list must
        // stay as it is.
        object[] toSort = new System.Collections.ArrayList(list).ToArray();
        _sortOrder = new int[toSort.Length];
        for(int i = 0; i < _sortOrder.Length; i++) { _sortOrder[i] = i; }
        Array.Sort(toSort, _sortOrder);
        if(!ascending) { Array.Reverse(_sortOrder); }
        gridSignals.Columns[index].HeaderCell.SortGlyphDirection = ascending ? SortOrder.Ascending : SortOrder.Descending;
      }
      gridSignals.Refresh();
    }

    /// <summary>
    /// Asks for a file name, defaulting to the grid name, and writes the grid as CSV. Failures are
    /// shown in a message box instead of being thrown.
    /// </summary>
    private void ExportCSV(DataGridView grid) {
      var dlg = new SaveFileDialog();
      dlg.Title = Properties.Resources.ExportToCsv;
      dlg.Filter = Properties.Resources.FilterCsv;
      dlg.DefaultExt = "csv";
      dlg.AddExtension = true;
      dlg.FileName = grid.Name;
      if(dlg.ShowDialog() != DialogResult.OK) { return; }
            
      var exporter = new DataGridViewExporter();
      try {
        // One digit count serves the whole export, so the largest one among the columns is used.
        int sigDigits = _numberFormatters.Max(nf => nf.NumberSignificantDigits);
        exporter.Export(grid, DataTableExporter.ExportFormat.CSV, dlg.FileName, sigDigits);

      } catch(Exception exc) {
        MessageBox.Show(exc.Message, Shared.Properties.Resources.CannotExportData);
      }
    }
    /// <summary>
    /// Same flow as ExportCSV in Excel format. Its menu item is hidden by the designer code.
    /// </summary>
    private void ExportExcel(DataGridView grid) {
      var dlg = new SaveFileDialog();
      dlg.Title = Properties.Resources.ExportToExcel;
      dlg.Filter = Properties.Resources.FilterExcel;
      dlg.DefaultExt = "xls";
      dlg.AddExtension = true;
      dlg.FileName = grid.Name;
      if(dlg.ShowDialog() != DialogResult.OK) { return; }

      var exporter = new DataGridViewExporter();
      try {
        int sigDigits = _numberFormatters.Max(nf => nf.NumberSignificantDigits);
        exporter.Export(grid, DataTableExporter.ExportFormat.Excel, dlg.FileName, sigDigits);

      } catch(Exception exc) {
        MessageBox.Show(exc.Message, Shared.Properties.Resources.CannotExportData);
      }
    }

    /// <summary>
    /// Cancelling the dialog keeps the previous settings; only a confirmed dialog stores the edited
    /// writer settings for next time.
    /// </summary>
    private void ExportAsciiData(DataGridView grid) {

      var writer = new MathSignalAsciiWriter {
        Delimiter = _lastUsedDelimiter, 
        DecimalSeparator = _lastUsedSeparator, 
        FileMode = _lastUsedFileMode, 
        WriteColumnHeaders = _lastUsedWriteHeaders
      };
      var dlg = new LanvaVan.Maths.ComponentModel.MathSignalAsciiWriterDialog(writer);
      if(dlg.ShowDialog() == DialogResult.OK) {
        _lastUsedDelimiter = writer.Delimiter;
        _lastUsedSeparator = writer.DecimalSeparator;
        _lastUsedFileMode = writer.FileMode;
        _lastUsedWriteHeaders = writer.WriteColumnHeaders;
        // Columns are taken in display order, which the user can change by dragging because
        // AllowUserToOrderColumns is on. The file's column order then matches what is on screen.
        var displayOrderedParams = (from column in grid.Columns.Cast<DataGridViewColumn>()
                                    where column.Tag is ICommandParameter
                                    orderby column.DisplayIndex
                                    select (ICommandParameter)column.Tag);
        // Set before the loop, which indexes SignalNames and CommandParameters13 up to this count.
        writer.NumberOfSignals = displayOrderedParams.Count();
        for(int i = 0; i < writer.NumberOfSignals; i++) {
          writer.CommandParameters13[writer.SignalNames[i]].Text = displayOrderedParams.ElementAt(i).Text;
          // Each writer slot takes the column's display text and is linked to that column's
          // parameter.
          writer.CommandParameters13[writer.SignalNames[i]].LinkTo(displayOrderedParams.ElementAt(i));
        }
        writer.Start();
      }
    }
  }
}
