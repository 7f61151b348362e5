/*
 * Shows the procedures held by DataDatabase.Instance in a virtual tree, with a header context menu
 * for filtering, sorting and column sizing. ShowProcedures rebuilds the list: it takes every
 * database value, keeps those that pass every filter in _filters, sorts them with FieldComparer on
 * SortField and SortOrder, and reassigns the data source while keeping the selected row index. The
 * filter menu items read the value of the clicked column's field from the first selected procedure
 * by reflection, add a matching filter and rebuild; Show All clears the filters. OnLoad does the
 * first rebuild and then subscribes to the database's new, delete and initialized events, each of
 * which triggers a rebuild through Invoke until Close unsubscribes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Infralution.Controls.VirtualTree;
using System.Reflection;
using LanvaVan.Shared.Database.Binders;
using LanvaVan.Utils.Controls;
using LanvaVan.Utils.General;

namespace LanvaVan.Shared.Database
{
    /// <summary>
    /// User control wrapping a single VirtualTree, whose DataSource is the
    /// List&lt;ProcedureDescription&gt; built by ShowProcedures.
    /// </summary>
    public class DatabaseViewControl : UserControl
    {
        /// <summary>
        /// The order matters: InitializeComponent creates the tree, and InitializeTree adds the
        /// five columns that the MinWidth loop then visits; InitializeComponent adds no columns, so
        /// running the loop earlier would change nothing.
        /// </summary>
        public DatabaseViewControl()
        {
            InitializeComponent();

            InitializeTree();

            // The collection starts empty, so the first ShowProcedures keeps every procedure.
            this._filters = new FilterCollection();

            // Set a minimum column width
            foreach (Column column in this._treeProcedures.Columns)
            {
                column.MinWidth = 125;
            }
        }

        /// <summary>
        /// Builds the tree and the header context menu inside BeginInit/EndInit and
        /// Suspend/ResumeLayout. The two sort items and the second separator start hidden, so by
        /// default the header menu offers filtering, Show All, best fit and column customizing.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._treeProcedures = new ConverterVirtualTree();
            this.contextMenuHeader = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuFilter = new System.Windows.Forms.ToolStripMenuItem();
            this.menuFilterLike = new System.Windows.Forms.ToolStripMenuItem();
            this.menuFilterGreater = new System.Windows.Forms.ToolStripMenuItem();
            this.menuFilterSmaller = new System.Windows.Forms.ToolStripMenuItem();
            this.menuShowAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuSortAscending = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSortDescending = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuBestFit = new System.Windows.Forms.ToolStripMenuItem();
            this.menuBestFitAll = new System.Windows.Forms.ToolStripMenuItem();
            this.menuCustomize = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this._treeProcedures)).BeginInit();
            this.contextMenuHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // _treeProcedures
            // 
            this._treeProcedures.AllowDrop = true;
            this._treeProcedures.Dock = System.Windows.Forms.DockStyle.Fill;
            this._treeProcedures.HeaderContextMenu = this.contextMenuHeader;
            this._treeProcedures.Location = new System.Drawing.Point(0, 0);
            this._treeProcedures.Name = "_treeProcedures";
            this._treeProcedures.Size = new System.Drawing.Size(657, 232);
            this._treeProcedures.TabIndex = 2;
            this._treeProcedures.DoubleClick += new System.EventHandler(this._treeProcedures_DoubleClick);
            this._treeProcedures.SortColumnChanged += new System.EventHandler(this._treeProcedures_SortColumnChanged);
            // 
            // contextMenuHeader
            // 
            this.contextMenuHeader.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuFilter,
            this.menuShowAll,
            this.toolStripSeparator1,
            this.menuSortAscending,
            this.menuSortDescending,
            this.toolStripSeparator2,
            this.menuBestFit,
            this.menuBestFitAll,
            this.menuCustomize});
            this.contextMenuHeader.Name = "contextMenuHeader";
            this.contextMenuHeader.Size = new System.Drawing.Size(250, 170);
            // 
            // menuFilter
            // 
            this.menuFilter.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuFilterLike,
            this.menuFilterGreater,
            this.menuFilterSmaller});
            this.menuFilter.Name = "menuFilter";
            this.menuFilter.Size = new System.Drawing.Size(249, 22);
            this.menuFilter.Text = Properties.Resources.FilterDroppedOnRow;
            // 
            // menuFilterLike
            // 
            this.menuFilterLike.Name = "menuFilterLike";
            this.menuFilterLike.Size = new System.Drawing.Size(113, 22);
            this.menuFilterLike.Text = Properties.Resources.ContextMenuLike;
            this.menuFilterLike.Click += new System.EventHandler(this.menuFilterLike_Click);
            // 
            // menuFilterGreater
            // 
            this.menuFilterGreater.Name = "menuFilterGreater";
            this.menuFilterGreater.Size = new System.Drawing.Size(113, 22);
            this.menuFilterGreater.Text = Properties.Resources.ContextMenuGreater;
            this.menuFilterGreater.Click += new System.EventHandler(this.menuFilterGreater_Click);
            // 
            // menuFilterSmaller
            // 
            this.menuFilterSmaller.Name = "menuFilterSmaller";
            this.menuFilterSmaller.Size = new System.Drawing.Size(113, 22);
            this.menuFilterSmaller.Text = Properties.Resources.ContextMenuSmaller;
            this.menuFilterSmaller.Click += new System.EventHandler(this.menuFilterSmaller_Click);
            // 
            // menuShowAll
            // 
            this.menuShowAll.Name = "menuShowAll";
            this.menuShowAll.Size = new System.Drawing.Size(249, 22);
            this.menuShowAll.Text = Properties.Resources.ContextMenuShowAll;
            this.menuShowAll.Click += new System.EventHandler(this.menuShowAll_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(246, 6);
            // 
            // menuSortAscending
            // 
            this.menuSortAscending.Name = "menuSortAscending";
            this.menuSortAscending.Size = new System.Drawing.Size(249, 22);
            this.menuSortAscending.Text = Properties.Resources.ContextMenuSortAscending;
            this.menuSortAscending.Visible = false;
            this.menuSortAscending.Click += new System.EventHandler(this.menuSortAscending_Click);
            // 
            // menuSortDescending
            // 
            this.menuSortDescending.Name = "menuSortDescending";
            this.menuSortDescending.Size = new System.Drawing.Size(249, 22);
            this.menuSortDescending.Text = Properties.Resources.ContextMenuSortDescending;
            this.menuSortDescending.Visible = false;
            this.menuSortDescending.Click += new System.EventHandler(this.menuSortDescending_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(246, 6);
            this.toolStripSeparator2.Visible = false;
            // 
            // menuBestFit
            // 
            this.menuBestFit.Name = "menuBestFit";
            this.menuBestFit.Size = new System.Drawing.Size(249, 22);
            this.menuBestFit.Text = Properties.Resources.ContextMenuBestFit;
            this.menuBestFit.Click += new System.EventHandler(this.menuBestFit_Click);
            // 
            // menuBestFitAll
            // 
            this.menuBestFitAll.Name = "menuBestFitAll";
            this.menuBestFitAll.Size = new System.Drawing.Size(249, 22);
            this.menuBestFitAll.Text = Properties.Resources.ContextMenuBestFitAll;
            this.menuBestFitAll.Click += new System.EventHandler(this.menuBestFitAll_Click);
            // 
            // menuCustomize
            // 
            this.menuCustomize.Name = "menuCustomize";
            this.menuCustomize.Size = new System.Drawing.Size(249, 22);
            this.menuCustomize.Text = Properties.Resources.ContextMenuCustomizeColumns;
            this.menuCustomize.Click += new System.EventHandler(this.menuCustomize_Click);
            // 
            // DatabaseViewControl
            // 
            this.Controls.Add(this._treeProcedures);
            this.Name = "DatabaseViewControl";
            this.Size = new System.Drawing.Size(657, 232);
            ((System.ComponentModel.ISupportInitialize)(this._treeProcedures)).EndInit();
            this.contextMenuHeader.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #region Implementation

        // For displaying the procedures
        private VirtualTree _treeProcedures;

        // Filter used to filter the database listing
        private readonly FilterCollection _filters;

        /// <summary>
        /// The field name of the column which the procedures are sorted on.
        /// </summary>
        /// <value>The name of the sort.</value>
        public string SortField { get; set; } = "_text";
        /// <summary>
        /// Items of the header context menu, wired to the click handlers further down.
        /// </summary>
        private ContextMenuStrip contextMenuHeader;
        private ToolStripMenuItem menuFilter;
        private ToolStripMenuItem menuFilterLike;
        private ToolStripMenuItem menuFilterGreater;
        private ToolStripMenuItem menuFilterSmaller;
        private ToolStripMenuItem menuShowAll;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem menuSortAscending;
        private ToolStripMenuItem menuSortDescending;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem menuBestFit;
        private ToolStripMenuItem menuBestFitAll;
        private ToolStripMenuItem menuCustomize;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The sorting order of the procedures.
        /// </summary>
        /// <value>The sort order.</value>
        public SortOrder SortOrder { get; set; }

        /// <summary>
        /// Sort the procedures on the given field and sort order.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="sortOrder">The sort order.</param>
        public void Sort(string field, SortOrder sortOrder)
        {
            // The settings are stored before the data source is checked, so a later ShowProcedures
            // sorts this way even when there is no list yet.
            this.SortOrder = sortOrder;
            this.SortField = field;
            var procedures = this._treeProcedures.DataSource as List<ProcedureDescription>;
            if (procedures != null)
            {
                // The list is sorted in place and stays the tree's data source, so the tree is
                // refreshed to redraw rows in the new order.
                procedures.Sort(new FieldComparer<ProcedureDescription>(this.SortField, this.SortOrder));
                this._treeProcedures.Refresh();
            }
        }

        /// <summary>
        /// Gets the amount of procedures.
        /// </summary>
        /// <value>The count.</value>
        public int Count
        {
            get
            {
                // Counts the list most recently assigned by ShowProcedures, which holds only the
                // procedures that passed the filters.
                return (this._treeProcedures.DataSource as List<ProcedureDescription>).Count;
            }
        }

        /// <summary>
        /// Shows the procedures.
        /// </summary>
        public void ShowProcedures()
        {
            // The wait cursor is restored in the finally block, even when reading the database or
            // applying a filter throws.
            Cursor cursorBackup = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                var collection = new List<ProcedureDescription>();
                foreach (ProcedureDescription procedure in DataDatabase.Instance.GetCollectionValues())
                {
                    // Filters combine with AND: a procedure is kept only if every filter fits, and
                    // checking stops at the first failure.
                    bool bFit = true;
                    foreach (Filter filter in this._filters)
                    {
                        if (!filter.Fit(procedure))
                        {
                            bFit = false;
                            break;
                        }
                    }
                    if (bFit)
                    {
                        collection.Add(procedure);
                    }
                }
                // The filtered list is sorted before it is assigned, for example on "_text"
                // ascending by default, so the tree shows it already ordered.
                collection.Sort(new FieldComparer<ProcedureDescription>(this.SortField, this.SortOrder));

                // The selection is kept by row position, not by procedure: if row 7 was selected
                // and the new list has five rows, the setter clamps 7 to the last index 4.
                int index = this.SelectedIndex;
                this._treeProcedures.DataSource = collection;
                this.SelectedIndex = index;
            }
            finally
            {
                Cursor.Current = cursorBackup;
            }
        }

        /// <summary>
        /// Gets the selected procedures.
        /// </summary>
        /// <value>The selected procedures.</value>
        public List<ProcedureDescription> SelectedProcedures
        {
            get
            {
                var list = new List<ProcedureDescription>();
                // Selected items can be of either row type, so each of these two properties keeps
                // only items of its own type.
                foreach (object o in this._treeProcedures.SelectedItems)
                {
                    if (o != null && (o is ProcedureDescription))
                    {
                        list.Add(o as ProcedureDescription);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Gets the selected summaries.
        /// </summary>
        /// <value>The selected summaries.</value>
        public List<ProcedureDescriptionSummary> SelectedSummaries
        {
            get
            {
                var list = new List<ProcedureDescriptionSummary>();
                foreach (object o in this._treeProcedures.SelectedItems)
                {
                    if (o != null && (o is ProcedureDescriptionSummary))
                    {
                        list.Add(o as ProcedureDescriptionSummary);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Gets or sets the index of the selected procedure.
        /// </summary>
        /// <value>The index of the selected.</value>
        public int SelectedIndex
        {
            get
            {
                // -1 means no row is selected; ShowProcedures passes it back to the setter, which
                // then leaves the selection alone.
                if (this._treeProcedures.SelectedRow != null)
                {
                    return this._treeProcedures.SelectedRow.RowIndex;
                }
                return -1;
            }
            set
            {
                int index = value;
                // Values past the end are clamped to the last row. The -1 check tests the clamped
                // index, so -1 (what the getter returns with no selection) or an empty list leaves
                // the selection untouched.
                if (value > this._treeProcedures.LastRowIndex)
                {
                    index = this._treeProcedures.LastRowIndex;
                }
                if (index == -1)
                {
                    return;
                }

                this._treeProcedures.GetRow(index).Selected = true;
                this._treeProcedures.FocusRow = this._treeProcedures.GetRow(index);
            }
        }

        /// <summary>
        /// Selects the given files.
        /// </summary>
        /// <param name="files">The files.</param>
        /// <returns><c>true</c> if all files were selected; otherwise <c>false</c>.</returns>
        public bool SelectFiles(params string[] files)
        {
            // Select the procedures of the given files
            var procedures = this._treeProcedures.DataSource as IEnumerable<ProcedureDescription>;
            // Replaces the whole selection with every procedure whose FileName is among the given
            // names, then focuses the first selected row, or null when nothing matched.
            this._treeProcedures.SelectedItems = procedures.Where(procedure => files.Contains(procedure.FileName)).ToList();
            this._treeProcedures.FocusRow = this._treeProcedures.SelectedRows.OfType<Row>().FirstOrDefault();

            // If the amount of selected items is the same as the amount of files, all files were selected
            if (this._treeProcedures.SelectedItems.Count == files.Length)
            {
                // The result compares counts, not names: with files {"a", "a"} and one matching
                // procedure, 1 differs from 2 and the result is false; two procedures sharing one
                // requested file name give 2 against 1, also false.
                return true;
            } // else, a file could not be selected

            return false;
        }

        #region EventHandlers

        // Callback delegate for ShowProcedures
        private delegate void ShowProceduresCallback();

        // Instance initialized event
        private void Instance_InitializedEventHandler(object sender, EventArgs e)
        {
            // Invoke runs ShowProcedures on the thread that owns this control and blocks the
            // raiser until the rebuild finishes.
            var callback = new ShowProceduresCallback(ShowProcedures);
            Invoke(callback, null);
        }

        // A new Procedure added event
        private void Instance_NewEventHandler(object sender, LocationEventArgs<ProcedureDescription> e)
        {
            // The event arguments are ignored; an added procedure triggers a full rebuild that
            // reapplies filters and sort.
            var callback = new ShowProceduresCallback(ShowProcedures);
            Invoke(callback, null);
        }

        // A procedure is deleted event
        private void Instance_DeleteEventHandler(object sender, LocationEventArgs<ProcedureDescription> e)
        {
            // Like an addition, a deletion triggers a full rebuild, with the selection clamped to
            // the shorter list.
            var callback = new ShowProceduresCallback(ShowProcedures);
            Invoke(callback, null);
        }

        #endregion

        /// <summary>
        /// Sets the culture dependant strings.
        /// </summary>
        public void SetCulture()
        {
            // Only these three captions are refreshed; the two instrument columns and the menu
            // texts keep the strings set when they were created.
            this._treeProcedures.Columns["_colRemarks"].Caption = Properties.Resources.Remarks;
            this._treeProcedures.Columns["_colTime"].Caption = Properties.Resources.TimeStamp;
            this._treeProcedures.Columns["_colName"].Caption = Properties.Resources.ProcedureName;
        }

        #region IDisposable Members

        // Dispose
        protected override void Dispose(bool disposing)
        {
            // components owns the header context menu; the tree is a child control and is disposed
            // by the base class.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        // Close the database
        public void Close()
        {
            // Removes the three handlers added by Subscribe. Each Subscribe call adds them once
            // more, so each added copy needs its own Close call to be removed.
            DataDatabase.Instance.NewEventHandler -= Instance_NewEventHandler;
            DataDatabase.Instance.DeleteEventHandler -= Instance_DeleteEventHandler;
            DataDatabase.Instance.InitializedEventHandler -= Instance_InitializedEventHandler;
        }

        // On load event
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // In the designer the database is not read and no events are hooked.
            if (ControlHelper.AnyDesignMode(this))
            {
                // No code hooking in design mode
                return;
            }

            // The list is filled before subscribing, and column widths are fitted only after rows
            // exist so they match the loaded content.
            ShowProcedures();
            Subscribe();
            this._treeProcedures.SetBestFitWidthAllColumns();
        }

        /// <summary>
        /// Subscribes to the procedures database for automatic updating of the view.
        /// </summary>
        public void Subscribe()
        {
            DataDatabase.Instance.NewEventHandler += Instance_NewEventHandler;
            DataDatabase.Instance.DeleteEventHandler += Instance_DeleteEventHandler;
            DataDatabase.Instance.InitializedEventHandler += Instance_InitializedEventHandler;
        }

        // Double clicked
        private void _treeProcedures_DoubleClick(object sender, EventArgs e)
        {
            // Raises the tree's double-click as this control's own DoubleClick event, so hosts can
            // handle it on this control.
            OnDoubleClick(e);
        }

        // Context menu
        public override ContextMenuStrip ContextMenuStrip
        {
            // Redirects the row context menu to the tree; the header menu is a separate menu set
            // through HeaderContextMenu.
            get
            {
                return this._treeProcedures.ContextMenuStrip;
            }
            set
            {
                this._treeProcedures.ContextMenuStrip = value;
            }
        }

        /// <summary>
        /// The filter value comes from the first selected item and from the column whose header was
        /// right-clicked. It returns early when nothing is selected, when that item is not a
        /// ProcedureDescription, or when no column is known. The column's DataField, for example
        /// "_timeStamp", is looked up as a public or non-public instance field on the item's
        /// runtime type. Filters accumulate, so a Like filter on the name followed by a Greater
        /// filter on the time keeps only procedures that fit both.
        /// </summary>
        private void menuFilterLike_Click(object sender, EventArgs e)
        {
            if (this._treeProcedures.SelectedItems.Count == 0)
            {
                return;
            }

            var procedure = this._treeProcedures.SelectedItems[0] as ProcedureDescription;
            if (procedure == null)
            {
                return;
            }

            if (this._treeProcedures.ContextMenuColumn == null)
            {
                return;
            }
            string name = this._treeProcedures.ContextMenuColumn.DataField;
            FieldInfo field = procedure.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            this._filters.Add(new FilterLike(name, field.GetValue(procedure)));

            ShowProcedures();
        }

        /// <summary>
        /// Same steps as the Like handler, but adds a FilterGreater built from the same field name
        /// and value.
        /// </summary>
        private void menuFilterGreater_Click(object sender, EventArgs e)
        {
            if (this._treeProcedures.SelectedItems.Count == 0)
            {
                return;
            }

            var procedure = this._treeProcedures.SelectedItems[0] as ProcedureDescription;
            if (procedure == null)
            {
                return;
            }

            if (this._treeProcedures.ContextMenuColumn == null)
            {
                return;
            }
            string name = this._treeProcedures.ContextMenuColumn.DataField;
            FieldInfo field = procedure.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            this._filters.Add(new FilterGreater(name, field.GetValue(procedure)));

            ShowProcedures();
        }

        /// <summary>
        /// Same steps as the Like handler, but adds a FilterSmaller built from the same field name
        /// and value.
        /// </summary>
        private void menuFilterSmaller_Click(object sender, EventArgs e)
        {
            if (this._treeProcedures.SelectedItems.Count == 0)
            {
                return;
            }

            var procedure = this._treeProcedures.SelectedItems[0] as ProcedureDescription;
            if (procedure == null)
            {
                return;
            }

            if (this._treeProcedures.ContextMenuColumn == null)
            {
                return;
            }
            string name = this._treeProcedures.ContextMenuColumn.DataField;
            FieldInfo field = procedure.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            this._filters.Add(new FilterSmaller(name, field.GetValue(procedure)));

            ShowProcedures();
        }

        private void menuShowAll_Click(object sender, EventArgs e)
        {
            // Removes every filter added so far, so the rebuild shows all procedures again.
            this._filters.Clear();
            ShowProcedures();
        }

        private void _treeProcedures_SortColumnChanged(object sender, EventArgs e)
        {
            // Any direction other than Ascending is treated as Descending.
            if (this._treeProcedures.SortColumn.SortDirection == ColumnSortDirection.Ascending)
            {
                Sort(this._treeProcedures.SortColumn.DataField, SortOrder.Ascending);
            }
            else
            {
                Sort(this._treeProcedures.SortColumn.DataField, SortOrder.Descending);
            }
        }

        private void menuSortAscending_Click(object sender, EventArgs e)
        {
            // Re-sorts on the tree's current sort column; does nothing while no column is sorted.
            if (this._treeProcedures.SortColumn != null)
            {
                Sort(this._treeProcedures.SortColumn.DataField, SortOrder.Ascending);
            }
        }

        private void menuSortDescending_Click(object sender, EventArgs e)
        {
            if (this._treeProcedures.SortColumn != null)
            {
                Sort(this._treeProcedures.SortColumn.DataField, SortOrder.Descending);
            }
        }

        private void menuBestFit_Click(object sender, EventArgs e)
        {
            // Best fit is applied to the current sort column, not to the column whose header was
            // right-clicked, and does nothing when no column is sorted.
            if (this._treeProcedures.SortColumn != null)
            {
                this._treeProcedures.SetBestFitWidth(this._treeProcedures.SortColumn);
            }
        }

        private void menuBestFitAll_Click(object sender, EventArgs e)
        {
            this._treeProcedures.SetBestFitWidthAllColumns();
        }

        private void menuCustomize_Click(object sender, EventArgs e)
        {
            // Opens the tree's column customizing form, where columns can be shown or hidden.
            if (this._treeProcedures != null)
            {
                this._treeProcedures.ShowColumnCustomizeForm();
            }
        }

        private void InitializeTree()
        {
            // Set row styles
            this._treeProcedures.RowEvenStyle.BackColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.ControlLightLight);
            this._treeProcedures.RowOddStyle.BackColor = System.Drawing.Color.WhiteSmoke;
            this._treeProcedures.RowStyle.BackColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.ControlLightLight);
            this._treeProcedures.RowStyle.AlphaBlend = 170;
            // Without the root row, the list items appear as top-level rows.
            this._treeProcedures.ShowRootRow = false;

#region RowBinding
            // Create the row bindings
            var procDescrRowBinding = new ProcedureDescriptionRowBinding();
            var procDescrSumRowBinding = new ProcedureDescriptionSummaryRowBinding();

            // Two row bindings share the same five columns; each gets its own set of cell bindings
            // below.
            this._treeProcedures.RowBindings.Add(procDescrRowBinding);
            this._treeProcedures.RowBindings.Add(procDescrSumRowBinding);
            #endregion

#region Columns
            // Create columns
            var colName = new Column();
            colName.Caption = Properties.Resources.ProcedureName;
            colName.Name = "_colName";
            // DataField must name a field of ProcedureDescription: the filter handlers read it by
            // reflection and Sort passes it to FieldComparer. "_text" also matches the default
            // SortField.
            colName.DataField = "_text";
            // Manual sizing leaves widths to the best fit calls and the 125 minimum set in the
            // constructor.
            colName.AutoSizePolicy = ColumnAutoSizePolicy.Manual;
            this._treeProcedures.Columns.Add(colName);

            var colTime = new Column();
            colTime.Caption = Properties.Resources.TimeStamp;
            colTime.Name = "_colTime";
            colTime.DataField = "_timeStamp";
            colTime.AutoSizePolicy = ColumnAutoSizePolicy.Manual;
            this._treeProcedures.Columns.Add(colTime);

            var colRemarks = new Column();
            colRemarks.Caption = Properties.Resources.Remarks;
            colRemarks.Name = "_colRemarks";
            colRemarks.DataField = "_remarks";
            colRemarks.AutoSizePolicy = ColumnAutoSizePolicy.Manual;
            this._treeProcedures.Columns.Add(colRemarks);

            var colInstrument = new Column();
            colInstrument.Caption = Properties.Resources.InstrumentColumn;
            colInstrument.Name = "_colInstrument";
            colInstrument.DataField = "_instrument";
            colInstrument.AutoSizePolicy = ColumnAutoSizePolicy.Manual;
            this._treeProcedures.Columns.Add(colInstrument);

            var colInstrumentDescription = new Column();
            colInstrumentDescription.Caption = Properties.Resources.InstrumentDescriptionColumn;
            colInstrumentDescription.Name = "_colInstrumentDescription";
            colInstrumentDescription.DataField = "_instrumentDescription";
            colInstrumentDescription.AutoSizePolicy = ColumnAutoSizePolicy.Manual;
            this._treeProcedures.Columns.Add(colInstrumentDescription);
#endregion

#region CellBindings
            // Create Cell Bindings
            var colBindTextDescription = new ProcedureDescriptionTextCellBinding();
            // Each cell binding is attached to one of the columns created above, so cells of that
            // row type fill that column.
            colBindTextDescription.Column = colName;
            var colBindTimestampDescription = new ProcedureDescriptionTimestampCellBinding();
            colBindTimestampDescription.Column = colTime;
            var colBindRemarksDescription = new ProcedureDescriptionRemarksCellBinding();
            colBindRemarksDescription.Column = colRemarks;
            var colBindInstrumentDescription = new ProcedureDescriptionInstrumentCellBinding();
            colBindInstrumentDescription.Column = colInstrument;
            var colBindInstrumentDescriptionDescription = new ProcedureDescriptionInstrumentDescriptionCellBinding();
            colBindInstrumentDescriptionDescription.Column = colInstrumentDescription;

            procDescrRowBinding.CellBindings.Add(colBindTextDescription);
            procDescrRowBinding.CellBindings.Add(colBindTimestampDescription);
            procDescrRowBinding.CellBindings.Add(colBindRemarksDescription);
            procDescrRowBinding.CellBindings.Add(colBindInstrumentDescription);
            procDescrRowBinding.CellBindings.Add(colBindInstrumentDescriptionDescription);

            // Same cellbindings, but different properties
            var colBindTextSummary = new ProcedureDescriptionSummaryTextCellBinding();
            colBindTextSummary.Column = colName;
            var colBindTimestampSummary = new ProcedureDescriptionSummaryTimestampCellBinding();
            colBindTimestampSummary.Column = colTime;
            var colBindRemarksSummary = new ProcedureDescriptionSummaryRemarksCellBinding();
            colBindRemarksSummary.Column = colRemarks;
            var colBindSummaryInstrumentDescription = new ProcedureDescriptionSummaryInstrumentCellBinding();
            colBindSummaryInstrumentDescription.Column = colInstrument;
            var colBindSummaryInstrumentDescriptionSummary = new ProcedureDescriptionSummaryInstrumentDescriptionCellBinding();
            colBindSummaryInstrumentDescriptionSummary.Column = colInstrumentDescription;

            // With these the summary rows fill the same five columns as procedure rows, through
            // their own cell bindings.
            procDescrSumRowBinding.CellBindings.Add(colBindTextSummary);
            procDescrSumRowBinding.CellBindings.Add(colBindTimestampSummary);
            procDescrSumRowBinding.CellBindings.Add(colBindRemarksSummary);
            procDescrSumRowBinding.CellBindings.Add(colBindSummaryInstrumentDescription);
            procDescrSumRowBinding.CellBindings.Add(colBindSummaryInstrumentDescriptionSummary);
#endregion
        }

        #endregion
    }
}
