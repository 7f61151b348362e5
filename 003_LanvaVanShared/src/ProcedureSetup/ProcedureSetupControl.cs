/*
 * Edits a command sequence as a tree with four columns: a header, the command text, the parameter
 * value and the link lines. Setting ProcedureDescription or ExecCommand wraps the root command in
 * a node from ItemNodeFactory, points the shared ParameterLinkWatcher at that command and clears
 * the undo and redo history. Edits come from drag and drop, the context menu, keyboard shortcuts,
 * the contextual-actions popup and copy and paste. Most of them change the command tree, push an
 * UndoRedoAction while clearing the redo stack, set IsChanged and call UpdateRefresh to rebuild
 * the rows. Row refreshes asked for during an edit are queued in _rowsToUpdate with _update set,
 * and CompleteEdit applies them later. Painting rebuilds ConnectedRows and sizes the links column
 * to fit it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Options;
using LanvaVan.Shared.ContextualActions;
using LanvaVan.Shared.Database;
using LanvaVan.Shared.Editors.AutolabControlEditor;
using LanvaVan.Shared.ParameterLinkView;
using LanvaVan.Shared.Profiles;
using LanvaVan.Shared.ProcedureSetup.BindersAndWidgets;
using LanvaVan.Shared.ProcedureSetup.PresentationModelNodes;
using LanvaVan.Shared.Properties;
using LanvaVan.Shared.Windower;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Collections.Images;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;
using Infralution.Controls;
using Infralution.Controls.VirtualTree;
using CellWidget = Infralution.Controls.VirtualTree.CellWidget;
using Image = System.Drawing.Image;
using MessageBox = System.Windows.Forms.MessageBox;
using RowSelectionList = Infralution.Controls.VirtualTree.RowSelectionList;

namespace LanvaVan.Shared.ProcedureSetup
{
    /// <summary>
    /// Each row holds an ItemNodeBase, and GetItem unwraps it to the model object behind it: a
    /// command, an option, an option collection or a command parameter.
    /// </summary>
    public class ProcedureSetupControl : VirtualTree
    {

		/// <summary>
		/// The command column is made MainColumn. A mouse-down in it selects the row before any
		/// editing starts.
		/// </summary>
		protected Column _colProcedure;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem menuEnabled;
        private ToolStripMenuItem menuLink;
        private ToolStripMenuItem menuUnlink;
        private ToolStripMenuItem menuSaveInMyCommands;
        private ToolStripMenuItem menuDelete;
        /// <summary>
        /// Fixed-width column whose cells are HeaderCellWidget instances, refreshed whenever
        /// ValidationResults is set.
        /// </summary>
        protected Column _colHeader;
		/// <summary>
		/// Parameter values column. Its cells are EditorCellWidget instances, and read-only values
		/// in it get the disabled style.
		/// </summary>
		protected Column _colValues;
		/// <summary>
		/// Links column. It has no cell binding; its cells are LinkLineCellWidget instances, and
		/// PaintWidgets widens it to fit the number of link groups.
		/// </summary>
		protected Column _colLinks;
        private IContainer components;

		/// <summary>
		/// Occurs when the ProcedureDescription property has changed.
		/// </summary>
		public event EventHandler ProcedureDescriptionChanged;

		/// <summary>
		/// Occurs prior to the procedure description control is loaded.
		/// After the procedure has been loaded the procedureDescription is
		/// displayed.
		/// </summary>
		public event EventHandler ProcedureDescriptionLoad;

		/// <summary>
		/// Occurs when the description of the procedure has been loaded.
		/// </summary>
		public event EventHandler ProcedureDescriptionLoaded;

        /// <summary>
        /// Occurs when an global-sampler specific option is to be put in the sequence.
        /// </summary>
        public event CancelEventHandler GlobalSamplerEdited;

        /// <summary>
        /// Occurs when the global options have been edited.
        /// </summary>
        public event EventHandler GlobalOptionsEdited;
        private ToolStripSeparator menuSeparator;

        /// <summary>
        /// Maps each link group (a CommandParameterCollection from the watcher) to the rows where
        /// its members are drawn. A member inside collapsed rows is recorded as its outermost
        /// collapsed ancestor. The map is cleared and rebuilt by InitializeConnectedRows when a
        /// paint starts at the top of the control.
        /// </summary>
        private readonly Dictionary<CommandParameterCollection, List<Row>> _connectedRows = new Dictionary<CommandParameterCollection, List<Row>>();
        private ToolStripMenuItem menuHide;
        private ToolStripMenuItem menuUnhide;
        private ToolStripSeparator menuSeparator2;
        /// <summary>
        /// Rows whose data must be re-read once the current edit ends. UpdateRowsForParameter,
        /// LinkRowSelectionList and CompleteEditForItem add to it, and UpdateAndRefreshPrivate
        /// empties it when _update is set.
        /// </summary>
        private readonly ChangedRowCollection _rowsToUpdate = new ChangedRowCollection();
        private ToolStripMenuItem menuUndo;
        private ToolStripMenuItem menuRedo;
        private ToolStripMenuItem menuCopy;
        private ToolStripMenuItem menuPaste;
        private ToolStripSeparator menuSeparator3;
        private ToolStripMenuItem menuCut;
        private ToolStripMenuItem menuRef;
        private ToolStripMenuItem menuOcp;
        private ToolStripSeparator menuSeparatorSetpoint;
        /// <summary>
        /// Each recorded edit pushes one action here and clears _redoStack. Undo moves the action
        /// to _redoStack and Redo moves it back. The ProcedureDescription setter clears both
        /// stacks, because the actions hold commands of the tree being replaced.
        /// </summary>
        private Stack<UndoRedoAction> _undoStack = new Stack<UndoRedoAction>();
        private Stack<UndoRedoAction> _redoStack = new Stack<UndoRedoAction>();

        /// <summary>
        /// Each style array has three entries built by CreateStyles from the even, odd and selected
        /// row styles. ApplyStyle copies the first two into a cell.
        /// </summary>
        private Style[] _errorStyles;
        private Style[] _disabledStyles;
        private Style[] _signalParameterStyles;
        private Style[] _editorStyles;
        private Style[] _dynamicParameterStyles;
        private Style[] _hiddenStyles;
        /// <summary>
        /// True while rows are queued in _rowsToUpdate. UpdateAndRefreshPrivate does nothing until
        /// it is set, and resets it after the queue has been applied.
        /// </summary>
        private bool _update;

        /// <summary>
        /// The designer menu is built first, then the columns and bindings, then the link watcher.
        /// _parameterLinkWatcher stays null until InitializeParameterLinks runs, so no data source
        /// may be assigned before that.
        /// </summary>
        public ProcedureSetupControl()
        {
            InitializeComponent();

            menuEnabled.Text = Resources.Enabled;

			// The delete icon is taken by index from the shared EcoImagelist set.
			EcoImagelist ecoIL = new EcoImagelist();
            menuDelete.Image = ecoIL.Images16x16[45];
            menuDelete.Text = Resources.Delete;
	
			AllowDrop = true;
				
			EditOnKeyPress = true;
			EditOnKeyboardFocus = true;

			InitializeVirtualTree();
			InitializeParameterLinks();

			// Any profile change rebuilds every row, so OnGetCellData reapplies the hidden style
			// to items that the profile now shows or hides.
			EventHandler profileChanged = delegate { UpdateRefresh();};
			ProfileStack.Current.ProfileChanged += profileChanged;
			// A disposed editor stops following the process-wide profile stack.
			Disposed += (sender, e) => ProfileStack.Current.ProfileChanged -= profileChanged;

			// Editor is set through the type name, so it is shared by every instance: each new
			// control replaces the editor set by the one before it.
			HOptionGetSetValuesUITypeEditor.Editor =
				new OptionsAutolabControlUITypeEditor();
		}

		/// <summary>
		/// Clicking in the command column first selects the row, so a click there does not open an
		/// editor straight away. Clicks in the other columns can start editing on the first click.
		/// </summary>
		protected override void OnCellMouseDown(CellWidget sender, MouseEventArgs e)
		{
			if (sender.Column == _colProcedure) {
				SelectBeforeEdit = true;
			} else {
				SelectBeforeEdit = false;
			}
			base.OnCellMouseDown(sender, e);
		}

		/// <summary>
		/// Columns are added in display order: header, commands, parameters, links. The one row
		/// binding covers the first three; the links column is drawn entirely by its widget.
		/// </summary>
		protected virtual void InitializeVirtualTree()
		{
			SuppressBindingExceptions = false;

			// The header column cannot be resized, moved or sorted, so its width stays at what the
			// header widget draws in.
			_colHeader = new Column();
			_colHeader.Name = "header";
			_colHeader.Width = 22;
			_colHeader.Resizable = false;
            _colHeader.Movable = false;
            _colHeader.Sortable = false;
			
			Columns.Add(_colHeader);

			// The command and value columns use manual sizing so that their widths stay where the
			// user left them. DataField names the node member that the cell bindings show.
			_colProcedure = new Column();
			_colProcedure.Caption = Resources.Commands;
			_colProcedure.Name = "_colProcedure";
			_colProcedure.DataField = "_text";			
			_colProcedure.AutoSizePolicy = ColumnAutoSizePolicy.Manual;
            _colProcedure.Movable = false;
            _colProcedure.Sortable = false;
			_colProcedure.Width = 200;

			Columns.Add(_colProcedure);

			_colValues = new Column();
			_colValues.Caption = Resources.Parameters;
			_colValues.Name = "_colValues";
			_colValues.DataField = "_value";
			_colValues.AutoSizePolicy = ColumnAutoSizePolicy.Manual;
			_colValues.Width = 220;
			_colValues.Movable = false;
            _colValues.Sortable = false;

			Columns.Add(_colValues);

			// MinWidth, MaxAutoSizeWidth and Width start equal. After the first paint, MinWidth
			// and MaxAutoSizeWidth follow the link count set in PaintWidgets.
			_colLinks = new Column();
            _colLinks.Caption = Resources.Links;
            _colLinks.Name = "_colLinks";
			_colLinks.AutoSizePolicy = ColumnAutoSizePolicy.Manual;
			_colLinks.MinWidth = _colLinks.MaxAutoSizeWidth = _colLinks.Width = 60;
			_colLinks.Movable = false;
            _colLinks.Sortable = false;

			Columns.Add(_colLinks);

            // A single binding handles every row, since all rows hold ItemNodeBase nodes. The
            // text, value and header cell bindings each serve one column.
            ItemNodeBaseRowBinding rowBinding = new ItemNodeBaseRowBinding();
            rowBinding.CellBindings.Add(new ItemNodeCellBindingText(_colProcedure));
            rowBinding.CellBindings.Add(new ItemNodeCellBindingValue(_colValues));
            rowBinding.CellBindings.Add(new BindersAndWidgets.ItemNodeCellBindingHeader(_colHeader));
			RowBindings.Add(rowBinding);

			EditOnKeyboardFocus = true;

			InitializeTooltips();

            // Indices 0 to 6 follow the order in which AddIconImageList adds its images. Adding or
            // reordering entries there shifts every menu icon set here.
            var il = AddIconImageList();
            menuLink.Image = il.Images[0];
            menuUnlink.Image = il.Images[1];
            menuUndo.Image = il.Images[2];
            menuRedo.Image = il.Images[3];

            menuCut.Image = il.Images[4];
            menuCopy.Image = il.Images[5];
            menuPaste.Image = il.Images[6];

            // An empty strip takes the place of the tree's own header context menu.
            HeaderContextMenu = new ContextMenuStrip();
            MainColumn = _colProcedure;
		}

        /// <summary>
        /// Returns a new ImageList on each call, filled from a new EcoImagelist. The order of the
        /// images is the contract that InitializeVirtualTree relies on.
        /// </summary>
        public static ImageList AddIconImageList()
        {
            EcoImagelist ecoIL = new EcoImagelist();
            var il = new ImageList()
            {
                Images = {
                             ecoIL.Images16x16[8],
                             ecoIL.Images16x16[9],
                             ecoIL.Images16x16[26],
                             ecoIL.Images16x16[41],
                             ecoIL.Images16x16[42],
                             ecoIL.Images16x16[43],
                             ecoIL.Images16x16[44]
                         }
            };
            return il;
        }

        /// <summary>
        /// The container owns contextMenu, because the menu was created with it in
        /// InitializeComponent, so disposing the container disposes the menu too.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

		/// <summary>
		/// The designer calls ShouldSerialize methods by reflection. Returning false keeps the
		/// columns and row bindings built in code out of designer-generated code, so they are not
		/// created twice.
		/// </summary>
		bool ShouldSerializeColumns()
		{
			return false;
		}

		bool ShouldSerializeRowBindings()
		{
			return false;
		}

        /// <summary>
        /// Designer code. The order of AddRange is the order of the menu, and contextMenu_Opened
        /// relies on the separators sitting between groups. Only Undo and Redo get real
        /// ShortcutKeys; Cut, Copy and Paste only show key text, and those keys are handled in
        /// OnKeyDown.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuRef = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOcp = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSeparatorSetpoint = new System.Windows.Forms.ToolStripSeparator();
            this.menuEnabled = new System.Windows.Forms.ToolStripMenuItem();
            this.menuLink = new System.Windows.Forms.ToolStripMenuItem();
            this.menuUnlink = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSaveInMyCommands = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.menuCut = new System.Windows.Forms.ToolStripMenuItem();
            this.menuCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.menuPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuHide = new System.Windows.Forms.ToolStripMenuItem();
            this.menuUnhide = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuUndo = new System.Windows.Forms.ToolStripMenuItem();
            this.menuRedo = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuRef,
            this.menuOcp,
            this.menuSeparatorSetpoint,
            this.menuEnabled,
            this.menuLink,
            this.menuUnlink,
            this.menuSaveInMyCommands,
            this.menuDelete,
            this.menuSeparator,
            this.menuCut,
            this.menuCopy,
            this.menuPaste,
            this.menuSeparator2,
            this.menuHide,
            this.menuUnhide,
            this.menuSeparator3,
            this.menuUndo,
            this.menuRedo});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(201, 336);
            this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);
            this.contextMenu.Opened += new System.EventHandler(this.contextMenu_Opened);
            // 
            // menuRef
            // 
            this.menuRef.Name = "menuRef";
            this.menuRef.Size = new System.Drawing.Size(200, 22);
            this.menuRef.Text = "Versus REF";
            this.menuRef.Click += new System.EventHandler(this.menuRef_Click);
            // 
            // menuOcp
            // 
            this.menuOcp.Name = "menuOcp";
            this.menuOcp.Size = new System.Drawing.Size(200, 22);
            this.menuOcp.Text = "Versus OCP";
            this.menuOcp.Click += new System.EventHandler(this.menuOcp_Click);
            // 
            // menuSeparatorSetpoint
            // 
            this.menuSeparatorSetpoint.Name = "menuSeparatorSetpoint";
            this.menuSeparatorSetpoint.Size = new System.Drawing.Size(197, 6);
            // 
            // menuEnabled
            // 
            this.menuEnabled.Name = "menuEnabled";
            this.menuEnabled.Size = new System.Drawing.Size(200, 22);
            this.menuEnabled.Text = "Enabled";
            this.menuEnabled.Click += new System.EventHandler(this.menuEnabled_Click);
            // 
            // menuLink
            // 
            this.menuLink.Name = "menuLink";
            this.menuLink.Size = new System.Drawing.Size(200, 22);
            this.menuLink.Text = "Link";
            this.menuLink.Click += new System.EventHandler(this.menuLink_Click);
            // 
            // menuUnlink
            // 
            this.menuUnlink.Name = "menuUnlink";
            this.menuUnlink.Size = new System.Drawing.Size(200, 22);
            this.menuUnlink.Text = "Unlink";
            this.menuUnlink.Click += new System.EventHandler(this.menuUnlink_Click);
            // 
            // menuSaveInMyCommands
            // 
            this.menuSaveInMyCommands.Name = "menuSaveInMyCommands";
            this.menuSaveInMyCommands.Size = new System.Drawing.Size(200, 22);
            this.menuSaveInMyCommands.Text = "Save in \'My commands\'";
            this.menuSaveInMyCommands.Click += new System.EventHandler(this.menuSaveInMyCommands_Click);
            // 
            // menuDelete
            // 
            this.menuDelete.Name = "menuDelete";
            this.menuDelete.Size = new System.Drawing.Size(200, 22);
            this.menuDelete.Text = "Delete";
            this.menuDelete.Click += new System.EventHandler(this.menuDelete_Click);
            // 
            // menuSeparator
            // 
            this.menuSeparator.Name = "menuSeparator";
            this.menuSeparator.Size = new System.Drawing.Size(197, 6);
            // 
            // menuCut
            // 
            this.menuCut.Name = "menuCut";
            this.menuCut.ShortcutKeyDisplayString = "Ctrl+X";
            this.menuCut.Size = new System.Drawing.Size(200, 22);
            this.menuCut.Text = "Cut";
            this.menuCut.Click += new System.EventHandler(this.menuCut_Click);
            // 
            // menuCopy
            // 
            this.menuCopy.Name = "menuCopy";
            this.menuCopy.ShortcutKeyDisplayString = "Ctrl+C";
            this.menuCopy.Size = new System.Drawing.Size(200, 22);
            this.menuCopy.Text = "Copy";
            this.menuCopy.Click += new System.EventHandler(this.menuCopy_Click);
            // 
            // menuPaste
            // 
            this.menuPaste.Name = "menuPaste";
            this.menuPaste.ShortcutKeyDisplayString = "Ctrl+V";
            this.menuPaste.Size = new System.Drawing.Size(200, 22);
            this.menuPaste.Text = "Paste";
            this.menuPaste.Click += new System.EventHandler(this.menuPaste_Click);
            // 
            // menuSeparator2
            // 
            this.menuSeparator2.Name = "menuSeparator2";
            this.menuSeparator2.Size = new System.Drawing.Size(197, 6);
            // 
            // menuHide
            // 
            this.menuHide.Name = "menuHide";
            this.menuHide.Size = new System.Drawing.Size(200, 22);
            this.menuHide.Text = "Hide";
            this.menuHide.Click += new System.EventHandler(this.menuHide_Click);
            // 
            // menuUnhide
            // 
            this.menuUnhide.Name = "menuUnhide";
            this.menuUnhide.Size = new System.Drawing.Size(200, 22);
            this.menuUnhide.Text = "Unhide";
            this.menuUnhide.Click += new System.EventHandler(this.menuUnhide_Click);
            // 
            // menuSeparator3
            // 
            this.menuSeparator3.Name = "menuSeparator3";
            this.menuSeparator3.Size = new System.Drawing.Size(197, 6);
            // 
            // menuUndo
            // 
            this.menuUndo.Name = "menuUndo";
            this.menuUndo.ShortcutKeys = System.Windows.Forms.Keys.Z | System.Windows.Forms.Keys.Control;
            this.menuUndo.Size = new System.Drawing.Size(200, 22);
            this.menuUndo.Text = "Undo";
            this.menuUndo.Click += new System.EventHandler(this.menuUndo_Click);
            // 
            // menuRedo
            // 
            this.menuRedo.Name = "menuRedo";
            this.menuRedo.ShortcutKeys = System.Windows.Forms.Keys.Y | System.Windows.Forms.Keys.Control;
            this.menuRedo.Size = new System.Drawing.Size(200, 22);
            this.menuRedo.Text = "Redo";
            this.menuRedo.Click += new System.EventHandler(this.menuRedo_Click);
            // 
            // ProcedureSetupControl
            // 
            this.ContextMenuStrip = this.contextMenu;
            this.contextMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Gets a generic list of items that are selected
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public List<T> GetSelectedItems<T>()
        {
            // Each selected item is cast to ItemNodeBase and unwrapped. Only models of type T are
            // kept, in selection order, so an empty list means no selected node holds a T.
            var executed = new List<T>();
            foreach (ItemNodeBase item in SelectedItems)
            {
                if (item.Item is T)
                    executed.Add((T)item.Item);
            }
            return executed;
        }

        /// <summary>
        /// Gets the object of the selected row
        /// </summary>
        public object SelectedObject
        {
            get
            {
                // Null when no row is selected or the selected row does not hold an ItemNodeBase.
                return GetItemNodeObject(SelectedRow);
            }
        }

        bool ShouldSerializeExecCommand()
		{
			return false;
		}
		/// <summary>
		/// Reading gives null unless DataSource holds an ItemNodeBase. The setter reads value.Item,
		/// so it needs a non-null node and a watcher that already exists. Reading ExecCommand
		/// requires a node data source to be set.
		/// </summary>
		internal ItemNodeBase DataSourceItemNode
		{
			get
			{
				return DataSource as ItemNodeBase;
			}
			set
			{
				DataSource = value;
				// The watcher follows the new root, so link lookups made after this refer to the
				// newly shown command.
				_parameterLinkWatcher.ExecCommand = value.Item as IExecCommand;
			}
		}

		/// <summary>
		/// Identifies the sequence that is being displayed by this control.
		/// </summary>
		public virtual IExecCommand ExecCommand
		{
			get
			{
				return DataSourceItemNode.Item as IExecCommand;
			}
			set
			{
				// Each assignment builds a new node tree, so the row objects and ItemNodeBase
				// instances that existed before the assignment no longer back the display.
				DataSourceItemNode = ItemNodeFactory.CreateNode(value);
			}
		}

		bool ShouldSerializeProcedureDescription()
		{
			return false;
		}
		ProcedureDescription _procedureDescription;

		/// <summary>
		/// Identifies the procedure description which this control displays.
		/// </summary>
		public ProcedureDescription ProcedureDescription
		{
			// Order matters: queued row updates are applied first, then the new description is
			// chosen, then the tree is rebuilt, and the history is cleared last.
			get { return _procedureDescription; }
			set
			{
				// Queued rows belong to the current tree, so they must be applied before the data
				// source is replaced.
				if (_update)
					CompleteEdit();

				_procedureDescription = null;
				if (value != null)
				{
					// A description that the database does not hold is wrapped in a new
					// ProcedureDescription built from it. One that the database does hold is shown
					// as it is.
					if (!ProcedureDatabase.Instance.CollectionContainsValue(value))
						_procedureDescription = new ProcedureDescription(value);
					else
						_procedureDescription = value;

					// A description that was converted on load starts as changed, so it counts as
					// unsaved even before any edit.
					IsChanged = _procedureDescription.IsConverted;
				}

				if (_procedureDescription != null)
					ExecCommand = _procedureDescription.ExecCommand;
                // The undo actions hold commands of the previous tree, so they cannot be applied
                // to the new one.
                _undoStack.Clear();
                _redoStack.Clear();
                OnProcedureDescriptionChanged(EventArgs.Empty);
            }
		}

		private void OnProcedureDescriptionChanged(EventArgs e)
		{
			if (ProcedureDescriptionChanged != null)
				ProcedureDescriptionChanged(this, e);
		}

		/// <summary>
		/// Identifies whether the control is being edited
		/// </summary>
		public bool IsEditing { get; set; }

		/// <summary>
		/// Only rows that currently have a widget in the first panel are listed, which means rows
		/// that are not laid out are not found.
		/// </summary>
		private IEnumerable GetRowWidgets()
		{
			return ((PanelWidget)this.Widgets[0]).RowWidgets;
		}

		/// <summary>
		/// Linear search over the row widgets. Returns null for a row without a widget, and callers
		/// such as UpdateContextualActionsPopup check for that.
		/// </summary>
		internal RowWidget GetRowWidget(Row row)
		{
			foreach (RowWidget rowWidget in GetRowWidgets()) {
				if (rowWidget.Row.Equals(row)) {
					return rowWidget;
				}
			}
			return null;
		}

		/// <summary>
		/// Resolves the cell through this control's own row-widget search rather than the base
		/// lookup, so cells of rows without a widget give null.
		/// </summary>
		protected override CellWidget GetCellWidget(Row row, Column column)
		{
			RowWidget rowWidget = GetRowWidget(row);
			if (rowWidget != null) {
				return rowWidget.GetCellWidget(column);
			}
			return null;
		}

		internal CellWidget GetCellWidget(Row row)
		{
			return GetCellWidget(row, _colLinks);
		}

		/// <summary>
		/// Two steps: the model object is found among the nodes below the root node, then the row
		/// showing that node is found. Null if either step fails.
		/// </summary>
		internal Row FindItemRow(object item)
		{
			ItemNodeBase itemNode = FindItemNode(item);
			if (itemNode != null) {
				return FindRow(itemNode);
			}
			return null;
		}

		internal ItemNodeBase FindItemNode(object item)
		{
			return DataSourceItemNode.FindItemNode(item);
		}

		/// <summary>
		/// Asks the specified row for the item that the row is associated with.
		/// </summary>
		/// <param name="row">Specifies the row.</param>
		/// <returns>
		/// Returns the item associated with the specified row.
		/// </returns>
		private IExecCommand GetExecCommand(Row row)
		{
			return GetItem(row) as IExecCommand;
		}

		/// <summary>
		/// Null for a null row and for rows whose item is not an ItemNodeBase. The typed helpers
		/// below rely on this and return null through their as casts.
		/// </summary>
		private Object GetItem(Row row)
		{
			if (row != null && row.Item is ItemNodeBase) {
				return ((ItemNodeBase) row.Item).Item;
			}
			return null;
		}

		private ItemNodeBase GetItemNode(Row row)
		{
			if (row == null) {
				return null;
			}
			return row.Item as ItemNodeBase;
		}

		/// <summary>
		/// Gives the same unwrapped object as GetItem, reached through GetItemNode.
		/// </summary>
		private Object GetItemNodeObject(Row row)
		{
			ItemNodeBase  inb =GetItemNode(row);
            if (inb == null)
            {
                return null;
            }
            return inb.Item;
		}

        public IExecCommand GetItemNodeExecCommand(Row row)
        {
            return GetItemNodeObject(row) as IExecCommand;
        }

        public ICommandParameter GetItemNodeCommandParameter(Row row)
        {
            return GetItemNodeObject(row) as ICommandParameter;
        }

        private ExtendedSequence GetExtendedSequence(Row row)
        {
            return GetItem(row) as ExtendedSequence;
        }

		private HOption GetOption(Row row)
		{
			return GetItem(row) as HOption;
		}

		private HOptionCollection GetOptionCollection(Row row)
		{
			return GetItem(row) as HOptionCollection;
		}

		private IOptionSupport GetIOptionSupport(Row row)
		{
			return GetExecCommand(row) as IOptionSupport;
		}


        /// <summary>
        /// Rows means a Row[] dragged inside a tree. Item means an object wrapped in a
        /// DragDropDataportal, dropped from elsewhere.
        /// </summary>
        enum TypeOfDraggedItems
        {
            Rows,
            Item,
            Unknown
        }
		/// <summary>
		/// The sort order depends on where the rows land. Each dragged command is inserted at one
		/// fixed index, so it must be processed in the order that leaves the original order intact.
		/// </summary>
		private Row[] GetDraggedRows(IDataObject data, RowDropLocation dropLocation = 0)
		{
			var draggedRows = (Row[])data.GetData(typeof(Row[]));

			// Below: every command is inserted right after the target, so the one lowest in the
			// tree goes first. Example: A at row 3 and B at row 5 dropped below X are handled B
			// then A, giving X, A, B. Above and OnParent keep ascending order, because an insert
			// above the target pushes it down and an append adds at the end.
			if (dropLocation == RowDropLocation.Below) {
				draggedRows =
					draggedRows.OrderByDescending(row => row.RowIndex).ToArray();
			} else {
				draggedRows =
					draggedRows.OrderBy(row => row.RowIndex).ToArray();
			}

			// A row whose parent row is also dragged is left out, because moving or copying the
			// parent already carries it along.
			draggedRows = draggedRows.Where(row => !draggedRows.Contains(row.ParentRow)).ToArray();

			return draggedRows;
		}

		/// <summary>
		/// Unwraps the object carried by a DragDropDataportal. Callers only reach here after
		/// GetTypeOfDraggedItems has found that format.
		/// </summary>
		private Object GetDraggedItem(IDataObject data)
		{
			return ((DragDropDataportal)data.GetData(typeof(DragDropDataportal))).DataObject;
		}

		private IList GetItemsOfType(IList list, Type type)
		{
			List<object> itemsOfType = new List<object>();
			foreach (Object obj in list) {
				if (type.IsInstanceOfType(obj)) {
					itemsOfType.Add(obj);
				}
			}
			return itemsOfType;
		}

		/// <summary>
		/// A null entry is kept for each row without a model, so the list has exactly one entry per
		/// dragged row.
		/// </summary>
		private IList GetItems(Row[] rows)
		{
			List<object> items = new List<object>();
			foreach (Row row in rows) {
				items.Add(GetItem(row));
			}
			return items;
		}

		/// <summary>
		/// Row[] is checked first, so data that carries both formats is handled as an internal row
		/// drag.
		/// </summary>
		private TypeOfDraggedItems GetTypeOfDraggedItems(IDataObject data)
		{
			if (data.GetDataPresent(typeof(Row[]))) {
				return TypeOfDraggedItems.Rows;
			}
			if (data.GetDataPresent(typeof(DragDropDataportal))) {
				return TypeOfDraggedItems.Item;
			}
			return TypeOfDraggedItems.Unknown;
		}

		/// <summary>
		/// Commands that are IExecCommand are judged by their runtime type, and the others by their
		/// qualified type name.
		/// </summary>
		private bool IsHOption(ICommand command)
		{
			if (command == null) {
				return false;
			}
			if (command is IExecCommand) {
				return IsHOption((IExecCommand) command);
			}
			// A command that is not an IExecCommand counts as an option when its type name lies in
			// the Renteria options namespace.
			if (command.FullyQualifiedName.IndexOf("LanvaVan.Renteria.Options") >= 0) {
				return true;
			}
			return false;
		}

		private bool IsHOption(IExecCommand execCommand)
		{
			if (execCommand != null && execCommand is HOption) {
				return true;
			}
			return false;
		}


		/// <summary>
		/// The value column gets an editor widget, the links column draws link lines, the header
		/// column gets the header widget, and the command column uses the plain widget.
		/// </summary>
		protected override CellWidget CreateCellWidget(RowWidget rowWidget, Column column)
		{
			if (column.Equals(_colValues)) {
				return new EditorCellWidget(rowWidget, column);
			}


			if (column.Equals(_colLinks)) {
				return new LinkLineCellWidget(rowWidget, column);
			}

			if (column == _colHeader)
			{
				return new BindersAndWidgets.HeaderCellWidget(rowWidget, column);
			}
				
			return new CellWidget(rowWidget, column);
		}

		/// <summary>
		/// Rows for an ExtendedSequenceNode are NonCollapsableRow instances; every other item gets
		/// the base row.
		/// </summary>
		protected override Row CreateRow(Object item, Row parentRow, int childIndex, int rowIndex)
		{
			if (item is ExtendedSequenceNode) {
				return new NonCollapsableRow(this, item, parentRow, childIndex, rowIndex);
			}
			return base.CreateRow(item, parentRow, childIndex, rowIndex);
		}

		/// <summary>
		/// Timing nodes get their own row widget; all other rows use the base one.
		/// </summary>
		protected override RowWidget CreateRowWidget(PanelWidget panelWidget, Row row)
		{
			if (row.Item is TimingNode)
			{
				return new TimingNodeRowWidget(panelWidget, row);
			}
			return base.CreateRowWidget(panelWidget, row);
		}

        /// <summary>
        /// Handled keys still go on to base.OnKeyDown at the end. The keyboard link and unlink
        /// paths pass true for showing message boxes, so the user is told why they fail, while the
        /// context menu checks them silently.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                DeleteSelectedRows();
                IsChanged = true;
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                // Escape is only consumed when a popup was created and was open, so otherwise it
                // reaches the tree as usual.
                if (_popupWindow != null && HidePopup())
                {
                    e.SuppressKeyPress = true;
                }
            }
            else if (e.Modifiers == Keys.Control)
            {
                if (e.KeyCode == Keys.L)
                {
                    // Ctrl+L and Ctrl+U do the same as the Link and Unlink menu items.
                    LinkSelectedRows();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.U)
                {
                    UnlinkSelectedRows();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.R)
                {
                    // Ctrl+R rebuilds the children of the selected row, so a row must be selected.
                    SelectedRow.UpdateChildren(true, true);
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.X)
                {
                    Cut();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.C)
                {
                    Copy();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.V)
                {
                    Paste();
                    e.Handled = true;
                }
            }
            else if (e.Modifiers == Keys.Shift && e.KeyCode == Keys.F9 && SelectedRow != null)
            {
                // Shift+F9 opens a QuickWatch window on the selected row's node, titled with the
                // node's text.
                var qw = new QuickWatch() { DataSource = SelectedRow.Item, Text = SelectedRow.Item.ToString() };
                qw.Show();
            }

            base.OnKeyDown(e);
        }

		/// <summary>
		/// Only commands with a parent can be deleted. The root command, option rows, parameter
		/// rows and a null row all give false.
		/// </summary>
		private bool CanBeDeleted(Row row)
		{
			var command = GetItem(row) as IExecCommand;
		    return command != null && command.Parent != null;
		}

		/// <summary>
		/// Removes the selected commands from the model, rebuilds the affected parents and then
		/// picks a nearby row to select. IsChanged is left to the callers.
		/// </summary>
		private void DeleteSelectedRows()
		{
			if (SelectedRows.Count == 0)
				return;

            // Only rows of command nodes whose command has a parent are recorded for undo. If the
            // selection holds none, the method returns before removing anything, even when option
            // rows are selected.
            var deletedCommands = from Row row in SelectedRows
                                  select new { row = row, node = row.Item as ExecCommandNode } into c
                                  where c.node != null && c.node.ExecCommand != null && c.node.ExecCommand.Parent != null
                                  select c.node.ExecCommand;

		    if (   deletedCommands.Count() == 0)
			{
				return;
			}
            if (deletedCommands.Count() > 0)
            {
                _undoStack.Push(new UndoRedoDelete(deletedCommands));
                _redoStack.Clear();
            }

        	var rows = new ChangedRowCollection();

			// Remembers the parent and child index of the first removed row, which decide the
			// selection afterwards.
			Row nextSelectedRow = null;
			int nextSelectedChildIndex = -1;

			// A row that has a selected ancestor is skipped, because removing the ancestor already
			// removes it.
			foreach (Row row in SelectedRows) {
				Row parentRow = row.ParentRow;
				bool alreadyDeletedByParent = false;
				
				while (parentRow !=null) {
					if (SelectedRows.Contains(parentRow)) {
						alreadyDeletedByParent = true;						
						break;
					}
					parentRow = parentRow.ParentRow;
				}

				if (!alreadyDeletedByParent) {
					if (nextSelectedRow == null) {
						nextSelectedRow = row.ParentRow;
						nextSelectedChildIndex = row.ChildIndex;
					}
					// RemoveItem returns the parent row. The collection gathers these so that each
					// parent can be rebuilt afterwards.
					rows.Add(RemoveItem(row));
				}
			}
			rows.UpdateChildren(true, false);
			// No parent recorded selects the first row. An empty parent selects the parent itself.
			// Otherwise the same index is used if it still exists, which is now the next sibling,
			// or else the last child. Example: removing child 2 of three leaves two children; 2 is
			// out of range, so child 1 is selected.
			if (nextSelectedRow == null) {
				SelectedRow = GetRow(0);
			} else if (nextSelectedRow.ChildItems.Count == 0){
				SelectedRow = nextSelectedRow;
			} else if (nextSelectedRow.ChildItems.Count > nextSelectedChildIndex) {
				SelectedRow = nextSelectedRow.ChildRowByIndex(nextSelectedChildIndex);
			} else {
				SelectedRow = nextSelectedRow.ChildRowByIndex(nextSelectedRow.ChildItems.Count - 1);
			}
		}

		/// <summary>
		/// Parameter rows, list-end markers and timing rows cannot be picked up. Every other row is
		/// left to the base rules.
		/// </summary>
		protected override bool AllowRowDrag(Row row)
		{
			if (row.Item is CommandParameterNode) {
				return false;
			}
			if (row.Item is ListEndNode) {
				return false;
			}
			if (row.Item is TimingNode)
			{
				return false;
			}
			return base.AllowRowDrag(row);
		}

		/// <summary>
		/// Each kind of drag has its own location rules. Unknown data falls back to the base tree.
		/// </summary>
		protected override RowDropLocation AllowedRowDropLocations(Row row, IDataObject data)
		{
			switch (GetTypeOfDraggedItems(data)) {
				case TypeOfDraggedItems.Item:
					return DragDrop_GetAllowedDropLocationsItem(GetDraggedItem(data), row);
				case TypeOfDraggedItems.Rows:
					return DragDrop_GetAllowedDropLocationsRows(GetDraggedRows(data), row);
			}
			return base.AllowedRowDropLocations(row, data);
		}

		/// <summary>
		/// _lastInsertedCommands is emptied first, so that the undo entry for an item drop lists
		/// only the commands added by this drop.
		/// </summary>
		protected override void OnRowDrop(Row row, RowDropLocation dropLocation,
			IDataObject data, DragDropEffects dropEffect)
		{
			_lastInsertedCommands.Clear();
			try {
				switch (GetTypeOfDraggedItems(data)) {
					case TypeOfDraggedItems.Rows:
						DragDrop_DropRows(row, dropLocation, data, dropEffect);
						break;
					case TypeOfDraggedItems.Item:
						DragDrop_DropItem(row, dropLocation, data, dropEffect);
						break;
				}
			} catch (Exception ex) {
				// Any failure during a drop is shown in an error box and is not raised to the
				// drag-and-drop caller.
				LanvaVan.Utils.ErrorBox.Show("ProcedureSetupControl.OnRowDrop", ex);
			}
		}

		/// <summary>
		/// External items take whatever effect their source allows. Row drags go through the base
		/// handling.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			if (GetTypeOfDraggedItems(drgevent.Data) == TypeOfDraggedItems.Item) {
				drgevent.Effect = drgevent.AllowedEffect;
				return;
			}
			base.OnDragEnter(drgevent);
		}

		/// <summary>
		/// External items are always copied in. Row drags are moved unless Control is held; see
		/// DragDrop_DropEffectDraggedRows.
		/// </summary>
		protected override DragDropEffects RowDropEffect(Row row, RowDropLocation dropLocation, IDataObject data)
		{
			if (dropLocation == RowDropLocation.None) {
				return DragDropEffects.None;
			}
			switch (GetTypeOfDraggedItems(data)) {
				case TypeOfDraggedItems.Rows:
					return DragDrop_DropEffectDraggedRows(row, dropLocation, data);
				case TypeOfDraggedItems.Item:
					return DragDropEffects.Copy;
			}
			return DragDropEffects.None;
		}

		/// <summary>
		/// Starts from all three locations and narrows them for each row with a bitwise AND, so the
		/// result is what every dragged row allows. Example: one row allowing OnParent and another
		/// allowing all three gives OnParent. Dropping on a dragged row, on its descendant, or
		/// dragging option-list or property rows allows nothing.
		/// </summary>
		private RowDropLocation DragDrop_GetAllowedDropLocationsRows(Row[] rows, Row droppedOnRow)
		{
			RowDropLocation dropLocation = RowDropLocation.OnParent | RowDropLocation.Above | RowDropLocation.Below;
			foreach (Row row in rows) {
				if (droppedOnRow.Equals(row)) {
					return 0;
				}
				if (droppedOnRow.IsDescendant(row)) {
					return 0;
				}
				if (row.Item is OptionListNode) {
					return 0;
				}
			    if (row.Item is PropertyDescriptorNode)
			    {
			        return 0;
			    }
				Object item = GetItem(row);
				if (item != null) {
					dropLocation &= DragDrop_GetAllowedDropLocationsItem(item, droppedOnRow);
				}
			}
			return dropLocation;
		}


        /// <summary>
        /// Nothing can be dropped onto parameter or property rows. Procedure descriptions have
        /// their own rules, and anything else is treated as a command; an item that is not a
        /// command gives 0.
        /// </summary>
        private RowDropLocation DragDrop_GetAllowedDropLocationsItem(Object sourceItem, Row droppedOnRow)
        {
            if (droppedOnRow.Item is CommandParameterNode || droppedOnRow.Item is PropertyDescriptorNode)
            {
                return 0;
            }
            if (sourceItem is ProcedureDescription)
            {
                return DragDrop_GetAllowedDropLocationsProcedureDescription(GetItem(droppedOnRow));
            }
            return DragDrop_GetAllowedDropLocationsHostCommands(sourceItem as IExecCommand, droppedOnRow);
        }

		/// <summary>
		/// An empty control accepts a description anywhere. On a loaded one, a drop onto the root
		/// command goes into it, and a drop onto a direct child of the root goes above that child.
		/// Deeper rows accept nothing.
		/// </summary>
		private RowDropLocation DragDrop_GetAllowedDropLocationsProcedureDescription(Object droppedOnItem)
		{
			if (DataSource == null) {
				return RowDropLocation.OnParent;
			}
			if (ExecCommand.Equals(droppedOnItem)) {
				return RowDropLocation.OnParent;
			}
			var command = droppedOnItem as IExecCommand;
		    if (command != null && command.Parent.Equals(ExecCommand)) {
				return RowDropLocation.Above;
			}
			return 0;
		}

        /// <summary>
        /// Checks if the given sequence is a subsequence of the given list.
        /// 
        /// The objects of the list are compared to the types in the sequence.
        /// For each match, the type is removed from the sequence.
        /// If the entire sequence can be distilled from the list the list contains
        /// the sequence.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="sequence"></param>
        /// <returns></returns>
        private bool ContainsSequence(List<IExecCommand> list, List<Type> sequence)
        {
            // Walks the commands in order. A command whose type equals the first remaining type,
            // or derives from it, removes that type, and true is returned once none are left. The
            // caller's type list is changed. Example: commands A, B, C with types A, C gives true.
            // An empty type list makes sequence[0] throw as soon as the command list has an
            // element.
            foreach (var cmd in list)
            {
                if (cmd.GetType().Equals(sequence[0]) || cmd.GetType().IsSubclassOf(sequence[0]))
                {
                    sequence.RemoveAt(0);
                    if (sequence.Count == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

		/// <summary>
		/// Collects, for every command without child commands, the chain of commands
		/// from the root down to that command.
		/// </summary>
		/// <param name="sequences">receives the collected chains</param>
		/// <param name="command">is the command to start from, potentially with children</param>
		private void BuildFlatSequences(List<List<IExecCommand>> sequences, IExecCommand command)
		{
			// Recurses depth-first over the children. Only commands without children add a chain,
			// built by walking Parent links up to the top and inserting each parent in front.
			// Example: root R holding S holding leaf L adds R, S, L. Because the walk follows
			// Parent, chains start at the true root even when the method is called on a subtree.
			if (command == null)
			{
				return;
			}

			if (command.Commands.Count == 0)
			{
				var chain = new List<IExecCommand>();
				chain.Add(command);

				while (chain[0].Parent != null)
				{
					chain.Insert(0, chain[0].Parent);
				}
				if (chain.Count > 0)
				{
					sequences.Add(chain);
				}
			}

			foreach (IExecCommand child in command.Commands)
			{
				BuildFlatSequences(sequences, child);
			}
		}

        /// <summary>
        /// Determines what rows may be dropped onto the specified item.
        /// </summary>
        /// <param name="command"></param>
        /// <param name="droppedOnItem"></param>
        /// <returns></returns>
        private RowDropLocation DragDrop_GetAllowedDropLocationsHostCommands(IExecCommand command, Row droppedOnItem)
        {
            // Options, HEISampler commands, a null dragged command and targets that are not
            // commands are refused. A list-end row only accepts a drop into its list; any other
            // command row also accepts drops above and below it.
            var droppedOnCommand = GetItem(droppedOnItem) as IExecCommand;
            
            if (
                command == null
                || command is HOption
                || command is HEISampler
                || droppedOnCommand == null)
            {
                return 0;
            }
                
            var rdl = RowDropLocation.OnParent;            
            // List-end rows mark the end of a command list and have no siblings after them, so
            // only OnParent is offered there.
            if ( !(droppedOnItem.Item is ListEndNode)  )
            {
                rdl |= RowDropLocation.Above | RowDropLocation.Below;
            }

            return rdl;
        }


		private DragDropEffects DragDrop_DropEffectDraggedRows(Row row, RowDropLocation dropLocation, IDataObject data)
		{
			Row[] rows = GetDraggedRows(data);
			if (DragDrop_GetAllowedDropLocationsRows(rows, row) == 0) {
				return DragDropEffects.None;
			}
			// Equals needs exactly Control; Control held together with Shift still moves.
			if (Control.ModifierKeys.Equals(Keys.Control)) {
				return DragDropEffects.Copy;
			}
			return DragDropEffects.Move;
		}

		/// <summary>
		/// Rows are fetched in the order that matches the drop location, then handed over as model
		/// objects.
		/// </summary>
		private void DragDrop_DropRows(Row row, RowDropLocation dropLocation, IDataObject data, DragDropEffects dropEffect)
		{
			Row[] rows = GetDraggedRows(data, dropLocation);
			if (rows == null) {
				base.OnRowDrop(row, dropLocation, data, dropEffect);
				return;
			}
			IList items = GetItems(rows);
			if (items.Count == 0) {
				return;
			}
			DragDrop_DropItems(rows, row, dropLocation, data, dropEffect, items);
		}

		/// <summary>
		/// The owner of an option row is the model of its parent row: either an option collection
		/// or a command that supports options. Null otherwise.
		/// </summary>
		private Object Option_GetParentOfOption(Row row)
		{
			Row parentRow = row.ParentRow;
          
			HOptionCollection oc;
			if ((oc = GetOptionCollection(parentRow)) != null) {
				return oc;
			}

		    IOptionSupport ios;
		    if ((ios = GetIOptionSupport(parentRow)) != null)
		    {
		        return ios;
		    }

		    return null;
		}


		/// <summary>
		/// Takes the option out of its owner: a collection removes it, and an IOptionSupport owner
		/// has its option set to null. If the owner is an ExtendedSequence, its remaining options
		/// are applied again as global options. Returns the parent row so that it can be rebuilt.
		/// </summary>
		private Row RemoveOption(Row row)
		{
			HOption option = GetOption(row);
			Row parentRow = row.ParentRow;
			Object parentOfOption = Option_GetParentOfOption(row);
			if (parentOfOption is HOptionCollection) {
				((HOptionCollection) parentOfOption).Remove(option);
			}
		    if (parentOfOption is IOptionSupport) {
				((IOptionSupport) parentOfOption).SetOption(null);
			}
			ExtendedSequence extendedSequence = parentOfOption as ExtendedSequence;
			if (extendedSequence != null) {
				CommandModelRenteria.SetGlobalOptions(extendedSequence, extendedSequence.Options);
			}
			return parentRow;
		}


		/// <summary>
		/// A command without a parent, such as the root, stays in place.
		/// </summary>
		private void RemoveCommand(IExecCommand command)
		{
			if (command == null) {
				return;
			}

			IExecCommand parent = command.Parent;
			if (parent != null) {
				parent.Commands.Remove(command);
			}
		}

		private Row RemoveCommand(Row row)
		{
			IExecCommand command = GetExecCommand(row);
			RemoveCommand(command);
			return row.ParentRow;
		}

		/// <summary>
		/// Options go through RemoveOption and commands through RemoveCommand. Returns the parent
		/// row for rebuilding, or null when the row has no model.
		/// </summary>
		private Row RemoveItem(Row row)
		{
			Object item = GetItem(row);
			if (item == null) {
				return null;
			}
			if (IsHOption(item as IExecCommand)) {
				return RemoveOption(row);
			}
			RemoveCommand(item as IExecCommand);
			return row.ParentRow;
		}


		/// <summary>
		/// Handles an external drop. A null row back from the inner drop means it was refused or
		/// cancelled, so nothing is marked changed. Otherwise the tree is rebuilt, the receiving
		/// row is expanded, and an undo entry lists whatever OnExecCommandAdded collected.
		/// </summary>
		private void DragDrop_DropItem(Row row, RowDropLocation dropLocation, IDataObject data, DragDropEffects dropEffect)
		{
			Object draggedItem = GetDraggedItem(data);
			Row rowToExpand = DragDrop_DropItem(draggedItem, row, dropLocation);
			if (rowToExpand == null) {
				return ;
			}

			IsChanged = true;
			UpdateRefresh();
			rowToExpand.Expanded = true;

			// A receiving row without a parent is the root, and its data is re-read explicitly
			// after the rebuild.
			if (rowToExpand.ParentRow == null) {
				UpdateRowData(rowToExpand);
			}

		    // A dropped sequence is expanded as well, so its steps are visible at once.
		    var sequence = draggedItem as IExecSequence;
            if (sequence != null)
			{
                if ((row = FindItemRow(sequence)) != null)
                {
                    row.Expand();
                }
            }
		    if (_lastInsertedCommands.Count > 0)
		    {
		        _undoStack.Push(new UndoRedoInsert(_lastInsertedCommands));
		        _redoStack.Clear();
            }
		}

		/// <summary>
		/// For a move, the commands are first removed from their old places and the same objects
		/// are inserted again; UndoRedoMove is given them before removal and again through After
		/// once they are placed. For a copy, each command is cloned with ExecCommandBase.Clone and
		/// the clones are inserted and recorded as an insert.
		/// </summary>
		private void DragDrop_DropItems(Row[] droppedRows, Row droppedOnRow, RowDropLocation dropLocation, IDataObject data, DragDropEffects dropEffect, IList droppedItems)
		{
			var rows = new ChangedRowCollection();
            UndoRedoMove undoRedoMove = null;

		    // Removal must happen before insertion; otherwise each moved command would sit in both
		    // its old and its new parent.
		    if (dropEffect.Equals(DragDropEffects.Move))
			{
                undoRedoMove = new UndoRedoMove( droppedItems.OfType<IExecCommand>() );
                foreach (Row row in droppedRows)
				{
					rows.Add(RemoveItem(row));
				}
			}
			else if (dropEffect.Equals(DragDropEffects.Copy))
			{
			    // Clones are dropped instead of the originals, so the source commands stay where
			    // they are.
			    var list = new List<IExecCommand>();
			    foreach (IExecCommand c in droppedItems)
			    {
			        list.Add(LanvaVan.Utils.Sequencer.ExecCommandBase.Clone(c));
			    }
			    droppedItems = list;
			}

			foreach (IExecCommand item in droppedItems) {
				if (DragDrop_DropItem(item, droppedOnRow, dropLocation) != null) {
					IsChanged = true;
				}
			}
			UpdateRefresh();
            // Copy records the inserted clones. Move records the before-and-after positions of the
            // moved commands.
            if (dropEffect == DragDropEffects.Copy)
            {
                _undoStack.Push(new UndoRedoInsert(droppedItems.OfType<IExecCommand>()));
                _redoStack.Clear();
            }
            else if (undoRedoMove != null)
            {
                undoRedoMove.After(droppedItems.OfType<IExecCommand>());
                _undoStack.Push(undoRedoMove);
                _redoStack.Clear();
            }
        }



		/// <summary>
		/// Descriptions are wrapped into a new sequence; any other object is dropped as a command,
		/// and a null command is refused there.
		/// </summary>
		private Row DragDrop_DropItem(Object droppedItem, Row droppedOnRow, RowDropLocation dropLocation)
		{
			if (droppedItem is ProcedureDescription) {
				return DragDrop_DropProcedureDescription((ProcedureDescription)droppedItem, droppedOnRow, dropLocation);
			}
			return DragDrop_DropHostCommand(droppedItem as IExecCommand, droppedOnRow, dropLocation);
		}

		/// <summary>
		/// Raises the OnProcedureDescriptionLoad event.
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void OnProcedureDescriptionLoad(EventArgs e)
		{
			EventHandler handler = this.ProcedureDescriptionLoad;
			if (handler != null) {
				handler(this, e);
			}
		}

		/// <summary>
		/// Raises the OnProcedureDescriptionLoaded event.
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void OnProcedureDescriptionLoaded(EventArgs e)
		{
			EventHandler handler = this.ProcedureDescriptionLoaded;
			if (handler != null) {
				handler(this, e);
			}
		}

		/// <summary>
		/// Filled by OnExecCommandAdded and emptied at the start of each OnRowDrop.
		/// DragDrop_DropItem builds the undo entry for an external drop from it.
		/// </summary>
		private List<IExecCommand> _lastInsertedCommands = new List<IExecCommand>();
		private bool _isChanged;
		/// <summary>
		/// Set to true by edits in this control. The ProcedureDescription setter assigns it from
		/// IsConverted.
		/// </summary>
		public bool IsChanged
		{
			get { return _isChanged; }
			set { _isChanged = value; } 
		}

        /// <summary>
        /// Executed when a ProcedureDescription is dropped on the control. 
        /// </summary>
        /// <param name="droppedOnRow">the row that is droppedOn</param>
        /// <param name="dropLocation">the location on the row that is dropped on</param>
        /// <returns></returns>
        private Row DragDrop_DropProcedureDescription(ProcedureDescription pd, Row droppedOnRow, RowDropLocation dropLocation)
        {
            // Accepted targets are a list-end row, the root command row and a direct child of the
            // root; any other row returns null without changing anything.
            IExecCommand droppedOnCommand = GetItem(droppedOnRow) as IExecCommand;

            bool isListEndNode = droppedOnRow.Item is ListEndNode;
            bool isDroppedOnMySelf = droppedOnCommand != null && droppedOnCommand.Equals(ExecCommand);
            bool isDroppedOnParentOfMySelf = 
                droppedOnCommand != null
                && droppedOnCommand.Parent != null
                && droppedOnCommand.Parent.Equals(ExecCommand);

            if (!(isListEndNode || isDroppedOnMySelf || isDroppedOnParentOfMySelf))
            {
                return null;
            }

            // Dropping the control's own saved description loads it again from its file, so the
            // inserted steps come from that file and not from the tree being edited.
            if ( pd == this.ProcedureDescription && !String.IsNullOrEmpty(pd.FileName) )
            {
                pd = ProcedureDescription.Load(pd.FileName, true, ProcedureDatabase.Instance.ConvertMethod, null);                
            }

			// The clone must be an ExtendedSequence, and the control must be showing a command;
			// otherwise the drop is refused.
			ExtendedSequence seq =  ExecCommandBase.Clone(pd.ExecCommand) as ExtendedSequence;
			if ( ExecCommand == null ||  seq == null ) {
				return null;
			}

			//convert the selected command to a command sequence
            var sequence = new ExecCommandSequence(seq.Commands);
			// The cloned steps are placed in a plain ExecCommandSequence that takes its text and
			// general settings table from the source. Its command list is given the new sequence
			// as parent.
			sequence.Commands.Parent = sequence;
			sequence.Text = seq.Text;
			sequence.GeneralSettingsTable = seq.GeneralSettingsTable;

            // Cancel refuses the drop. Yes clears the global-sampler and global-option flags on
            // every command collected from the new sequence. No keeps the flags as they were.
            var result = MessageBox.Show(string.Format(Resources.ProcedureDropText, sequence.Text),
                                         Resources.ProcedureDropTitle,
                                         MessageBoxButtons.YesNoCancel);

            if (result != DialogResult.Cancel)
            {
                if (result == DialogResult.Yes)
                {
                    foreach (var sampling in CommandModel.CollectCommands<IGlobalSamplerSupport>(sequence))
                    {
                        sampling.IsGlobalSampler = false;
                    }
                    foreach (var optionSupport in CommandModel.CollectCommands<IOptionSupport>(sequence))
                    {
                        optionSupport.IsGlobalOption = false;
                    }
                }
            }
            else
            {
                return null;
            }
            
            // Drops onto the root or a list end append the sequence; drops onto a child insert it
            // just before that child.
            if (isDroppedOnMySelf || isListEndNode)
            {
                //drop into me or below the list
                ExecCommand.Commands.Add(sequence);
            }
            else
            {                
                //Insert above the dropped on command
                ExecCommand.Commands.Insert(ExecCommand.Commands.IndexOf(droppedOnCommand), sequence);
            }

            // Only the wrapper sequence is reported as added, so the undo entry and the global
            // settings cover it as a whole.
            OnExecCommandAdded(sequence);
            OnProcedureDescriptionChanged(EventArgs.Empty);

            // The returned row is expanded by the caller: the target row when the drop went onto
            // the root, otherwise the target's parent.
            if (isDroppedOnMySelf && !isListEndNode)
            {
                // I want to expand the command that I dropped the procedure on. 
                return droppedOnRow;
            }
            return droppedOnRow.ParentRow;
        }

		/// <summary>
		/// Executed when a IExecCommand is dropped on the control.
		/// </summary>
		/// <param name="droppedOnRow">The row that is dropped on</param>
		/// <param name="dropLocation">the location on the row that is dropped on</param>
		/// <returns></returns>
		private Row DragDrop_DropHostCommand(IExecCommand hostCommand, Row droppedOnRow, RowDropLocation dropLocation)
		{
			// The index in the parent list where the dragged items
			// must be inserted.
			int insertIndex = -1;
			// Above or Below a command that has a parent turns the parent into the receiving
			// command and computes the index: the target's own index for Above, one more for
			// Below. Example: Below the child at index 2 inserts at 3. OnParent, or any drop on
			// the root, leaves the index at -1, which appends.
			IExecCommand hostForDroppedCommand = GetItem(droppedOnRow) as IExecCommand;
            if (hostCommand == null || hostForDroppedCommand == null) return null;
            
            if (hostForDroppedCommand.Parent != null)
            {
                if (dropLocation == RowDropLocation.Below || dropLocation == RowDropLocation.Above)
                {
                    insertIndex = hostForDroppedCommand.Parent.Commands.IndexOf(hostForDroppedCommand);
                    if (dropLocation == RowDropLocation.Below)
                    {
                        // Must place the item in the parent below the droppedOnItem. 
                        insertIndex += 1;
                    }
                    // If the droppedOnRow is below the host of it, the host must
                    // become the droppedOnRow.
                    hostForDroppedCommand = hostForDroppedCommand.Parent;
                }
            }
			
			if (insertIndex >= 0) {
                // A command with ViewDataID "ExecCommandSequenceUnpack" is not inserted itself.
                // Its child commands are inserted or appended in its place, and each of them is
                // reported as added.
                if (hostCommand.ViewDataID == "ExecCommandSequenceUnpack")
                {
                    hostForDroppedCommand.Commands.InsertRange(insertIndex, hostCommand.Commands);
                }
                else
                {
                    hostForDroppedCommand.Commands.Insert(insertIndex, hostCommand);
                }
			} else if (hostCommand.ViewDataID == "ExecCommandSequenceUnpack") {
                hostForDroppedCommand.Commands.AddRange(hostCommand.Commands);                
            } else {
				hostForDroppedCommand.Commands.Add(hostCommand);
			}

            if (hostCommand.ViewDataID == "ExecCommandSequenceUnpack")
            {
                hostCommand.Commands.OfType<IExecCommand>().ToList().ForEach(delegate(IExecCommand command) { OnExecCommandAdded(command); });
            }
            else
            {
                OnExecCommandAdded(hostCommand);
            }
            // Returns the row of the receiving command so the caller can expand it; null if that
            // command has no row.
            return FindItemRow(hostForDroppedCommand);
		}

		/// <summary>
		/// Null when there is no description or its root is not an ExtendedSequence.
		/// </summary>
		private ExtendedSequence GetExtendedSequence()
		{
			if (ProcedureDescription != null) {
				return ProcedureDescription.ExecCommand as ExtendedSequence;
			}
			return null;
		}

		/// <summary>
		/// Records the command for the undo entry, applies the root sequence's global sampler and
		/// options, then links parameters that name an AutoLink signal. Uses GetExtendedSequence
		/// directly, so a description with an ExtendedSequence root must be loaded.
		/// </summary>
		public void OnExecCommandAdded(IExecCommand execCommand)
		{
			_lastInsertedCommands.Add(execCommand);
			CommandModelRenteria.SetGlobalSampler(execCommand, GetExtendedSequence().Sampler);
			CommandModelRenteria.SetGlobalOptions(execCommand, GetExtendedSequence().Options);

			// Keyed by the signal found in the parent, with the new command's parameter as value;
			// the links are made only after every parameter has been examined.
			var autoLinkDictionary = new Dictionary<ICommandParameter, ICommandParameter>();

			// Auto-linking needs the command and its parent both to have parameter lists;
			// otherwise only the global settings are applied.
			if (execCommand != null && execCommand.CommandParameters13 != null && execCommand.Parent != null && execCommand.Parent.CommandParameters13 != null) {
				foreach (ICommandParameter cp in execCommand.CommandParameters13) {
			    
					// Only parameters that have an AutoLink name, are not yet a key, and for which
					// FindAllReferencingCommandParameters finds exactly one entry are linked.
					if (cp != null && cp.AutoLink != null && !autoLinkDictionary.ContainsKey(cp) && CommandModel.FindAllReferencingCommandParameters(execCommand, cp).Count == 1) {
                                          
						IExecCommand obj = execCommand.Parent;
						var signal = obj.CommandParameters13.FindSignal(cp.AutoLink);

						// A windowed signal is followed back through SourceParameter until a
						// non-windowed one is reached, and obj becomes the owner of each source in
						// turn. A missing source ends the loop with signal null.
						while (signal is WindowedSignalCommandParameter) {
							signal = ((WindowedSignalCommandParameter)signal).SourceParameter;
							if (signal != null) {
								obj = signal.Parent;
							}
						}

                        // When the source signal belongs to a SignalBuilderCommand, any
                        // FHCyclicVoltammetry2 among its providers becomes obj; with several, the
                        // last one wins.
                        if (signal != null && signal.Parent is SignalBuilderCommand) {
                            var sbc = (SignalBuilderCommand)signal.Parent;
                            foreach (var p in sbc.Providers) {
                                if (p is FHCyclicVoltammetry2)
                                {
                                    obj = (FHCyclicVoltammetry2)p;
                                }
                            }
                        }

						// obj only feeds the name filter. The filtered name is looked up again
						// among the parent's parameters, and that signal is the one that gets
						// linked.
						var filteredLinkingName = CommandHelper.FilterParameterAutoLink(obj, cp);
						signal = execCommand.Parent.CommandParameters13.FindSignal(filteredLinkingName);
						if (signal != null) {
							autoLinkDictionary.Add(signal, cp);
						}
					}
				}
			}

			// Each signal found is linked to the parameter of the new command through the watcher.
			foreach (KeyValuePair<ICommandParameter, ICommandParameter> paramParameter in autoLinkDictionary) {
				if (paramParameter.Key != null && paramParameter.Value != null) {
						_parameterLinkWatcher.LinkParameter(paramParameter.Key, paramParameter.Value);
				}
			}
		}

		/// <summary>
		/// The menu is cancelled when none of its groups would show an item. The checks pass false,
		/// so no message box appears while the menu opens.
		/// </summary>
		private void contextMenu_Opening(object sender, CancelEventArgs e)
		{
            var canLink = CanLinkRowSelectionList(SelectedRows, false);
            var canUnlink = CanUnlinkRowSelectionList(SelectedRows, false);
            var canSaveAsRepository = CanSaveAsRepository(SelectedRow );
            var canBeDeleted = CanBeDeleted(SelectedRow);
            var canBeEnabled = DetermineEnabledCheckState(SelectedRows) != null;
            var canHide = CanHide(SelectedRows);
            var canUnhide = CanUnhide(SelectedRows);
            var undoavailable = _undoStack.Count > 0;
            var redoavailable = _redoStack.Count > 0;

            // Opening only decides whether to show the menu; contextMenu_Opened sets each item's
            // visibility once it is open.
            e.Cancel = 
                !(canLink || canUnlink || canSaveAsRepository || 
                  canBeDeleted || canBeEnabled || canHide || 
                  canUnhide || undoavailable || redoavailable)
                && !CanCopy 
                && !CanPaste
                && !ShowSetpointReference;
		}

        /// <summary>
        /// Each item's visibility is set from the current selection, and each separator is shown
        /// only when an item of the group above it is visible. Undo and Redo show the Text of the
        /// action they would apply.
        /// </summary>
        private void contextMenu_Opened(object sender, EventArgs e)
        {
            menuLink.Visible = CanLinkRowSelectionList(SelectedRows, false);
			menuUnlink.Visible = CanUnlinkRowSelectionList(SelectedRows, false);
			menuSaveInMyCommands.Visible = CanSaveAsRepository(SelectedRow );
			menuDelete.Visible = CanBeDeleted(SelectedRow );

			CheckState? commandEnabledCheckState = DetermineEnabledCheckState(SelectedRows);
			if (commandEnabledCheckState != null) {
				menuEnabled.Visible = true;
				menuEnabled.CheckState = (CheckState)commandEnabledCheckState;
			} else {
				menuEnabled.Visible = false;
			}
			
			// This separator closes the command group (link, unlink, save, delete, enabled).
			menuSeparator.Visible=
                   (menuLink.Visible
				|| menuUnlink.Visible
				|| menuSaveInMyCommands.Visible
				|| menuDelete.Visible
				|| menuEnabled.Visible);

            menuCut.Visible = menuCopy.Visible = CanCopy;
            menuPaste.Visible = CanPaste;

            menuSeparator2.Visible = (menuCut.Visible || menuCopy.Visible || menuPaste.Visible);

	        menuHide.Visible = CanHide(SelectedRows);
			menuUnhide.Visible = CanUnhide(SelectedRows);

	        menuSeparator3.Visible = menuHide.Visible || menuUnhide.Visible;

            menuUndo.Visible = _undoStack.Count > 0;
            menuRedo.Visible = _redoStack.Count > 0;

            if (_undoStack.Count > 0)
            {
                menuUndo.Text = string.Format("Undo {0}", _undoStack.Peek().Text);
            }
            if (_redoStack.Count > 0)
            {
                menuRedo.Text = string.Format("Redo {0}", _redoStack.Peek().Text) ;
            }

            // A separator left as the last visible item is hidden, so the menu never ends with a
            // separator.
            var lastItem = contextMenu.Items.OfType<ToolStripItem>().Last(item => item.Visible);
            if (lastItem is ToolStripSeparator) lastItem.Visible = false;

            //setpoint settings
            menuRef.Visible = menuOcp.Visible = menuSeparatorSetpoint.Visible = ShowSetpointReference;
            // ShowSetpointReference is only true for a single selected parameter node, so the cast
            // below holds. The two check marks show which reference the setpoint uses.
            if (ShowSetpointReference)
            {
                var cpn = (CommandParameterNode)SelectedRow.Item;
                menuRef.Checked = cpn.SetpointRelativeToReference;
                menuOcp.Checked = cpn.SetpointRelativeToOCP;
            }
        }

		/// <summary>
		/// Checks what the Enable/Disable value is of the selected items.
		/// </summary>
		/// <returns>
		/// A CheckState if the enable/disable option can be shown in the contextMenu.
		///		- Checked, Unchecked, Indeterminate => the state the enable/disable menu item must have
		/// Null to indicate that the enable/disable option may not be shown
		/// </returns>
		private CheckState? DetermineEnabledCheckState(RowSelectionList rowSelectionList)
		{
			// Options and ExtendedSequence roots are ignored. The first eligible command sets
			// Checked or Unchecked, and the first one that differs gives Indeterminate and stops
			// the scan. Example: enabled, enabled, disabled gives Checked, Checked, then
			// Indeterminate. Null when nothing is eligible, which hides the menu item.
			CheckState? cs = null;
			foreach (Row row in rowSelectionList) {
				IExecCommand command = GetExecCommand(row);
				if ( command != null && !IsHOption(command) && !(command is ExtendedSequence)) {
					if (cs == null) {
						cs = command.Enabled ? CheckState.Checked : CheckState.Unchecked;
					} else if ( ( cs == CheckState.Checked && !(command.Enabled)) 
							 || ( cs == CheckState.Unchecked && command.Enabled)){					
							cs = CheckState.Indeterminate;
						break;					
					}
				}
			}
			return cs;
		}

		/// <summary>
		/// The item does not check itself on click, so its CheckState is still what Opened set.
		/// Checked disables the eligible commands; Unchecked and Indeterminate enable them all.
		/// Each row's data is re-read at once.
		/// </summary>
		private void menuEnabled_Click(object sender, EventArgs e)
		{
			foreach (Row row in SelectedRows) {
				IExecCommand command = GetExecCommand(row);
				if ( command != null && !IsHOption(command) && !(command is ExtendedSequence)) {
					// A mixed selection is resolved by enabling every command, not by toggling
					// each one.
					if (menuEnabled.CheckState == CheckState.Indeterminate) {
						command.Enabled = true;
					} else {
						command.Enabled = !(menuEnabled.Checked);
					}
					UpdateRowData(row);
					IsChanged = true;
				}
			}
		}
		private void menuLink_Click(object sender, EventArgs e)
		{
			LinkSelectedRows();
		}

		private void menuUnlink_Click(object sender, EventArgs e)
		{
			UnlinkSelectedRows();
		}

		/// <summary>
		/// Saves the command of the selected row; the menu item is only visible when that row holds
		/// a command.
		/// </summary>
		private void menuSaveInMyCommands_Click(object sender, EventArgs e)
		{
			CommandDatabase.Instance.SaveCommand(GetItemNodeExecCommand(SelectedRow));
		}

		/// <summary>
		/// IsChanged is set even when DeleteSelectedRows found nothing to delete.
		/// </summary>
		private void menuDelete_Click(object sender, EventArgs e)
		{
			DeleteSelectedRows();
			IsChanged = true;
		}
		private void menuHide_Click(object sender, EventArgs e)
		{
			Hide(SelectedRows);
		}

		private void menuUnhide_Click(object sender, EventArgs e)
		{
			Unhide(SelectedRows);
		}

        private void menuUndo_Click(object sender, EventArgs e)
        {
            Undo();
        }

        private void menuRedo_Click(object sender, EventArgs e)
        {
            Redo();
        }
        private void menuCut_Click(object sender, EventArgs e)
        {
            Cut();
        }

        private void menuCopy_Click(object sender, EventArgs e)
        {
            Copy();
        }

        private void menuPaste_Click(object sender, EventArgs e)
        {
            Paste();
        }

        #region  set point menu
        /// <summary>
        /// True only with exactly one selected row that holds a CommandParameterNode reporting
        /// ShowSetpointReference; it also controls whether the menu may open at all.
        /// </summary>
        private bool ShowSetpointReference
        {
            get
            {
                if (SelectedRows.Count == 1 && SelectedRow.Item is CommandParameterNode)
                {
                    return ((CommandParameterNode) SelectedRow.Item).ShowSetpointReference;
                }
                return false;
            }
        }

        /// <summary>
        /// Only switches the reference on. Clicking the item that is already checked changes
        /// nothing and leaves IsChanged alone.
        /// </summary>
        private void menuRef_Click(object sender, EventArgs e)
        {
            var cpn = SelectedRow.Item as CommandParameterNode;
            if (cpn == null) return;
            if (!cpn.SetpointRelativeToReference)
            {
                cpn.SetpointRelativeToReference = true;
                IsChanged = true;
            }
        }

        private void menuOcp_Click(object sender, EventArgs e)
        {
            var cpn = SelectedRow.Item as CommandParameterNode;
            if (cpn == null) return;
            if (!cpn.SetpointRelativeToOCP)
            {
                cpn.SetpointRelativeToOCP = true;
                IsChanged = true;
            }
        }
        #endregion

		/// <summary>
		/// Initializes the tooltip component of the control.
		/// </summary>
		private void InitializeTooltips()
		{
			// The delays are in milliseconds. ShowAlways shows tips even when the control's form
			// is not active.
			ToolTip toolTip = new ToolTip();
			toolTip.AutoPopDelay = 15000;
			toolTip.InitialDelay = 1000;
			toolTip.ReshowDelay = 500;
			toolTip.ShowAlways = true;

	
			ToolTipComponent = toolTip;
		}

		/// <summary>
		/// Entry 0 is derived from the even style, 1 from the odd style and 2 from the selected
		/// style. The current row styles are used, so this must run after they are set up.
		/// </summary>
		private Style[] CreateStyles(StyleDelta styleDelta)
		{
			return new Style[] {
					new Style(RowEvenStyle, styleDelta),
					new Style(RowOddStyle, styleDelta),
					new Style(RowSelectedStyle, styleDelta)
				};
		}

		/// <summary>
		/// Sets the style of the control.
		/// Override to change the style of the TreeView.
		/// </summary>
		protected override void InitializeStyles()
		{
			// The base styles are set up and coloured first, because every style array built below
			// is derived from them.
			base.InitializeStyles();
			LineStyle = LineStyle.VerticalAndHorizontal;
			LineColor = Color.Silver;
		
			
			RowEvenStyle.BackColor = SystemColors.ControlLightLight;
			RowOddStyle.BackColor =  Color.WhiteSmoke;
			RowStyle.AlphaBlend = 170;//transparency
			RowStyle.BackColor = SystemColors.ControlLightLight;
			
			// Disabled style
			StyleDelta styleDelta = new StyleDelta();
			styleDelta.ForeColor = Color.FromKnownColor(KnownColor.GrayText);
			// Each named style only changes what its delta sets. The editor delta is empty, so
			// those styles equal the base even and odd styles.
			_disabledStyles = CreateStyles(styleDelta);

			StyleDelta signalParameterStyleDelta = new StyleDelta();
			signalParameterStyleDelta.ForeColor = Color.Crimson;
			_signalParameterStyles = CreateStyles(signalParameterStyleDelta);

			StyleDelta errorStyleDelta = new StyleDelta();
			errorStyleDelta.Font = new Font(RowStyle.Font, FontStyle.Italic | FontStyle.Underline);
			errorStyleDelta.ForeColor = Color.FromKnownColor(KnownColor.Red);
			_errorStyles = CreateStyles(errorStyleDelta);

			StyleDelta editorDelta = new StyleDelta();
			_editorStyles = CreateStyles(editorDelta);

			StyleDelta dynamicParameterStyleDelta = new StyleDelta();
			dynamicParameterStyleDelta.ForeColor = Color.Blue;
			_dynamicParameterStyles = CreateStyles(dynamicParameterStyleDelta);

            StyleDelta hiddenStyleDelta = new StyleDelta { ForeColor = Color.DarkSeaGreen };
			_hiddenStyles = CreateStyles(hiddenStyleDelta);
		}

		/// <summary>
		/// Applies the given (array of) style to the cell.
		/// </summary>
		/// <param name="cellData">the cell to apply the style to</param>
		/// <param name="styles">An array of styles to be applied to the cellData</param>
		private void ApplyStyle(CellData cellData, Style[] styles)
		{
			cellData.EvenStyle = styles[0];
			cellData.OddStyle = styles[1];
		}

		/// <summary>
		/// Styles are applied in sequence, and later ones win: editor cells, then disabled
		/// commands, then parameter kinds, with profile-hidden rows last, so hidden wins over every
		/// other colour.
		/// </summary>
		protected override void OnGetCellData(Row row, Column column, CellData cellData)
		{
			base.OnGetCellData(row, column, cellData);

			Object item = GetItem(row);

			// A cell with both an editor and a type editor gets the plain editor styles, which
			// resets any earlier style on it.
			if (cellData.Editor != null && cellData.TypeEditor != null) {
				ApplyStyle(cellData, _editorStyles);
			}

			if (item is IExecCommand) {
				OnGetCommandCellData( (IExecCommand)item, row, column, cellData);
			}
			if (row.Item is ExecCommandNode) {
				OnGetCommandCellData(((ExecCommandNode)row.Item).ExecCommand, row, column, cellData);
			}

			if (row.Item is CommandParameterNode || row.Item is PropertyDescriptorNode) {
				OnGetParameterCellData((ItemNodeBase)row.Item, row, column, cellData);
			}

            // Visibility comes from the current profile stack, so a profile change must rebuild
            // the rows, which the constructor's handler does.
            var inb = row.Item as ItemNodeBase;
            if (inb != null && !ProfileStack.Current.IsVisible(inb.ProfileItemID))
            {
                ApplyStyle(cellData, _hiddenStyles);
            }
		}

		/// <summary>
		/// Only the first matching case applies: output parameters holding a list are blue, signal
		/// parameter nodes are crimson, and read-only values are greyed only in the value column.
		/// </summary>
		private void OnGetParameterCellData(ItemNodeBase itemNode, Row row, Column column, CellData cellData)
		{
            var cpn = itemNode as CommandParameterNode;
            if (cpn != null && (cpn.CommandParameter.ParameterType & ParameterType.Output) == ParameterType.Output && cpn.CommandParameter.Value is IList)
			{
				ApplyStyle(cellData, _dynamicParameterStyles);
			}
			else if (itemNode is SignalParameterNode)
			{
				ApplyStyle(cellData, _signalParameterStyles);
			} 
			else if (itemNode.ReadOnly && column.Name.Equals("_colValues"))
			{
				ApplyStyle(cellData, _disabledStyles);
			}
		}

		/// <summary>
		/// A disabled command greys every cell of its row.
		/// </summary>
		private void OnGetCommandCellData(IExecCommand command, Row row, Column column, CellData cellData)
		{
			if (command!=null && !command.Enabled) {
				ApplyStyle(cellData, _disabledStyles);
			}
		}

	    /// <summary>
	    /// Created once in the constructor; its ExecCommand follows DataSourceItemNode. Link
	    /// queries and link changes in this control all go through it.
	    /// </summary>
	    private ParameterLinkWatcher _parameterLinkWatcher;
		public ParameterLinkWatcher ParameterLinkWatcher
		{
			get {
				return _parameterLinkWatcher;
			}    
		}

		private void InitializeParameterLinks()
		{
            _parameterLinkWatcher = new ParameterLinkWatcher();
		}

		/// <summary>
		/// Searches row for command parameters and if found adds them to the collection 
		/// of rows that are connected by the specified command parameter collection.
		/// </summary>
		/// <param name="row">The row to search for command parameters.</param>
		private void CollectConnectedRows(Row row)
		{
			// Walks the rows depth-first. For each parameter row it finds the first link group
			// containing that parameter and records the row once under that group; only the first
			// matching group is used.
			if (row == null) {
				return;
			}
			
			if (row.Item != null && row.Item is CommandParameterNode) {
				CommandParameterNode node = (CommandParameterNode)row.Item;
				Row currentParentRow = row;
				// Ends as the outermost collapsed ancestor. Example: a parameter under collapsed
				// command C inside collapsed sequence S inside the expanded root is recorded as S,
				// so the link line is drawn at S.
				Row firstCollapsedParentRow = row;
				while (currentParentRow.ParentRow != null)
				{
					if (!currentParentRow.ParentRow.Expanded)
					{
						firstCollapsedParentRow = currentParentRow.ParentRow;
					}
					currentParentRow = currentParentRow.ParentRow;
				}
				bool found = false;
				foreach (CommandParameterCollection cpc in ParameterLinkWatcher.CommandParameterCollections) {
					foreach (ICommandParameter cp in cpc) {
						if ( cp != null && cp.Equals(node.CommandParameter)) {
							if (!ConnectedRows.ContainsKey(cpc)) {
								ConnectedRows.Add(cpc, new List<Row>());
							}

							if (!ConnectedRows[cpc].Contains(firstCollapsedParentRow)) {								
								ConnectedRows[cpc].Add(firstCollapsedParentRow);
							}
							found = true;
							break;
						}
					}
					if (found) {
						break;						
					}
				}
			}
			// Children are visited by index up to LastChildRowIndex, whether or not the row is
			// expanded.
			for (int num = 0; num <= row.LastChildRowIndex; num++) {
				CollectConnectedRows(row.ChildRowByIndex(num));
			}
		}

		/// <summary>
		/// Finds the command parameter collections which are represented in nodes.
		/// </summary>
		private void InitializeConnectedRows()
		{
			// After collecting, groups with no row are dropped. A group drawn at a single row is
			// also dropped when that row already serves a group met earlier, when the row has no
			// children, or when the group has at most one member. Otherwise the row is marked as
			// used, so a later single-row group at the same row is dropped.
			ConnectedRows.Clear();
			CollectConnectedRows(RootRow);

            var collectionsToRemove = new List<CommandParameterCollection>();
            var usedRows = new List<Row>();

            foreach (KeyValuePair<CommandParameterCollection, List<Row>> connectionPoints in ConnectedRows)
            {               
				if (connectionPoints.Value.Count <= 0 ) {       
                    collectionsToRemove.Add(connectionPoints.Key);
                }

                //correct auto-softlinked and win-linked
                if (connectionPoints.Value.Count == 1 && !collectionsToRemove.Contains(connectionPoints.Key))
                {
                    if (usedRows.Contains(connectionPoints.Value[0])//link already found
                        || connectionPoints.Value[0].NumChildren == 0//no children
                        || connectionPoints.Key.Count <= 1 )//no links
                    {
                        collectionsToRemove.Add(connectionPoints.Key);
                    }
                    else
                    {
                        usedRows.Add(connectionPoints.Value[0]);//hide from window-link
                    }
                }
            }
            
            //remove auto-single links and windower links
            foreach (var cpc in collectionsToRemove)
            {
			        ConnectedRows.Remove(cpc);
			    }    
           
		}

		/// <summary>
		/// Paints all widgets on the control.
		/// </summary>
		/// <param name="graphics">The Graphics object to paint the widgets on.</param>
		/// <param name="clipRectangle">A rectangle indicating the region of the control which should be redrawn.</param>
		protected override void PaintWidgets(System.Drawing.Graphics graphics, Rectangle clipRectangle)
		{
			// The map is rebuilt only when the clip region starts at the top of the control;
			// repaints of lower strips reuse the map from the last such paint.
			if (clipRectangle.Y == 0) {
				InitializeConnectedRows();
			}

			base.PaintWidgets(graphics, clipRectangle);

			// One link width per group plus one. Example: three groups give four link widths. The
			// width is set after painting, so it applies to the next layout.
			_colLinks.MinWidth = _colLinks.MaxAutoSizeWidth = (ConnectedRows.Count + 1) * LinkLineCellWidget.LinkWidth;
		}

		public Dictionary<CommandParameterCollection, List<Row>> ConnectedRows
		{
			get {
				return _connectedRows;
			}
		}


		/// <summary>
		/// Any row that holds a command can be saved.
		/// </summary>
		private bool CanSaveAsRepository(Row row)
		{	
			return GetItemNodeExecCommand(row) != null;
		}


		/// <summary>
		/// The check shows message boxes, so the user learns why linking was refused; IsChanged is
		/// set only when linking went ahead.
		/// </summary>
		public void LinkSelectedRows()
		{
			if (CanLinkRowSelectionList(SelectedRows)) {
				LinkRowSelectionList(SelectedRows);
				IsChanged = true; 
			}
		}

		private bool CanLinkRowSelectionList(RowSelectionList rows)
		{
			return CanLinkRowSelectionList(rows, true);
		}

        /// <summary>
        /// Determines if the selected items may be linked. Signal-parameters may be
        /// linked to a signal-parameter or an input-parameter.
        /// One out of the selection is linked to a source. The items that will be linked 
        /// to the source are input parameters.
        /// 
        /// If there are more or less than one output signal parameters in the selection, the
        /// user interface is misinterpreted or misused. Hence, we may tell the user the reason
        /// that linking is not possible.
        /// 
        /// If all items are input items or unlinked signal items, there is no output source
        /// to link them to.
        /// If all items are output items, there are no input items to link to.        
        /// </summary>
        /// <param name="showErrorBoxOnError"></param>
        /// <returns></returns>
        private bool CanLinkRowSelectionList(RowSelectionList rows, bool showErrorBoxOnError)
        {
            // Rules, in order: at least two rows; every row holds a command parameter; among each
            // row's parameter, or its whole link group if it has one, there is at most one
            // distinct Out; at least one In or InOut is present; and every parameter equals the
            // source or CanLink accepts it.
            if (rows.Count < 2)
            {
                if (showErrorBoxOnError)
                {
                    MessageBox.Show(Resources.LinkSelectAtLeastTwoParams, Resources.CanNotLinkItems);
                }
                return false;
            }
            

		    ICommandParameter outputSignal = null;
		    bool foundOutput = false;
		    bool foundInput = false;
		    
		    foreach (Row row in rows) {
				var cp = GetItemNodeCommandParameter(row);
                if (cp == null)
                {
                    return false;
                }

				// A parameter that is already linked is judged by every member of its group, so a
				// selected input counts the output it is linked to.
				var linkedCommandParameters = _parameterLinkWatcher.GetCommandParameters(cp);
				if (linkedCommandParameters != null) {
					foreach (ICommandParameter lcp  in linkedCommandParameters) {
						switch (lcp.Direction) {
						case IParameterDirection.Out:
							if (outputSignal != null) {
								if (outputSignal.Equals(lcp)) {//this linked to this
									break;

								}
								if (showErrorBoxOnError) {
									MessageBox.Show(Resources.LinkTooManyOutputParams, Resources.CanNotLinkItems);
								}
								return false;
							}
							outputSignal = lcp;
							break;

						case IParameterDirection.In:
							foundInput = true;
							break;

						case IParameterDirection.InOut:
							foundOutput = true;
							break;
						}
					}
				} else {
					switch (cp.Direction) {
						case IParameterDirection.Out:
							if (outputSignal != null) {
								if (outputSignal.Equals(cp)) {//this linked to this
									break;

								}
								if (showErrorBoxOnError) {
									MessageBox.Show(Resources.LinkTooManyOutputParams, Resources.CanNotLinkItems);
								}
								return false;
							}
							outputSignal = cp;
							break;

						case IParameterDirection.In:
							foundInput = true;
							break;

						case IParameterDirection.InOut:
							foundOutput = true;
							break;
					}
				}				
			}

            // A selection made only of Out parameters has no In or InOut, so there is nothing to
            // link to.
            if (!foundInput && !foundOutput)
            {
                //only unlinked input items present
                if (showErrorBoxOnError)
                {
                    MessageBox.Show(Resources.LinkNoInputParams, Resources.CanNotLinkItems);
                }


                return false;
            }

			// The source is chosen exactly as LinkRowSelectionList will choose it, so this check
			// matches the links that will be made.
			ICommandParameter sourceParameter = DetermineSourceParameter(rows);
			//now check if all items are compatible
			
			foreach (Row row in rows) {
				ICommandParameter cp = GetItemNodeCommandParameter(row);
				if (!cp.Equals(sourceParameter) &&
					!cp.CanLink(sourceParameter)) {
					if (showErrorBoxOnError) {
						MessageBox.Show(Resources.LinkIncompatibleTypes, Resources.CanNotLinkItems);
					}
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// This method tries to find a signal source parameter in the row selection.
		/// The source parameter is unlinked and has direction output.
		/// </summary>
		/// <param name="rows"></param>
		/// <returns></returns>
		private ICommandParameter DetermineSourceParameter(RowSelectionList rows)
		{
			// Picks the parameter that the others will be linked to. If there is exactly one
			// Output, it wins. If there are no Outputs and exactly one InOut, that InOut wins.
			// Otherwise the first selected row's parameter is used. An Output row counts directly.
			// For any other row, the Outputs and InOuts of its existing link group are counted.
			// Meeting the last counted Output or InOut again (a selected Output and an input linked
			// to it) does not count it twice.
			int totalOutputs = 0;
			int totalInOuts = 0;
			ICommandParameter signalOutput = null;
			ICommandParameter signalInOut = null;
			ICommandParameter sourceParameter;

			foreach (Row row in rows) {
				var nodeCP = GetItemNodeCommandParameter(row);
				if (nodeCP.Direction == IParameterDirection.Out) {
					totalOutputs += nodeCP.Equals(signalOutput) ? 0 : 1;
					signalOutput = nodeCP;
				} else {
					var linkedCPs = _parameterLinkWatcher.GetCommandParameters(nodeCP);
					foreach (ICommandParameter cp in linkedCPs) {
						if (cp.Direction == IParameterDirection.Out) {
							totalOutputs += cp.Equals(signalOutput) ? 0 : 1;
							signalOutput = cp;
						} else if (cp.Direction == IParameterDirection.InOut) {
							totalInOuts += cp.Equals(signalInOut) ? 0 : 1;
							signalInOut = cp;
						}
					}
				}
			}
			// Example: In B whose group holds InOut D, and In E whose group also holds D. D is
			// counted once, there are no Outputs, so D becomes the source.
			sourceParameter = GetItemNodeCommandParameter(rows[0]);
			if (totalOutputs == 1) {
				sourceParameter = signalOutput;
			} else if (totalOutputs == 0 && totalInOuts == 1) {
				sourceParameter = signalInOut;
			}
			return sourceParameter;
		}


		/// <summary>
		/// Pushes one undo entry for the selected parameters, then links every non-source
		/// parameter, or every member of its existing group, to the source. A failure during
		/// linking stops the loop silently and skips the final refresh.
		/// </summary>
		private void LinkRowSelectionList(RowSelectionList rows)
		{
			IsChanged = true;

            var linkCPs = from Row row in rows select GetItemNodeCommandParameter(row);
            // The undo entry is created before any link changes, while the watcher still holds the
            // old links.
            _undoStack.Push(new UndoRedoLink(_parameterLinkWatcher, linkCPs));
            _redoStack.Clear();


			try {
				ICommandParameter sourceParameter = DetermineSourceParameter(rows);

				//now link the parameters to the source
				foreach (Row row in rows) {
					// A row that is being edited is queued so that its editor shows the linked
					// value once CompleteEdit applies the queue.
					if (row.Editing) {
						_rowsToUpdate.Add(row);
						_update = true;
					}

					ICommandParameter cp = GetItemNodeCommandParameter(row);
					CommandParameterCollection linkedCommandParameters = _parameterLinkWatcher.GetCommandParameters(cp);
					if (linkedCommandParameters !=  null && linkedCommandParameters.Count > 1) {
						// The group's members are copied first, so the loop does not enumerate the
						// watcher's own collection while links are being made.
						var tempCollection = new CommandParameterCollection();
						foreach (ICommandParameter tempCp in linkedCommandParameters) {
							tempCollection.Add(tempCp);
						}
						foreach (ICommandParameter tempCp in tempCollection) {
							if (!tempCp.Equals(sourceParameter)) {
								_parameterLinkWatcher.LinkParameter(sourceParameter, tempCp);
							}
						}
					} else {
						if (!cp.Equals(sourceParameter)) {
							_parameterLinkWatcher.LinkParameter(sourceParameter, cp);
						}
					}
					if (_update) {
					    CompleteEdit();
					}
					UpdateRowData(row);
				}
			} catch (Exception) {
				return;
			}
			UpdateRefresh();
		}

		public void UnlinkSelectedRows()
		{
			if (CanUnlinkRowSelectionList(SelectedRows)) {
				UnlinkRowSelectionList(SelectedRows);
				IsChanged = true;
			}
		}

		private bool CanUnlinkRowSelectionList(RowSelectionList rows)
		{
			return CanUnlinkRowSelectionList(rows, true);
		}

		private bool CanUnlinkRowSelectionList(RowSelectionList rows, bool showErrorBoxOnError)
		{
			// Rules: exactly one row; it holds a parameter; that parameter is in a group of at
			// least two. An Out parameter in a group of more than two is refused, because its
			// inputs would be left without a source. Example: Out A linked to B and C (count 3) is
			// refused; A linked only to B (count 2) is allowed.
			if (rows.Count != 1) {
				if (showErrorBoxOnError) {
					MessageBox.Show(Resources.UnlinkTooManySelected, Resources.CanNotUnlink);
				}
				return false;
			}

			//test if the items are linked and get the command parameters
			foreach (Row row in rows) {
			    if (GetItemNodeCommandParameter(row) == null) {
					if (showErrorBoxOnError) {
						MessageBox.Show(Resources.UnlinkNotLinked, Resources.CanNotUnlink);
					}
					return false;
				}
			}

			ICommandParameter cp = GetItemNodeCommandParameter(rows[0]);
			if (_parameterLinkWatcher.GetCommandParameters(cp.Parameter) == null) {
				if (showErrorBoxOnError) {
					MessageBox.Show(Resources.UnlinkNotLinked, Resources.CanNotUnlink);
				}
				return false;
			}

			CommandParameterCollection param = _parameterLinkWatcher.GetCommandParameters(cp.Parameter);
			if (param.Count < 2) {
				if (showErrorBoxOnError) {
					MessageBox.Show(Resources.UnlinkNotLinked, Resources.CanNotUnlink);
				}
				return false;
			}
			if (param.Count > 2 && cp.Direction == IParameterDirection.Out)
			{
				if (showErrorBoxOnError)
				{
					MessageBox.Show(Resources.UnlinkNoOutputParamLeft, Resources.CanNotUnlink);
				}
				return false;
			}
			return true;
		}


		/// <summary>
		/// An In parameter is simply unlinked. For an Out or InOut, it is taken out of its group
		/// and every remaining member is unlinked, which dissolves the group.
		/// </summary>
		private void UnlinkRowSelectionList(RowSelectionList rows)
		{
			IsChanged = true;
			CompleteEdit();
			ICommandParameter cp = GetItemNodeCommandParameter(rows[0]);

            
            _undoStack.Push(new UndoRedoUnlink(_parameterLinkWatcher, cp));
            _redoStack.Clear();


			// The undo entry is pushed before unlinking, while the group is still complete.
			if (cp.Direction == IParameterDirection.In) {
				_parameterLinkWatcher.UnlinkParameter(GetItemNodeCommandParameter(rows[0]));
			} else {
				// The remaining members are copied into a list first, so the unlinking does not
				// run over the group's own collection.
				CommandParameterCollection cppc = _parameterLinkWatcher.GetCommandParameters(cp.Parameter);
				cppc.Remove(cp);

				var remainingMembers = new List<ICommandParameter>();
				foreach (ICommandParameter param in cppc) {
					remainingMembers.Add(param);
				}
				remainingMembers.ForEach(delegate(ICommandParameter cparam) { _parameterLinkWatcher.UnlinkParameter(cparam); });
			}
			
			UpdateRefresh();
		}

		/// <summary>
		/// Shows the links between CommandParameters by expanding the nodes until all links are visisble.
		/// </summary>
		public void ShowAllParameterLinks()
		{
			// Collects distinct members of groups with more than one member, then scrolls and
			// expands until each one's row can be seen. Parameters without a row are skipped.
			var commandparameters = new List<ICommandParameter>();
			foreach (CommandParameterCollection cpc in _parameterLinkWatcher.CommandParameterCollections) {
				// ignore links with only one (the original) commandparameter.
				if (cpc.Count > 1) {
					foreach (ICommandParameter command in cpc) {
						if (!commandparameters.Contains(command))
						commandparameters.Add(command);
					}
				}
			}
			foreach (ICommandParameter command in commandparameters) {
				Row cpRow = FindItemRow(command);
				if (cpRow != null) {
					cpRow.EnsureVisible();
				}
			}
		}


		/// <summary>
		/// Invoke runs the handler on the UI thread and waits for it, so callers on other threads
		/// block until it finishes.
		/// </summary>
		internal void OnGlobalOptionsChanged()
		{
			if (InvokeRequired) {
				Invoke(new Action(OnGlobalOptionsChangedPrivate) );
			} else {
				OnGlobalOptionsChangedPrivate();
			}
		}

		/// <summary>
		/// Raises GlobalOptionsEdited, marks the procedure changed and updates the root's children,
		/// using a lighter update than the sampler path.
		/// </summary>
		private void OnGlobalOptionsChangedPrivate()
		{
			OnGlobalOptionsEdited(EventArgs.Empty);

			IsChanged = true;
			RootRow.UpdateChildren(false, false);
		}
		private void OnGlobalOptionsEdited(EventArgs e)
		{
			if (GlobalOptionsEdited != null) {
				GlobalOptionsEdited(this, e);
			}
		}

        internal void OnGlobalSamplerChanged()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(OnGlobalSamplerChangedPrivate));
            }
            else
            {
                OnGlobalSamplerChangedPrivate();
            }
        }

        /// <summary>
        /// Handlers of GlobalSamplerEdited can set Cancel, in which case nothing is marked changed
        /// or refreshed. Otherwise all rows are rebuilt and CompleteEdit applies any queued row
        /// updates.
        /// </summary>
        private void OnGlobalSamplerChangedPrivate()
        {
			var e = new CancelEventArgs();
			OnGlobalSamplerEdited(e);

			if (e.Cancel) {
				return;
			}
			IsChanged = true;
            RootRow.UpdateChildren(true, true);
            CompleteEdit();
        }

		private void OnGlobalSamplerEdited(CancelEventArgs e)
		{
			if (GlobalSamplerEdited != null) {
				GlobalSamplerEdited(this, e);
			}
		}
		
		/// <summary>
		/// Only queues rows through UpdateRowsForParameter; the rows change when CompleteEdit next
		/// runs. Invoke waits for the UI thread when called from another thread.
		/// </summary>
		internal void UpdateRowDataASyncAndThreadsafe(Row row, bool updateChildren)
		{
			if (InvokeRequired) {
				Invoke(new UpdateRowdataDelegate(UpdateRowDataASync), row, updateChildren);
			} else {
				UpdateRowDataASync(row, updateChildren);
			}
		}
		private delegate void UpdateRowdataDelegate(Row row, bool children);

		private void UpdateRowDataASync(Row row, bool updateChildren)
		{
            UpdateRowsForParameter(row);
		}

		/// <summary>
		/// A parameter or property row queues its command row. A linked parameter with other
		/// members also queues the command row of each member that has a row. A command row queues
		/// itself. _update is set in every case.
		/// </summary>
		private void UpdateRowsForParameter(Row row)
		{
			if (row.Item is CommandParameterNode || row.Item is PropertyDescriptorNode) {
				_rowsToUpdate.Add(row.ParentRow);
				if (row.Item is CommandParameterNode && _parameterLinkWatcher.GetCommandParameters(((CommandParameterNode)row.Item).CommandParameter) != null 
					&& _parameterLinkWatcher.GetCommandParameters(((CommandParameterNode)row.Item).CommandParameter).Count>1 ) {
					foreach (ICommandParameter cp in _parameterLinkWatcher.GetCommandParameters(((CommandParameterNode)row.Item).CommandParameter)) {
						if (!(((CommandParameterNode)row.Item).Equals(cp))) {
							Row cpRow = FindItemRow(cp);
							if (cpRow != null) {
								_rowsToUpdate.Add(cpRow.ParentRow);
							}
						}
					}
				}
			}
			if (row.Item is ExecCommandNode) {
				_rowsToUpdate.Add(row);
			}
			_update = true;
		}

		/// <summary>
		/// Updates the virtual treeview control asynchronously when called from a different thread.
		/// </summary>
		public void UpdateRefresh()
		{
			// Rebuilds every row from the root recursively and repaints the control and its
			// children. Nothing happens while the tree is initializing.
			if (InvokeRequired) {
				Invoke(new Action(UpdateRefreshPrivate));
			} else {
				UpdateRefreshPrivate();
			}
		}
		private void UpdateRefreshPrivate()
		{
			if (!Initializing) {
				if (RootRow != null) {
						RootRow.UpdateChildren(true, true);
				}
				this.Invalidate(true);
			}
		}

		/// <summary>
		/// Updates the virtual treeview control asynchronously when called from a different thread.
		/// </summary>
		private void UpdateAndRefreshThreadSafe()
		{
			if (InvokeRequired) {
				Invoke(new Action(UpdateAndRefreshPrivate));
			} else {
				UpdateAndRefreshPrivate();
			}
		}

		/// <summary>
		/// Data updates are suspended while each queued row rebuilds its children and re-reads its
		/// data, then resumed in finally. If a row update throws, the queue and _update are left as
		/// they were, so the next CompleteEdit tries again.
		/// </summary>
		private void UpdateAndRefreshPrivate()
		{
			if (_update) {
				try {
					SuspendDataUpdate();
					var enumerator = _rowsToUpdate.GetEnumerator();

					while (enumerator.MoveNext()) {
						var rowdata = enumerator.Current as Row;
						rowdata.UpdateChildren(true, true);
						UpdateRowData(rowdata);
					}
					// Applying the queue marks the procedure changed, since queued rows come from
					// edits.
					_rowsToUpdate.Clear();
					IsChanged = true;
					_update = false;
				} finally { ResumeDataUpdate(); }
			}
        }
		/// <summary>
		/// Refreshing rows can call CompleteEdit again on the same thread. lock lets the same
		/// thread re-enter, so this flag is what stops the refresh from nesting.
		/// </summary>
		private bool _completeEditBusy;
		public override bool CompleteEdit()
		{
			var result = base.CompleteEdit();

			// The result of the base edit is returned whether or not the queued refresh ran.
			lock (this) {
				if (!_completeEditBusy) {
					_completeEditBusy = true;
					UpdateAndRefreshThreadSafe();
					_completeEditBusy = false;
				}
			}
			return result;
		}

		/// <summary>
        /// Called from the main form for live updating the driver sections.
        /// </summary>
        /// <param name="item"></param>
        internal bool CompleteEditForItem(ItemNodeBase item)
        {
            // Queues the row of the given node and completes the edit, so that node's rows refresh
            // at once.
            var row = FindRow(item);
            _rowsToUpdate.Add(row);
            _update = true;
            return CompleteEdit();
        }
        #region Expand and collapse
        /// <summary>
        /// Expand all rows to the specified level.
        /// </summary>
        /// <param name="level">The expansion level</param>
        public void Expand(int level) {
            Expand(RootRow, level);
        }

		/// <summary>
		/// Expands the specified row to the specified expansion level
		/// </summary>
		/// <param name="row">the row to expand</param>
		/// <param name="level">the level to expand the specified row to</param>
		public void Expand(Row row, int level)
		{
			// level is tested and then decreased, so rows are expanded down to that depth. Deeper
			// rows are visited but left as they are, not collapsed. Example: level 2 expands the
			// row and its children; grandchildren keep their state.
			if (level-- > 0) {
				row.Expanded = true;
			}
			for (int i = 0; i < row.NumChildren; i++) {
				Expand(row.ChildRowByIndex(i), level);
			}
		}

		/// <summary>
		/// Gets the row to expand
		/// </summary>
		/// <returns>Returns the selected row. 
		///          If there is no selected row a row discribing the selected command is returned.
		///          If there is no command row selected the top row is returned
		///          </returns>
		private Row GetRowToExpand()
		{
			// Falls back to the row of the shown command, then to the top row.
			if (SelectedRow != null) {
				return SelectedRow;
			}

			if (ExecCommand != null) {
				Row firstFound = FindRow(ExecCommand);
				if (firstFound != null) {
					return firstFound;
				}
			}
			return TopRow;
		}

		/// <summary>
		/// Increments the expansion level of the selected row.
		/// </summary>
		public void IncrementExpansion()
		{
			// Calls ExpandChildren(true) and then expands the chosen row itself.
			Row row = GetRowToExpand( );

			if (row == null) {
				return;
			}

			row.ExpandChildren(true);
			row.Expand();
		}
        
		/// <summary>
		/// Increments expansion level of the specified row.
		/// </summary>
		/// <param name="row">the row to expand</param>
		public void IncrementExpansion(Row row)
		{
			// Example: a row that is expanded, with one expanded child whose children are all
			// collapsed, is at level 2; SetExpansionLevel then makes it 3.
			int level = GetExpansionLevel(row);
			SetExpansionLevel(row, level + 1);
		}

		/// <summary>
		/// Decrements the expansion level of the selected row.
		/// If no row is selected the row of the command is used.
		/// If all else fails the top row is collapsed.
		/// </summary>
		public void DecrementExpansion()
		{
			// CollapseChildren(true) is called on the chosen row.
			Row row = GetRowToExpand();

			if (row == null) {
				return;
			}

			row.CollapseChildren(true);
		}

		/// <summary>
		/// Decrements the expansion level of the specified row.
		/// </summary>
		/// <param name="row">the row to collapse</param>
		public void DecrementExpansion(Row row)
		{
			int level = GetExpansionLevel(row);

			if (level == 0) {
				return ; //can not go lower.
			}
			SetExpansionLevel(row, level - 1);
		}

		/// <summary>
		/// Gets the expansion level of the specified row.
		/// </summary>
		/// <param name="row">the row expansion level you want to know</param>
		/// <returns>Returns the expansion level of the specified row.</returns>
		private int GetExpansionLevel(Row row)
		{
			// A collapsed row is level 0. An expanded row is one more than its deepest child.
			// Example: expanded root, with one expanded child whose children are all collapsed:
			// the child is 1 and the root is 2.
			int level = 0;

			if (!row.Expanded) {
				return level;
			}

			for (int i = 0; i < row.NumChildren; i++) {
				int childexpansionlevel = GetExpansionLevel(row.ChildRowByIndex(i));
				if (childexpansionlevel > level) {
					level = childexpansionlevel;
				}
			}
			level++;
			return level;
		}

		/// <summary>
		/// Sets the expansion level of the specified row.
		/// </summary>
		/// <param name="row">the row to collapse</param>
		/// <param name="level"></param>
		private void SetExpansionLevel(Row row, int level)
		{
			// Expands rows down to depth level minus one and collapses the rows at depth level.
			// Example: level 2 expands the row and its children, and collapses its grandchildren.
			if (level == 0) {
				row.Expanded = false;
				return;
			}
			level--;
			row.Expanded = true;
			for (int i = 0; i < row.NumChildren; i++) {
				SetExpansionLevel(row.ChildRowByIndex(i), level);
			}
		}

		/// <summary>
		/// Gets the total number of all expanded items.
		/// </summary>
		/// <value>the number of all expanded items</value>
		public IList<int> TotalExpansion
		{
			// Lists indices from 0 up to, but not including, BottomRowIndex whose rows are
			// expanded, in ascending order.
			get {
					var totalExpansion = new List<int>();

				for (int i = 0; i < BottomRowIndex; i++) {					
						if (GetRow(i).Expanded) {
							totalExpansion.Add(i);
						}
				}
				return totalExpansion;
			}
			// Collapses everything, then expands by index in the order given. With the ascending
			// list from the getter, every row above an index is already restored when that index
			// is reached, so it points at the same row as when the list was taken.
			set {
				if (RootRow != null) {
						RootRow.CollapseChildren(true); 
				}

				foreach (int row in value) {
					Row rw = GetRow(row);
					if (rw != null) {
						rw.Expand();
					}
				}
			}
		}

		/// <summary>
		/// Expands the root row and the sequence rows directly below it.
		/// </summary>
		public void SmartExpand()
		{
			// Expands the root and its direct SequenceNode children, leaving other children as
			// they are.
			RootRow.Expand();
			for (int count = 0; count < RootRow.NumChildren ; count ++) {
				Row row = RootRow.ChildRowByIndex(count);
				if (row.Item is SequenceNode) {					
					row.Expand();
				}
			}
		}
		#endregion
        /// <summary>
        /// Find the RowBinding for the specified row
        ///	If no slot for this row exists in the cached binding rows then the Row and
        ///	RowBinding do not match.  For a control that SuppressBindingExceptions this
        ///	can happen when an (or a series of) exception occur(s) is thrown during the build of the control.
        ///	This happens in this control.
        /// So each time the RowBinding is not matched it is screamed for again.
        /// </summary>
        /// <param name="row">The row to find the binding for.  May be null.</param>
        /// <returns>Returns the RowBinding for the specified row.</returns>
        public override RowBinding GetBindingForRow(Row row)
        {
            // When the base finds no binding for a row with a null item, the item is taken from
            // the parent's child list at the row's index. If that is a CommandParameterNode, it is
            // written into the row's private _item field and the tree's cached binding row is
            // cleared, then the lookup is repeated.
            var rb = base.GetBindingForRow(row);

            // Every part of the condition must hold: no binding, no item, not the top row, and a
            // parent whose child list reaches this index.
            if ((rb == null) && (row.Item == null)
                && !row.IsTopRow
                && row.ParentRow != null
                && row.ParentRow.ChildItems != null
                && row.ChildIndex < row.ParentRow.ChildItems.Count)
            {
                var commandparam = row.ParentRow.ChildItems[row.ChildIndex] as CommandParameterNode ;
                if (commandparam != null)
                {
                    Type rowtype = row.GetType();
                    if (rowtype != null)
                    {
                        // The private field is found by name; if it is not found, the original
                        // null binding is returned.
                        var itemField = rowtype.GetField("_item",
                                                          BindingFlags.NonPublic | BindingFlags.Instance);
                        if (itemField != null)
                        {
                            itemField.SetValue(row, commandparam);
                            rowtype = this.GetType();
                            if (rowtype != null)
                            {

                                // BaseType is taken from the runtime type, so the cache field is
                                // searched on the class one level above the instance's own class;
                                // for a ProcedureSetupControl that is VirtualTree.
                                rowtype = rowtype.BaseType;
                                if (rowtype != null)
                                {
                                    var cachedBindingRowField = rowtype.GetField("_cachedBindingRow",
                                                                                  BindingFlags.NonPublic |
                                                                                  BindingFlags.Instance);
                                    if (cachedBindingRowField != null)
                                    {
                                        cachedBindingRowField.SetValue(this, null);
                                        rb = base.GetBindingForRow(row);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return rb;
        }

        #region Hiding and unhiding commands according to profiles
        static bool CanHide(RowSelectionList rows)
        {
            // Only the selection containing at least on row and all rows
            // contain a profile id, for which the profile filter is visible.
            // ... because we want deselection of rows when they become invisible.
            if (rows.Count == 0) return false;
            foreach (ItemNodeBase inb in from Row r in rows select r.Item as ItemNodeBase)
            {
                if (inb == null || String.IsNullOrEmpty(inb.ProfileItemID) || !ProfileStack.Current.IsVisible(inb.ProfileItemID)) return false;                
            }
            return true;
        }

        /// <summary>
        /// Each distinct profile item id among the selected nodes is hidden once, through the
        /// manual profile.
        /// </summary>
        private static void Hide(RowSelectionList rows)
        {
            var items = new List<string>();
            foreach (var inb in from Row r in rows select r.Item as ItemNodeBase)
            {
                if (inb != null && !items.Contains(inb.ProfileItemID) )
                {
                    items.Add(inb.ProfileItemID);
                }
            }
            items.ForEach(item => Profile.Manual.HideItem(item, true));
        }

        static bool CanUnhide(RowSelectionList rows)
        {
            // Only the selection containing at least one row and all rows
            // contain a profile id, for which the profile filter is hidden.
            if (rows.Count == 0) return false;
            foreach (ItemNodeBase inb in from Row r in rows select r.Item as ItemNodeBase)
            {
                if (inb == null 
                    || String.IsNullOrEmpty(inb.ProfileItemID) 
                    || ProfileStack.Current.IsVisible(inb.ProfileItemID)) return false;                
            }
            return true;
        }

        /// <summary>
        /// Each distinct profile item id among the selected nodes is shown again once, through the
        /// manual profile.
        /// </summary>
        private static void Unhide(RowSelectionList rows)
        {
            var items = new List<string>();
            foreach (var inb in from Row r in rows select r.Item as ItemNodeBase)
            {
                if (inb != null && !items.Contains(inb.ProfileItemID))
                {
                    items.Add(inb.ProfileItemID);
                }
            }
            items.ForEach(item => Profile.Manual.UnhideItem(item, true));
        }

        #endregion

        // The popup is a WPF window: held as object so this control loads where WPF is missing
        // (Mono); only showing the popup needs it.
        private object _popupWindow;
        /// <summary>
        /// Every access casts the stored object, so the popup type is only needed when this
        /// property is actually used.
        /// </summary>
        private ContextualActionsPopup _popup { get => (ContextualActionsPopup)_popupWindow; set => _popupWindow = value; }

        /// <summary>Hides the open popup; false when it was not open.</summary>
        private bool HidePopup()
        {
            // Reads the popup directly, so callers must first check that _popupWindow is not null,
            // as OnKeyDown and UpdateContextualActionsPopup do.
            if (!_popup.IsOpen)
                return false;
            _popup.Hide();
            return true;
        }

        protected override void OnSelectionChanged()
        {
            // The selection is reported first, so it reaches the editor also where the WPF popup
            // cannot be shown.
            base.OnSelectionChanged();
            try
            {
                UpdateContextualActionsPopup();
            }
            catch (TypeLoadException)
            {
                // Where WPF is missing (Mono) the popup is left out, and the click that selected
                // the row goes on to open the cell's editor.
            }
        }

        /// <summary>
        /// For a single selected command row the popup is placed at the X of the last mouse-down
        /// and at the top edge of the row, both in screen coordinates. If the row has no widget,
        /// nothing is shown or hidden.
        /// </summary>
        private void UpdateContextualActionsPopup()
        {
            // The popup is created when first shown and then reused. It is shown only for a single
            // selected command row and is hidden for every other selection.
            IExecCommand command = null;
            if (SelectedRows.Count == 1 && SelectedRow.Item is ExecCommandNode)
            {
                command = ((ExecCommandNode) SelectedRow.Item).ExecCommand;
            }
            if (command == null)
            {
                if (_popupWindow != null)
                    HidePopup();
            }
            else
            {
                var rowWidget = GetRowWidget(SelectedRow);
                if (rowWidget != null)
                {
                    // MouseDownLocation is in control coordinates and is converted like the row's
                    // location.
                    var click = PointToScreen(MouseDownLocation);
                    var location = PointToScreen(rowWidget.Bounds.Location);
                    ShowPopup(command, click.X, location.Y);
                }
            }
        }

        private void ShowPopup(IExecCommand command, int x, int y)
        {
            if (_popup == null)
            {
                // The CommandAdded handler is attached only here, once, so reusing the popup does
                // not attach it again.
                _popup = new ContextualActionsPopup(this, true);
                _popup.CommandAdded += CommandAdded;
            }
            _popup.Show(command, x, y);
        }

        /// <summary>
        /// The popup reports a command it added. The selected row, which the popup was shown for,
        /// is expanded to show it, and the insertion is recorded for undo.
        /// </summary>
        private void CommandAdded(object sender, ValueEventArgs<IExecCommand> e)
        {
            IsChanged = true;
            UpdateRefresh();
            SelectedRow.Expand();

            _undoStack.Push(new UndoRedoInsert(new List<IExecCommand> { e.Value }));
            _redoStack.Clear();
        }

        /// <summary>
        /// Undo returns the commands it affected. After undoing a delete or a move those commands
        /// exist again, so they are selected; after undoing an insert they are gone and the
        /// selection is left alone.
        /// </summary>
        public void Undo()
        {
            if (_undoStack.Count > 0)
            {
                var action = _undoStack.Pop();
                var affected = action.Undo();
                UpdateRefresh();

                // Link and unlink actions do not change the selection.
                if (action is UndoRedoDelete || action is UndoRedoMove)
                {
                    SelectCommands(affected);
                }
                _redoStack.Push(action);
            }
        }

        /// <summary>
        /// Mirrors Undo: redoing an insert or a move selects the affected commands, while redoing a
        /// delete leaves the selection alone.
        /// </summary>
        public void Redo()
        {
            if (_redoStack.Count > 0)
            {
                var action = _redoStack.Pop();
                var affected = action.Redo();
                UpdateRefresh();

                if (action is UndoRedoInsert || action is UndoRedoMove)
                {
                    SelectCommands(affected);
                }
                _undoStack.Push(action);
            }
        }

        /// <summary>
        /// Clears the selection, then for each command with a node makes that node visible, which
        /// may expand its ancestors, and selects its row. Commands without a node are skipped. The
        /// focus row follows SelectedRow.
        /// </summary>
        private void SelectCommands(IEnumerable<IExecCommand> commands)
        {
            SelectedRows.Clear();
            foreach (var c in commands)
            {
                var item = FindItemNode(c);
                if (item != null)
                {
                    EnsureItemVisible(item);
                    var r = FindRow(item);
                    if (r != null)
                    {
                        SelectedRows.Add(r);
                    }
                }
            }
            FocusRow = SelectedRow;
        }


        List<ResultInfo> _validationResults;

        /// <summary>
        /// Setting the list updates and repaints the header cell of each row that currently has a
        /// widget.
        /// </summary>
        public List<ResultInfo> ValidationResults
        {
            get
            {
                return _validationResults;
            }
            set
            {
                _validationResults = value;

                foreach (var header in GetRowWidgets().OfType<RowWidget>().Select(row => row.GetCellWidget(_colHeader)))
                {
                    header.UpdateData();
                    header.Invalidate();
                }
            }
        }
       
        #region Memory analysis

        /// <summary>
        /// Only runs when the root node is an ExtendedSequenceNode, and rebuilds the rows only when
        /// the analysis reports true.
        /// </summary>
        public void PerformMemoryAnalysis()
        {
            var rsn = RootRow.Item as ExtendedSequenceNode;
            if (rsn != null)
            {
                if (rsn.PerformMemoryAnalysis())
                {
                    UpdateRefresh();
                }
            }
        }
        #endregion

        #region Procedure Tree copy-paste

        /// <summary>
        /// Copies first, because deleting removes the commands that Copy reads from the selection;
        /// the delete records its own undo entry.
        /// </summary>
        public void Cut()
        {
            Copy();
            DeleteSelectedRows();
        }

        /// <summary>
        /// Evaluated from the current selection on every read.
        /// </summary>
        public bool CanCopy
        {
            get
            {
                return DetermineCopyCommands().Count > 0;
            }
        }

        /// <summary>
        /// The clipboard is a field of this control, not the system clipboard. It holds a clone
        /// made when Copy runs, and an empty selection leaves the previous clipboard as it was.
        /// </summary>
        public void Copy()
        {
            var copiedCommands = DetermineCopyCommands();
            if (copiedCommands.Count > 0)
            {
                _clipboard = SerializeHelper.Clone(copiedCommands);
            }
        }

        /// <summary>
        /// Takes command rows whose command has a parent, in row order, then drops any command that
        /// descends from another selected command. Example: sequence S and its child C both
        /// selected gives only S.
        /// </summary>
        private List<IExecCommand> DetermineCopyCommands()
        {
            var selectedCommands =
                from Row row in SelectedRows.OrderBy(row=>row.RowIndex)
                select new { row = row, node = row.Item as ExecCommandNode } into c
                where c.node != null && c.node.ExecCommand != null && c.node.ExecCommand.Parent != null
                select c.node.ExecCommand;

            // The selection query is read again for each command, so the cost grows with the
            // square of the selection size.
            return (from command in selectedCommands                    
                   where !(from ancestor in selectedCommands 
                           where CommandModel.IsDescendantOf(command, ancestor) select ancestor).Any()
                   select command).ToList();
        }

        /// <summary>
        /// Null until the first successful Copy; each control instance has its own.
        /// </summary>
        List<IExecCommand> _clipboard;

        public bool CanPaste
        {
            get
            {
                int index;
                return _clipboard != null 
                    && _clipboard.Count > 0
                    && (DeterminePasteLocation(out index) != null);
            }
        }

        /// <summary>
        /// Inserts a fresh clone of the clipboard one after another from the chosen index, so
        /// pasting twice never inserts the same objects twice. Only the commands that were inserted
        /// are selected and recorded for undo.
        /// </summary>
        public void Paste()
        {
            int index;
            IExecCommand parent = DeterminePasteLocation(out index);
            if (parent != null && _clipboard != null)
            {
                // Cloning again on each paste keeps the clipboard separate from the commands
                // placed in the tree.
                var pasteList = SerializeHelper.Clone(_clipboard);
                var clonedCommands = new List<IExecCommand>();

                foreach (var c in pasteList)
                {
                    // A failed insert shows an error box and does not advance the index, so the
                    // next command goes where the failed one would have gone.
                    try
                    {
                        parent.Commands.Insert(index, c);
                        index++;
                        clonedCommands.Add(c);
                    }
                    catch ( Exception ex)
                    {
                        ErrorBox.Show(ex);
                    }
                }

                if (clonedCommands.Count > 0)
                {
                    UpdateRefresh();
                    SelectCommands(clonedCommands);

                    _undoStack.Push(new UndoRedoInsert(clonedCommands));
                    _redoStack.Clear();
                }
            }
        }

        /// <summary>
        /// Uses the last selected row in row order. A list-end row appends to its owning command; a
        /// command with a parent gets the paste right after it; the root command appends to itself.
        /// Example: a command at index 1 of its parent gives index 2. Any other row gives null, and
        /// pasting is unavailable.
        /// </summary>
        private IExecCommand DeterminePasteLocation(out int index)
        {
            index = -1;
            IExecCommand parent = null;
            if (SelectedRows.Count > 0)
            {
                // The last row in display order decides, so pasting into a multi-row selection
                // lands after the lowest selected row.
                var row = SelectedRows.OfType<Row>().OrderBy(selected => selected.RowIndex).Last();

                ListEndNode lastnode = row.Item as ListEndNode;
                if (lastnode != null)
                {
                    ExecCommandNode ecnode = lastnode.Parent as ExecCommandNode;
                    if (ecnode != null && ecnode.ExecCommand != null)
                    {
                        parent = ecnode.ExecCommand;
                        index = parent.Commands.Count;
                    }
                }

                // Checked after the list-end case; a row that holds neither node type leaves
                // parent null.
                ExecCommandNode node = row.Item as ExecCommandNode;
                if (node != null )
                {
                    if (node.ExecCommand.Parent!= null)
                    {
                        parent = node.ExecCommand.Parent;
                        index = parent.Commands.IndexOf(node.ExecCommand) + 1;            
                    }
                    else
                    {
                        parent = node.ExecCommand;
                        index = parent.Commands.Count;
                    }
                    
                }



            }
            return parent;
        }

        #endregion
    }
}
