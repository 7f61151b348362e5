/*
 * Presents stored measurement procedures as a control with three areas: a database list on top,
 * and below it a tree of loaded command data beside a plot/analysis display. Opening a procedure
 * from the list activates it, builds CommandData for its root command and adds that to the tree's
 * top-level collection. The control also records the procedure in a dictionary that maps each
 * loaded procedure to an unsaved-changes flag. Edits made through context menus, the contextual
 * popup or the options dialog set that flag through OnCommandChanged, which finds the owning
 * procedure by walking to the command's root. Closing or deleting a top-level entry asks whether
 * to save, using shared "to all" flags, and removing it from the collection forgets the procedure.
 * Insertions and nested deletions are recorded on undo/redo stacks that hold command lists; Undo
 * and Redo add or remove the matching tree nodes again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Windows.Media;

using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Graphics;
using LanvaVan.Graphics.Settings;
using LanvaVan.Overall.Settings;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections.Images;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Controls;
using LanvaVan.Utils.Datastore;
using LanvaVan.Shared.Database;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Shared.Windower;
using LanvaVan.Maths.Commands.Fit;
using LanvaVan.Shared.Commands;
using LanvaVan.Shared.ProcedureEditor;
using LanvaVan.Shared.ContextualActions;
using LanvaVan.Shared.ViewData;
using LanvaVan.Shared.Analysis.EquivalentCircuitEditor;

namespace LanvaVan.Shared.DataPresentation
{
    /// <summary>
    /// Owns the tree, display and database view, and keeps the loaded-procedure table, the
    /// save-to-all flags and the undo/redo stacks that its handlers share.
    /// </summary>
    public class DataPresentation : UserControl
    {
        /// <summary>
        /// Keeps the plot/command settings of the database panel.
        /// </summary>
        private FormDataStorage _databasePanelStorage;

        /// <summary>
        /// Outer horizontal split: the database list is in Panel1 and the inner split is in Panel2.
        /// </summary>
        private SplitContainer splitDatabase;
        /// <summary>
        /// Inner split: the command tree is in Panel1 and the display control is in Panel2.
        /// </summary>
        private SplitContainer splitTreeView;
        private CommandDataTreeView _dataTreeView;
        private DataDisplayControl dataDisplayControl;
        private readonly System.ComponentModel.Container components = null;

        /// <summary>
        /// Holds the loaded procedures and whether each of them has unsaved changes.
        /// </summary>
        private Dictionary<ProcedureDescription, bool> _loadedProcedures = new Dictionary<ProcedureDescription, bool>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DataPresentation"/> class.
        /// </summary>
        public DataPresentation()
        {
            // Must run first, because it creates DatabaseViewControl, the tree and the display
            // that the lines below subscribe to and configure.
            InitializeComponent();
            InitializeComponentCustom();

            // Selecting a parameter node and selecting a command node go to the same handler,
            // which falls back to the parameter's owning CommandData.
            _dataTreeView.CommandParameterDataSelected += _dataTreeView_CommandDataSelected;
            _dataTreeView.CommandDataSelected += _dataTreeView_CommandDataSelected;
            _dataTreeView.CommandDataInserted += _dataTreeView_CommandDataInserted;
            _dataTreeView.CommandDataRemoved += _dataTreeView_CommandDataRemoved;
            _dataTreeView.KeyDown += _dataTreeView_KeyDown;
            _dataTreeView.MouseDown += _dataTreeView_MouseDown;
            // Fires after a top-level entry leaves the collection, whether through Delete, Delete
            // all or other code; the handler drops the procedure from the loaded table.
            _dataTreeView.CommandDataCollection.RemoveComplete +=
                new Utils.Collections.GenericCollectionChangeEventhandler<CommandData>(
                    _dataTreeViewCommandDataCollection_RemoveComplete);

            // The menu is rebuilt here and again in SetCulture, so its item texts come from the
            // resources of the current culture.
            DatabaseViewControl.ContextMenuStrip = GetDatabaseViewContextMenu();
            // The storage is tied to the database panel, so that panel's plot and command settings
            // are kept.
            _databasePanelStorage = new FormDataStorage(splitDatabase.Panel1);
            _importExport = new ImportExportProcedure();
        }

        public void SetCulture()
        {
            // Lets the list relocalize itself first; then the menu is replaced so its texts and
            // the item references used in Opening belong to the new menu.
            DatabaseViewControl.SetCulture();

            DatabaseViewControl.ContextMenuStrip = GetDatabaseViewContextMenu();
        }

        private void InitializeComponentCustom()
        {
            // Visibility changes in the display restyle the tree nodes; content changes mark the
            // owning procedure as unsaved.
            dataDisplayControl.VisibleCommandDataChanged += dataDisplayControl_VisibleCommandDataChanged;
            dataDisplayControl.CommandDataChanged += dataDisplayControl_CommandDataChanged;

            EcoImagelist imagelist = new EcoImagelist();
            _dataTreeView.ImageList = imagelist.TheImageList16x16;
        }

        private void dataDisplayControl_CommandDataChanged(object sender, ValueChangeEventArgs<CommandData> e)
        {
            // Only executable commands can be traced to a loaded procedure, so other command kinds
            // do not change any save flag.
            if (e.Value != null && e.Value.Command != null && e.Value.Command is IExecCommand)
            {
                OnCommandChanged(e.Value.Command as IExecCommand);
            }
        }

        void dataDisplayControl_VisibleCommandDataChanged(object sender, ValueChangeEventArgs<List<CommandData>> e)
        {
            // Walks every node at every depth so that nodes whose data is no longer visible lose
            // their bold font as well.
            Function(_dataTreeView.Nodes, TreeNodeFunctionUpdate);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the child controls are disposed by the
            // base control through its Controls collection.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Events

        /// <summary>
        /// Raised with a ValueEventArgs that carries the procedure's OriginalExecCommand, even
        /// though the event is declared as a plain EventHandler.
        /// </summary>
        public event EventHandler SetActiveProcedure;

        protected void OnSetActiveProcedure(ValueEventArgs e)
        {
            if (SetActiveProcedure != null)
                SetActiveProcedure(this, e);
        }

        /// <summary>
        /// Marks the procedure that owns the command as having unsaved changes; a null command is
        /// ignored.
        /// </summary>
        private void OnCommandChanged(IExecCommand command)
        {
            if (command == null)
                return;

            // The lookup goes from the command to its root, so any nested command maps to the
            // procedure whose ExecCommand is that root.
            ProcedureDescription procDesc = FindProcedureDescription(command);

            // A command whose root is not a loaded procedure is treated as an error rather than
            // being ignored.
            if (procDesc == null)
                throw new Exception(Properties.Resources.UnknownCommand);

            LoadedProcedures[procDesc] = true;
        }

        #endregion

        /// <summary>
        /// Designer layout: 652 by 426 overall, with the database list 117 pixels high and the tree
        /// 205 pixels wide. The tree draws its own text so that node fonts can show which data is
        /// visible.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitDatabase = new System.Windows.Forms.SplitContainer();
            this.splitTreeView = new System.Windows.Forms.SplitContainer();
            this.DatabaseViewControl = new LanvaVan.Shared.Database.DatabaseViewControl();
            this._dataTreeView = new LanvaVan.Shared.DataPresentation.CommandDataTreeView();
            this.dataDisplayControl = new LanvaVan.Shared.DataPresentation.DataDisplayControl();
            this.splitDatabase.Panel1.SuspendLayout();
            this.splitDatabase.Panel2.SuspendLayout();
            this.splitDatabase.SuspendLayout();
            this.splitTreeView.Panel1.SuspendLayout();
            this.splitTreeView.Panel2.SuspendLayout();
            this.splitTreeView.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitDatabase
            // 
            this.splitDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitDatabase.Location = new System.Drawing.Point(0, 0);
            this.splitDatabase.Name = "splitDatabase";
            this.splitDatabase.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitDatabase.Panel1
            // 
            this.splitDatabase.Panel1.Controls.Add(this.DatabaseViewControl);
            // 
            // splitDatabase.Panel2
            // 
            this.splitDatabase.Panel2.Controls.Add(this.splitTreeView);
            this.splitDatabase.Size = new System.Drawing.Size(652, 426);
            this.splitDatabase.SplitterDistance = 117;
            this.splitDatabase.TabIndex = 5;
            // 
            // splitTreeView
            // 
            this.splitTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitTreeView.Location = new System.Drawing.Point(0, 0);
            this.splitTreeView.Name = "splitTreeView";
            // 
            // splitTreeView.Panel1
            // 
            this.splitTreeView.Panel1.Controls.Add(this._dataTreeView);
            // 
            // splitTreeView.Panel2
            // 
            this.splitTreeView.Panel2.Controls.Add(this.dataDisplayControl);
            this.splitTreeView.Size = new System.Drawing.Size(652, 305);
            this.splitTreeView.SplitterDistance = 205;
            this.splitTreeView.TabIndex = 0;
            // 
            // DatabaseViewControl
            // 
            this.DatabaseViewControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DatabaseViewControl.Location = new System.Drawing.Point(0, 0);
            this.DatabaseViewControl.Name = "DatabaseViewControl";
            this.DatabaseViewControl.SelectedIndex = -1;
            this.DatabaseViewControl.Size = new System.Drawing.Size(652, 117);
            this.DatabaseViewControl.SortField = "_text";
            this.DatabaseViewControl.SortOrder = System.Windows.Forms.SortOrder.None;
            this.DatabaseViewControl.TabIndex = 2;
            this.DatabaseViewControl.DoubleClick += new System.EventHandler(_databaseViewControl_DoubleClick);
            // 
            // _dataTreeView
            // 
            this._dataTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._dataTreeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this._dataTreeView.FullRowSelect = true;
            this._dataTreeView.HideSelection = false;
            this._dataTreeView.Location = new System.Drawing.Point(0, 0);
            this._dataTreeView.Name = "_dataTreeView";
            this._dataTreeView.Size = new System.Drawing.Size(205, 305);
            this._dataTreeView.TabIndex = 4;
            // 
            // dataDisplayControl
            // 
            this.dataDisplayControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataDisplayControl.Location = new System.Drawing.Point(0, 0);
            this.dataDisplayControl.MinimumSize = new System.Drawing.Size(32, 24);
            this.dataDisplayControl.Name = "dataDisplayControl";
            this.dataDisplayControl.SelectedViewMode = LanvaVan.Shared.DataPresentation.DataDisplayControl.enumSelectedViewMode.Plot2d;
            this.dataDisplayControl.Size = new System.Drawing.Size(443, 305);
            this.dataDisplayControl.TabIndex = 0;
            // 
            // DataPresentation
            // 
            this.Controls.Add(this.splitDatabase);
            this.Name = "DataPresentation";
            this.Size = new System.Drawing.Size(652, 426);
            this.splitDatabase.Panel1.ResumeLayout(false);
            this.splitDatabase.Panel2.ResumeLayout(false);
            this.splitDatabase.ResumeLayout(false);
            this.splitTreeView.Panel1.ResumeLayout(false);
            this.splitTreeView.Panel2.ResumeLayout(false);
            this.splitTreeView.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Gets or sets the splitter distance.
        /// </summary>
        public int SplitterDatabaseDistance
        {
            // Reports the pixel height of the database list panel.
            get { return this.splitDatabase.SplitterDistance; }
            set
            {
                // SplitContainer throws when a distance breaks panel minimum sizes or exceeds the
                // control size; any exception is caught, so a restored value that does not fit
                // leaves the current distance unchanged.
                try
                {
                    this.splitDatabase.SplitterDistance = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Gets or sets the splitter setting of the commands panel.
        /// </summary>
        public int SplitterCommandsDistance
        {
            // Reports the pixel width of the tree panel.
            get { return this.splitTreeView.SplitterDistance; }
            set
            {
                // Catches any exception, as the database splitter does, so an impossible width is
                // dropped and the current width stays.
                try
                {
                    this.splitTreeView.SplitterDistance = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Gets or sets the splitter distance of the plot panel.
        /// </summary>
        public int SplitterPlotDistance
        {
            // Reads through to the split container inside the display control's plot view.
            get { return this.dataDisplayControl.PlotContainer.SplitterDistance; }
            set
            {
                // An out-of-range distance is swallowed, so callers restoring saved layouts need
                // not check the current control size.
                try
                {
                    this.dataDisplayControl.PlotContainer.SplitterDistance = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Gets or sets the splitter analysis distance.
        /// </summary>
        public int SplitterAnalysisDistance
        {
            // Reads through to the split container inside the display control's analysis view.
            get { return this.dataDisplayControl.AnalysisContainer.SplitterDistance; }
            set
            {
                // Any exception is caught, so restoring a layout never fails here.
                try
                {
                    this.dataDisplayControl.AnalysisContainer.SplitterDistance = value;
                }
                catch
                {
                }
            }
        }

        #region properties

        /// <summary>
        /// Holds the results of the latest rerun; every command handler that reruns assigns it.
        /// </summary>
        public List<LanvaVan.Utils.Sequencer.ResultInfo> ResultInfoList
        {
            get { return _resultInfoList; }
            set
            {
                // Each assignment raises ResultInfoChanged, even when the same list is assigned
                // again.
                _resultInfoList = value;
                OnResultInfoChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Subscribers learn of new rerun results through this event rather than by polling the
        /// property.
        /// </summary>
        public event EventHandler ResultInfoChanged;

        private void OnResultInfoChanged(EventArgs e)
        {
            if (ResultInfoChanged != null)
                ResultInfoChanged(this, e);
        }

        /// <summary>
        /// Gets or sets the convert method.
        /// </summary>
        public ProcedureDescription.ConvertMethodDelegate ConvertMethod { get; set; }

        /// <summary>
        /// Gets or sets the loaded procedures and whether each of them has unsaved changes.
        /// </summary>
        private Dictionary<ProcedureDescription, bool> LoadedProcedures
        {
            // Keys are the open procedures. A value of true means the procedure changed since it
            // was last saved; a value of false means it matches its file.
            get { return _loadedProcedures; }
            set { _loadedProcedures = value; }
        }

        /// <summary>
        /// Gets or sets the database view control.
        /// </summary>
        public DatabaseViewControl DatabaseViewControl { get; set; }

        /// <summary>
        /// Gets the data tree view.
        /// </summary>
        public CommandDataTreeView CommandDataTreeView
        {
            // Exposes the tree, whose CommandDataCollection holds exactly one top-level entry per
            // loaded procedure.
            get { return _dataTreeView; }
        }

        /// <summary>
        /// Gets the data display control.
        /// </summary>
        public DataDisplayControl DataDisplayControl
        {
            // Exposes the display control that draws the selected and visible command data.
            get { return dataDisplayControl; }
        }

        public DataDisplayControl.enumSelectedViewMode SelectedViewMode
        {
            // Passes straight through to the display control, which chooses between its plot and
            // analysis views.
            get { return this.dataDisplayControl.SelectedViewMode; }
            set { this.dataDisplayControl.SelectedViewMode = value; }
        }

        #endregion

        #region Context menu

        /// <summary>
        /// Builds a submenu of the signals of commandData, then recursively adds a submenu for its
        /// parent. For a command C with parent P and grandparent R, the result is C's signals
        /// followed by item P, and item P holds P's signals followed by item R.
        /// </summary>
        private ToolStripMenuItem CreateToolStripMenuItem(CommandData commandData)
        {
            // The recursion ends at the top of the hierarchy, where Parent is null.
            if (commandData == null)
                return null;

            List<ICommandParameter> signalList = CommandDataController.GetAllSignals(commandData);

            // A level with no signals returns null, which also stops the chain there, so ancestors
            // above such a level are not offered.
            if (signalList == null || signalList.Count == 0)
                return null;

            ToolStripMenuItem itemTop = new ToolStripMenuItem(commandData.Text, null);

            foreach (CommandParameter signalCommandParameter in signalList)
            {
                // Clicking the body of a split button links the selected parameter to this signal;
                // the drop-down offers to apply the choice to several signal sets instead.
                ToolStripSplitButton splitButton = new ToolStripSplitButton(signalCommandParameter.Text, null, CommandParameterData_ContextMenuClick);
                splitButton.TextAlign = ContentAlignment.MiddleLeft;
                splitButton.TextImageRelation = TextImageRelation.ImageBeforeText;
                // The Tag carries the signal into all three handlers, which read it back as a
                // CommandParameter.
                splitButton.Tag = signalCommandParameter;

                splitButton.DropDownItems.Add(Properties.Resources.StringParameterApplySelected, null, CommandParameterData_ApplyToSelected).Tag = signalCommandParameter;
                splitButton.DropDownItems.Add(Properties.Resources.StringParameterApplyAll, null, CommandParameterData_ApplyToAll).Tag = signalCommandParameter;
                // Width is set to the preferred size for empty constraints, so each button fits
                // its text.
                splitButton.Width = splitButton.GetPreferredSize(new Size()).Width;

                itemTop.DropDownItems.Add(splitButton);
            }

            ToolStripMenuItem itemParent = CreateToolStripMenuItem(commandData.Parent);
            if (itemParent != null)
                itemTop.DropDownItems.Add(itemParent);

            return itemTop;
        }

        /// <summary>
        /// Builds the top-level strip in the same way as CreateToolStripMenuItem, but only for
        /// signals whose value is a list. The ancestor submenus added at the end still list every
        /// signal.
        /// </summary>
        private ContextMenuStrip CreateContextMenuStrip(CommandData commandData)
        {
            if (commandData == null)
                return null;

            List<ICommandParameter> signalList = CommandDataController.GetAllSignals(commandData);

            if (signalList == null || signalList.Count == 0)
                return null;

            ContextMenuStrip contextMenu = new ContextMenuStrip();

            foreach (CommandParameter signalCommandParameter in signalList)
            {
                // Signals whose value is not an IList are skipped at this level.
                if (!(signalCommandParameter.Value is IList))
                    continue;

                ToolStripSplitButton splitButton = new ToolStripSplitButton(signalCommandParameter.Text, null, CommandParameterData_ContextMenuClick);
                splitButton.TextAlign = ContentAlignment.MiddleLeft;
                splitButton.TextImageRelation = TextImageRelation.ImageBeforeText;
                splitButton.Tag = signalCommandParameter;

                splitButton.DropDownItems.Add(Properties.Resources.StringParameterApplySelected, null, CommandParameterData_ApplyToSelected).Tag = signalCommandParameter;
                splitButton.DropDownItems.Add(Properties.Resources.StringParameterApplyAll, null, CommandParameterData_ApplyToAll).Tag = signalCommandParameter;
                splitButton.Width = splitButton.GetPreferredSize(new Size()).Width;

                contextMenu.Items.Add(splitButton);
            }

            ToolStripMenuItem itemParent = CreateToolStripMenuItem(commandData.Parent);
            if (itemParent != null)
                contextMenu.Items.Add(itemParent);

            return contextMenu;
        }

        /// <summary>
        /// Right-click on a parameter node: only signal parameters get a menu. The menu offers the
        /// signals of the parameter's owner's parent CommandData, that is, the level that feeds the
        /// owning command.
        /// </summary>
        private ContextMenuStrip CreateContextMenu(CommandParameterData parameter)
        {
            if (!(parameter.Parameter is SignalCommandParameter))
                return null;

            if (parameter.Parent == null)
                return null;

            // CreateContextMenuStrip returns null when there is no grandparent data, so no menu
            // appears for parameters of top-level commands.
            return CreateContextMenuStrip(parameter.Parent.Parent);
        }

        /// <summary>
        /// Menu for a command node, or, when command is null, only the global items: delete all and
        /// undo/redo. Items are added in a fixed order, and separators are inserted only between
        /// non-empty groups.
        /// </summary>
        private ContextMenuStrip CreateContextMenu(CommandData command)
        {
            ContextMenuStrip contextMenu = new ContextMenuStrip();

            EcoImagelist l_ImageList = new EcoImagelist();

            if (command != null)
            {
                contextMenu.Items.Add(Properties.Resources.PlotOptions + "...", null, CommandData_ContextMenuPlotSettings)
                    .Tag = command;

                contextMenu.Items.Add(Properties.Resources.Properties + "...", null, CommandData_ContextMenuProperties)
                    .Tag = command;

                contextMenu.Items.Add(new ToolStripSeparator());

                // Only sequences of type ExtendedSequence can be rerun from here.
                if (command.Command is ExtendedSequence)
                {
                    contextMenu.Items.Add(Properties.Resources.StringReRun, null, CommandData_ContextMenuReRun)
                        .Tag = command;
                    contextMenu.Items.Add(new ToolStripSeparator());
                }

                // Export is offered only when the command has all three parameters, because the
                // handler links exactly these three names to the export command.
                if (command.Command.CommandParameters13.Contains("Frequency") &&
                    command.Command.CommandParameters13.Contains("H_Real") &&
                    command.Command.CommandParameters13.Contains("H_Imaginary"))
                {
                    ToolStripItem exportZViewItem = contextMenu.Items.Add(ViewData.Resources.ExportToZViewCommand + "...");
                    exportZViewItem.Click += ExportToZViewClick;
                    exportZViewItem.Tag = command;
                    contextMenu.Items.Add(new ToolStripSeparator());
                }

                SignalSetCommand signalSetCommand = command.Command as SignalSetCommand;
                // The windower and indexer entries apply to commands that produce signals, but not
                // to signal set plots themselves.
                if (signalSetCommand == null && CommandDataController.GetAllSignals(command).Count > 0)
                {
                    contextMenu.Items.Add(Properties.Resources.StringSignalWindowerAdd, null, CommandData_ContextMenuAddSignalWindowerClick)
                        .Tag = command;

                    // Commands that already have an Index parameter are not offered another
                    // indexer.
                    if (!command.Command.CommandParameters13.Contains("Index"))
                    {
                        ToolStripItem item = contextMenu.Items.Add("", null, CommandData_ContextMenuAddIndexer);
                        // A fresh indexer is made from the factory for each menu build; its own
                        // Text becomes the menu label.
                        item.Tag = new TagCommand(command, DefaultCommandFactory.DefaultFromFactory("IndexerCommand") as IExecCommand);
                        item.Text = (item.Tag as TagCommand).AnalysisCommand.Text;
                    }
                }

                // A signal set with both axes linked can be windowed to the X range currently
                // shown in the plot.
                if (signalSetCommand != null && signalSetCommand.X != null && signalSetCommand.Y != null)
                {
                    contextMenu.Items.Add(Properties.Resources.WindowerFromXAxis, null, CommandData_ContextMenuCreateWindowerFromXAxisClick)
                        .Tag = command;
                }

                #region Plot Specific Commands

                // The plot and analysis menus are built by their own classes; their items are
                // moved into a submenu here, and their added-command events feed the shared
                // insertion path.
                PlotContextMenu plotCommandMenu = new PlotContextMenu(command.ExecCommand);
                if (plotCommandMenu.Items.Count > 0)
                {
                    plotCommandMenu.PlotCommandAdded += ContextualCommandAdded;
                    contextMenu.Items.Add(new ToolStripMenuItem(Properties.Resources.AddPlot, null, plotCommandMenu.Items.OfType<ToolStripMenuItem>().ToArray()));
                }
                #endregion

                #region AnalyseMenu

                AnalysisContextMenu analysisCommandMenu = new AnalysisContextMenu(command.ExecCommand);
                if (analysisCommandMenu.Items.Count > 0)
                {
                    analysisCommandMenu.AnalysisCommandAdded += ContextualCommandAdded;
                    contextMenu.Items.Add(new ToolStripMenuItem(Properties.Resources.ContextAddAnalysis, null, analysisCommandMenu.Items.OfType<ToolStripMenuItem>().ToArray()));
                }

                #endregion

                #region My commands

                var myCommandsMenu = CreateMyCommandsContextMenu(command);
                if (myCommandsMenu != null)
                    contextMenu.Items.Add(myCommandsMenu);

                #endregion

                if (command.Command is SignalSetCommand)
                {
                    ToolStripMenuItem copyMenu = CreateCopyToMeasurementMenu();
                    contextMenu.Items.Add(copyMenu);
                }

                contextMenu.Items.Add(Properties.Resources.StringSignalSetShowAll, null, CommandData_ContextMenuShowSignalsClick)
                    .Tag = command;
                contextMenu.Items.Add(Properties.Resources.StringSignalSetHideAll, null, CommandData_ContextMenuHideSignalsClick)
                    .Tag = command;

                // Circle fits get an extra entry. Its Tag is the fit command itself rather than
                // the CommandData, and the lambda reads it back.
                if (command.Command is ElectrochemicalCircleFitCommand)
                {
                    contextMenu.Items.Add(new ToolStripSeparator());
                    EventHandler eventHandler = (sender, e) =>
                    {
                        ToolStripMenuItem clickedItem = sender as ToolStripMenuItem;
                        if (clickedItem != null)
                        {
                            ElectrochemicalCircleFitCommand fitCommand = clickedItem.Tag as ElectrochemicalCircleFitCommand;
                            if (fitCommand != null)
                            {
                                fitCommand.CopyAsEquivalentCircuit();
                            }
                        }
                    };

                    contextMenu.Items.Add(Properties.Resources.ContextMenuCopyAsEquivalentCircuit, null, eventHandler).Tag = command.Command;
                }

                // Skips a second separator when the last group already ended with one.
                if (!(contextMenu.Items[contextMenu.Items.Count - 1] is ToolStripSeparator))
                    contextMenu.Items.Add(new ToolStripSeparator());

                // Top-level entries are whole procedures, so they get Save and Delete from view.
                // Nested commands get Save in 'My commands' and Delete, which removes the command
                // from its parent. This reads the selected node, so the menu assumes the
                // right-clicked node is the selected one.
                if (CommandDataTreeView.CommandDataCollection.Contains(((DataTreeNode)CommandDataTreeView.SelectedNode).CommandData))
                {
                    contextMenu.Items.Add(Properties.Resources.SaveDataInDatabase, l_ImageList.Images16x16[(int)EcoImagelist.Image16x16Name.SaveDatabase], CommandData_ContextMenuSave)
                        .Tag = command;
                    contextMenu.Items.Add(Properties.Resources.DeleteFromView, l_ImageList.Images16x16[(int)EcoImagelist.Image16x16Name.Delete], CommandData_DeleteClick)
                        .Tag = command;
                }
                else
                {
                    contextMenu.Items.Add("Save in 'My commands'", null, CommandData_ContextMenuSaveCommand)
                        .Tag = command;
                    contextMenu.Items.Add(Properties.Resources.Delete, l_ImageList.Images16x16[(int)EcoImagelist.Image16x16Name.Delete], CommandData_DeleteClick)
                        .Tag = command;
                }
            }

            // Separates the command items from the global Delete all item, but only when command
            // items exist.
            if (contextMenu.Items.Count > 0)
                contextMenu.Items.Add(new ToolStripSeparator());

            contextMenu.Items.Add(Properties.Resources.DeleteAllFromView, l_ImageList.Images16x16[(int)EcoImagelist.Image16x16Name.Delete], CommandData_DeleteAllClick);

            // Undo and Redo items show the Text of the action on top of each stack; the shortcut
            // keys shown match the tree's KeyDown handling.
            if (_undoStack.Count > 0 || _redoStack.Count > 0)
            {
                contextMenu.Items.Add(new ToolStripSeparator());

                if (_undoStack.Count > 0)
                {
                    ToolStripMenuItem itemUndo = new ToolStripMenuItem("Undo " + _undoStack.Peek().Text, l_ImageList.Images16x16[(int)EcoImagelist.Image16x16Name.Undo], (sender, e) => Undo());
                    itemUndo.ShortcutKeys = Keys.Z | Keys.Control;
                    contextMenu.Items.Add(itemUndo);
                }

                if (_redoStack.Count > 0)
                {
                    ToolStripMenuItem itemRedo = new ToolStripMenuItem("Redo " + _redoStack.Peek().Text, l_ImageList.Images16x16[(int)EcoImagelist.Image16x16Name.Redo], (sender, e) => Redo());
                    itemRedo.ShortcutKeys = Keys.Y | Keys.Control;
                    contextMenu.Items.Add(itemRedo);
                }
            }

            return contextMenu;
        }

        #region CopyToMeasurement
        /// <summary>
        /// Raised with the plot slot number, from 1 to 4, chosen in the copy submenu.
        /// </summary>
        public event ValueEventHandler<int> CopyToMeasurementClicked;

        protected void OnCopyToMeasurementClicked(object sender, ValueEventArgs<int> args)
        {
            if (CopyToMeasurementClicked != null)
                CopyToMeasurementClicked(sender, args);
        }

        /// <summary>
        /// Builds a submenu with four fixed plot targets that share one click handler.
        /// </summary>
        private ToolStripMenuItem CreateCopyToMeasurementMenu()
        {
            ToolStripMenuItem copyMenu = new ToolStripMenuItem(Properties.Resources.ContextMenuCopyToMeasurement);
            EventHandler handler = (sender, e) =>
            {
                // The slot is the clicked item's position in the submenu plus one; for example the
                // third entry has index 2 and reports 3.
                int index = copyMenu.DropDownItems.IndexOf(sender as ToolStripItem) + 1;
                OnCopyToMeasurementClicked(sender, new ValueEventArgs<int>(index));
            };
            copyMenu.DropDownItems.Add(new ToolStripMenuItem(Properties.Resources.ContextMenuMeasurementPlot1, null, handler));
            copyMenu.DropDownItems.Add(new ToolStripMenuItem(Properties.Resources.ContextMenuMeasurementPlot2, null, handler));
            copyMenu.DropDownItems.Add(new ToolStripMenuItem(Properties.Resources.ContextMenuMeasurementPlot3, null, handler));
            copyMenu.DropDownItems.Add(new ToolStripMenuItem(Properties.Resources.ContextMenuMeasurementPlot4, null, handler));
            return copyMenu;
        }
        #endregion

        /// <summary>
        /// Lists stored "My commands" that can be attached to this command. A stored command
        /// qualifies only when every parameter that needs an auto-link finds a matching signal
        /// here. Returns null when none qualifies.
        /// </summary>
        private ToolStripMenuItem CreateMyCommandsContextMenu(CommandData command)
        {
            if (command == null || command.ExecCommand == null || command.ExecCommand.CommandParameters13 == null || CommandDatabase.Instance == null)
                return null;

            var itemTop = new ToolStripMenuItem(Properties.Resources.UserCommands);
            itemTop.Tag = command;

            foreach (var description in CommandDatabase.Instance.GetCollectionValues())
            {
                IExecCommand execCommand = description.Command as IExecCommand;
                if (execCommand != null)
                {
                    // A stored command with no parameters starts as false and is never offered.
                    bool hasAutoLinks = execCommand.CommandParameters13.Count > 0;
                    foreach (ICommandParameter parameter in execCommand.CommandParameters13)
                    {
                        if (parameter.AutoLinkNeeded)
                        {
                            // A missing AutoLink, or no matching signal in the selected command,
                            // rules the whole stored command out.
                            if (parameter.AutoLink == null || command.ExecCommand.CommandParameters13.FindSignal(parameter.AutoLink) == null)
                            {
                                hasAutoLinks = false;
                                break;
                            }
                        }
                    }
                    if (hasAutoLinks)
                    {
                        var item = itemTop.DropDownItems.Add(execCommand.Text, null, CommandData_ContextMenuAddAutoLinkClick);
                        // Each menu item carries its own clone, so choosing the same entry twice
                        // inserts two separate commands.
                        item.Tag = new TagCommand(command, SerializeHelper.Clone(execCommand));
                    }
                }
            }

            if (itemTop.DropDownItems.Count > 0)
                return itemTop;

            return null;
        }

        /// <summary>
        /// Inserts the indexer built with the menu under the selected command, adds its node,
        /// reruns it and marks the procedure as changed. No undo entry is recorded here.
        /// </summary>
        private void CommandData_ContextMenuAddIndexer(object sender, EventArgs e)
        {
            TagCommand tagCommand = (sender as ToolStripMenuItem).Tag as TagCommand;

            Cursor previous = this.Cursor;
            try
            {
                this.Cursor = Cursors.WaitCursor;

                // The command is attached to the model before its CommandData is built, so the
                // builder finds it under its parent.
                tagCommand.CommandData.Command.Commands.Add(tagCommand.AnalysisCommand);
                CommandDataController.AddCommandData(tagCommand.AnalysisCommand, tagCommand.CommandData);

                // Rerunning only the new indexer, with false as the flag, fills its results
                // without running the whole procedure.
                ResultInfoList = CommandModel.ReRun(tagCommand.AnalysisCommand, false);
                OnCommandChanged(tagCommand.CommandData.ExecCommand);
            }
            finally
            {
                this.Cursor = previous;
            }
        }

        /// <summary>
        /// Reruns the command passed as sender and redraws everything, showing a wait cursor while
        /// it runs.
        /// </summary>
        private void SignalWindower_ContextMenuRun(object sender, EventArgs e)
        {
            Cursor previous = this.Cursor;
            try
            {
                this.Cursor = Cursors.WaitCursor;

                ResultInfoList = CommandModel.ReRun(sender as IExecCommand, false);
                dataDisplayControl.DrawAll();
            }
            finally
            {
                this.Cursor = previous;
            }
        }

        /// <summary>
        /// Opens the options dialog for a command, seeded with the merged 2D/3D dataset, plot and
        /// drawable settings. The command and the dialog are kept in fields so the dialog's Apply
        /// button can write settings while the modal dialog is still open.
        /// </summary>
        private void CommandData_ContextMenuPlotSettings(object sender, EventArgs e)
        {
            ToolStripItem item = sender as ToolStripItem;
            if (item == null)
                return;

            CommandData commandData = item.Tag as CommandData;
            // Only executable commands carry a GeneralSettingsTable that can store the result.
            if (!(commandData.Command is IExecCommand))
                return;

            _execCommand = (IExecCommand)commandData.Command;
            // A command without settings gets an empty table, so ApplyNewOptions can assign the
            // six tables.
            if (_execCommand.GeneralSettingsTable == null)
                _execCommand.GeneralSettingsTable = new GeneralSettingsTable();

            if (_execCommand.GeneralSettingsTable == null)
                return;

            _dlgOptions = new OptionsDialog();
            _dlgOptions.SetNPlotSettings
            (
                CommandDataController.GetMergedNPlotDatasetSettingsTable2D(commandData).Clone() as NPlotDatasetSettingsTable,
                CommandDataController.GetMergedNPlotDatasetSettingsTable3D(commandData).Clone() as NPlotDatasetSettingsTable,

                CommandDataController.GetMergedNPlotSettingsTable2D(commandData).Clone() as NPlotSettingsTable2D,
                CommandDataController.GetMergedNPlotSettingsTable3D(commandData).Clone() as NPlotSettingsTable3D,

                CommandDataController.GetMergedNPlotDrawableSettingsTable2D(commandData).Clone() as NPlotDrawableSettingsTable,
                CommandDataController.GetMergedNPlotDrawableSettingsTable3D(commandData).Clone() as NPlotDrawableSettingsTable
            );

            // The Apply button and the OK button both go through ApplyNewOptions; Cancel keeps
            // whatever Apply already wrote.
            _dlgOptions.Apply_Click += new EventHandler(dlgOptions_Apply_Click);

            if (_dlgOptions.ShowDialog() == DialogResult.OK)
            {
                ApplyNewOptions(_dlgOptions, _execCommand);
            }

            // Unsubscribing a new delegate instance works because delegate equality compares the
            // target and the method.
            _dlgOptions.Apply_Click -= new EventHandler(dlgOptions_Apply_Click);
            _dlgOptions = null;

            _execCommand = null;
        }

        /// <summary>
        /// Uses the fields set by CommandData_ContextMenuPlotSettings, so it is only meaningful
        /// while that dialog is open.
        /// </summary>
        void dlgOptions_Apply_Click(object sender, EventArgs e)
        {
            ApplyNewOptions(_dlgOptions, _execCommand);
        }

        /// <summary>
        /// Replaces all six setting tables of the command with the dialog's tables, then redraws
        /// the tree and display and marks the procedure as changed.
        /// </summary>
        private void ApplyNewOptions(OptionsDialog dlgOptions, IExecCommand execCommand)
        {
            execCommand.GeneralSettingsTable.NPlotDatasetSettingsTable2D = dlgOptions.DatasetSettings2D;
            execCommand.GeneralSettingsTable.NPlotDatasetSettingsTable3D = dlgOptions.DatasetSettings3D;
            execCommand.GeneralSettingsTable.NPlotSettingsTable2D = dlgOptions.NPlotSettings2D;
            execCommand.GeneralSettingsTable.NPlotSettingsTable3D = dlgOptions.NPlotSettings3D;
            execCommand.GeneralSettingsTable.NPlotDrawableSettingsTable2D = dlgOptions.DrawableSettings2D;
            execCommand.GeneralSettingsTable.NPlotDrawableSettingsTable3D = dlgOptions.DrawableSettings3D;

            _dataTreeView.Refresh();
            dataDisplayControl.DrawAll();
            OnCommandChanged(execCommand);
        }

        /// <summary>
        /// Lets the contextual helper create a windower for the command; a null result means
        /// nothing was added. Otherwise the windower goes through the shared insertion path, which
        /// adds the node, reruns and records undo.
        /// </summary>
        private void CommandData_ContextMenuAddSignalWindowerClick(object sender, EventArgs e)
        {
            ToolStripItem clickedItem = sender as ToolStripItem;
            if (clickedItem == null)
                return;

            CommandData commandData = clickedItem.Tag as CommandData;

            SignalWindowerCommand signalWindowerCommand = ContextualActions.ContextualActions.AddWindower(commandData.Command as IExecCommand, false);
            if (signalWindowerCommand == null)
                return;

            ContextualCommandAdded(this, new ValueEventArgs<IExecCommand>(signalWindowerCommand));
        }

        /// <summary>
        /// Creates a windower on the signal that the plot's X axis shows, bounded by the visible X
        /// range. For example, if the axis shows 0.2 to 1.5, the windower gets one boundary from
        /// 0.2 to 1.5.
        /// </summary>
        private void CommandData_ContextMenuCreateWindowerFromXAxisClick(object sender, EventArgs e)
        {
            CommandData commandData = (CommandData)((ToolStripMenuItem)sender).Tag;

            SignalSetCommand signalSet = (SignalSetCommand)commandData.Command;

            // The windower windows the signal of the plot's parent that the plot's X shows.
            ICommandParameter clParameter = CommandModel.FindAllReferencingCommandParameters(signalSet, signalSet.CommandParameters13["X"])
                .FirstOrDefault(p => signalSet.Parent.CommandParameters13.Contains(p));

            // If no referencing parameter belongs to the plot's parent, there is nothing to window
            // and nothing is added.
            if (clParameter == null)
                return;

            // WorldMin and WorldMax are the current view limits, so zooming before the click
            // changes the window.
            double xMin = dataDisplayControl.Plot2D.InnerPlotSurface2D.XAxis.WorldMin;
            double xMax = dataDisplayControl.Plot2D.InnerPlotSurface2D.XAxis.WorldMax;

            SignalWindowerCommand signalWindowerCommand = new SignalWindowerCommand();
            signalWindowerCommand.CommandParameters13["Source"].LinkTo(clParameter);
            signalWindowerCommand.Boundaries.Add(new SignalBoundary(xMin, xMax));


            // The windower is attached beside the plot under the same parent, and then goes
            // through the shared insertion path.
            signalSet.Parent.Commands.Add(signalWindowerCommand);
            ContextualCommandAdded(this, new ValueEventArgs<IExecCommand>(signalWindowerCommand));
        }


        /// <summary>
        /// Inserts a stored "My command" under the selected command and links each of its auto-link
        /// parameters to a signal of that command. The insertion is recorded for undo and the new
        /// node is selected.
        /// </summary>
        private void CommandData_ContextMenuAddAutoLinkClick(object sender, EventArgs e)
        {
            ToolStripItem clickedItem = sender as ToolStripItem;
            if (clickedItem == null)
                return;

            TagCommand tagCommand = clickedItem.Tag as TagCommand;
            if (tagCommand == null)
                return;

            tagCommand.CommandData.ExecCommand.Commands.Add(tagCommand.AnalysisCommand);
            foreach (ICommandParameter parameter in tagCommand.AnalysisCommand.CommandParameters13)
            {
                if (parameter.AutoLinkNeeded && parameter.AutoLink != null)
                {
                    IExecCommand command = tagCommand.CommandData.ExecCommand;
                    ICommandParameter source = command.CommandParameters13.FindSignal(parameter.AutoLink);

                    // Follows windowed signals back to their unwindowed source, moving command to
                    // the source's owner. The loop stops at a non-windowed signal or at null.
                    while (source is WindowedSignalCommandParameter)
                    {
                        source = (source as WindowedSignalCommandParameter).SourceParameter;
                        if (source != null)
                            command = source.Parent;
                    }
                    if (source != null && source.Parent is SignalBuilderCommand)
                    {
                        // Signals from a signal builder are filtered against its cyclic
                        // voltammetry provider; if there are several, the last one wins.
                        foreach (ICommand provider in (source.Parent as SignalBuilderCommand).Providers)
                        {
                            if (provider is FHCyclicVoltammetry2)
                            {
                                command = (FHCyclicVoltammetry2)provider;
                            }
                        }
                    }


                    // The filtered names are derived from the resolved command, but the signal is
                    // still looked up in the selected command, so the link stays local to it.
                    List<string> filteredList = CommandHelper.FilterParameterAutoLink(command, parameter);
                    ICommandParameter sourceParameter = tagCommand.CommandData.ExecCommand.CommandParameters13.FindSignal(filteredList);

                    if (sourceParameter != null)
                        parameter.LinkTo(sourceParameter);
                }
            }

            CommandDataController.AddCommandData(tagCommand.AnalysisCommand, tagCommand.CommandData);

            // A new insertion makes older redo entries invalid, so the redo stack is cleared.
            _undoStack.Push(new UndoRedoInsert(new List<IExecCommand>() { tagCommand.AnalysisCommand }));
            _redoStack.Clear();

            CommandData commandData = CommandDataController.FindCommandData(tagCommand.AnalysisCommand, tagCommand.CommandData);
            if (commandData != null)
                _dataTreeView.SelectedCommandData = commandData;

            OnCommandChanged(tagCommand.CommandData.ExecCommand);
        }

        /// <summary>
        /// Adds a signal set plot over the first three signals of the command, repeating signals
        /// when fewer exist. With two signals A and B the axes are A, B, B; with one signal all
        /// three are A.
        /// </summary>
        private void CommandData_ContextMenuAddSignalsClick(object sender, EventArgs e)
        {
            ToolStripItem clickedItem = sender as ToolStripItem;
            if (clickedItem == null)
                return;

            CommandData commandData = clickedItem.Tag as CommandData;

            List<ICommandParameter> signalSetContent = CommandDataController.GetAllSignals(commandData);

            // With no signals a message is shown and no plot is created.
            if (signalSetContent.Count < 1)
            {
                MessageBox.Show(Properties.Resources.StringNoSignalsToPlot);
                return;
            }

            SignalSetCommand signalSetCommand = new SignalSetCommand(
                signalSetContent[0],
                signalSetContent.Count > 1 ? signalSetContent[1] : signalSetContent[0],
                signalSetContent.Count > 2 ? signalSetContent[2] : (signalSetContent.Count > 1 ? signalSetContent[1] : signalSetContent[0]));

            // Attached to the model first, then given view data, then mirrored in the tree, in the
            // same order as the other insertion paths.
            commandData.Command.Commands.Add(signalSetCommand);
            ViewDataElementHelper.ApplyViewData(signalSetCommand);
            CommandDataController.AddCommandData(signalSetCommand, commandData);

            OnCommandChanged(commandData.Command as IExecCommand);
        }

        /// <summary>
        /// Routes the Properties entry to EditProperties with the CommandData stored on the item.
        /// </summary>
        private void CommandData_ContextMenuProperties(object sender, EventArgs e)
        {
            ToolStripItem clickedItem = sender as ToolStripItem;
            if (clickedItem == null)
                return;

            CommandData commandData = clickedItem.Tag as CommandData;

            EditProperties(commandData);
        }

        /// <summary>
        /// Saves the whole procedure that owns the clicked command.
        /// </summary>
        private void CommandData_ContextMenuSave(object sender, EventArgs e)
        {
            ToolStripItem item = sender as ToolStripItem;
            if (item == null)
                return;

            CommandData commandData = item.Tag as CommandData;

            ProcedureDescription procDesc;
            procDesc = FindProcedureDescription(commandData.Command as IExecCommand);

            // An unknown root means the command is not part of any loaded procedure, which is
            // treated as an error.
            if (procDesc == null)
                throw new Exception(Properties.Resources.UnknownCommand);

            SaveProcedure(procDesc);
        }

        /// <summary>
        /// Reruns the whole sequence with true as the flag, unlike the partial reruns used for
        /// inserted commands, then redraws.
        /// </summary>
        private void CommandData_ContextMenuReRun(object sender, EventArgs e)
        {
            ToolStripItem item = sender as ToolStripItem;
            if (item == null)
                return;

            CommandData commandData = item.Tag as CommandData;
            if (commandData == null)
                return;

            Cursor previous = this.Cursor;
            try
            {
                this.Cursor = Cursors.WaitCursor;

                ResultInfoList = CommandModel.ReRun(commandData.Command as IExecCommand, true);
                dataDisplayControl.DrawAll();
            }
            finally
            {
                Cursor = previous;
            }
        }

        /// <summary>
        /// Sequences get the name-and-remarks dialog and a node label that includes their time
        /// stamp; other commands get a simple rename box.
        /// </summary>
        private void EditProperties(CommandData commandData)
        {
            if (commandData == null)
                return;

            IExecCommand command = commandData.Command as IExecCommand;
            if (commandData.Command is ExtendedSequence)
            {
                ExtendedSequence extendedSequence = commandData.Command as ExtendedSequence;

                var dlg = new ExtendedSequencePropertiesDialog();
                dlg.Text = Properties.Resources.Properties;
                dlg.RemarksArray = extendedSequence.Remarks;
                dlg.NameString = commandData.Command.Text;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    extendedSequence.Remarks = dlg.RemarksArray;
                    extendedSequence.Text = dlg.NameString;
                    commandData.Command.Text = dlg.NameString;

                    // The root node label has the form "name (time stamp)", so it is rebuilt here
                    // rather than taken from Text.
                    _dataTreeView.SelectedNode.Text = string.Format("{0} ({1})", dlg.NameString, extendedSequence.TimeStamp);
                    _dataTreeView.Refresh();
                    OnCommandChanged(command);
                }
            }
            else
            {
                InputBox dlg = new InputBox(Properties.Resources.EnterNewName, commandData.Command.Text, string.Empty);
                dlg.TopMost = true;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    commandData.Command.Text = dlg.InputText;
                    OnCommandChanged(command);
                }
                _dataTreeView.SelectedNode.Text = dlg.InputText;
                _dataTreeView.Refresh();
            }
        }

        /// <summary>
        /// Links the parameter of the selected parameter node to the signal carried by the clicked
        /// split button.
        /// </summary>
        private void CommandParameterData_ContextMenuClick(object sender, EventArgs e)
        {
            ToolStripSplitButton splitButton = sender as ToolStripSplitButton;
            // A click on the arrow opens the apply choices; a click on the signal links it (Mono
            // raises the click while the menu still shows the button selected).
            if (splitButton == null || splitButton.DropDownButtonPressed)
                return;

            // Assumes the selected node is a parameter node, which holds because this menu is only
            // built for parameter nodes.
            SignalCommandParameter parameter = (_dataTreeView.SelectedNode as ParameterDataTreeNode).ParameterData.Parameter as SignalCommandParameter;
            if (parameter == null)
                return;

            parameter.LinkTo(splitButton.Tag as CommandParameter);
            OnCommandChanged(parameter.Parent);
        }

        /// <summary>
        /// For every visible signal set, links its parameter with the same name to the signal of
        /// the same text from that set's parent. This lets one choice be applied across plots of
        /// different measurements.
        /// </summary>
        private void CommandParameterData_ApplyToSelected(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem == null)
                return;

            SignalCommandParameter parameter = (_dataTreeView.SelectedNode as ParameterDataTreeNode).ParameterData.Parameter as SignalCommandParameter;
            if (parameter == null)
                return;

            foreach (CommandData commandData in dataDisplayControl.VisibleCommandData)
            {
                SignalSetCommand ssc = commandData.Command as SignalSetCommand;
                if (ssc != null)
                {
                    SignalCommandParameter sscParameter = ssc.CommandParameters13[parameter.Name] as SignalCommandParameter;
                    CommandParameter menuParameter = menuItem.Tag as CommandParameter;

                    if (sscParameter != null && menuParameter != null)
                    {
                        foreach (CommandParameter signal in CommandDataController.GetAllSignals(commandData.Parent))
                        {
                            // Signals are matched by display text, so each plot links to its own
                            // parent's signal rather than to the menu's signal object.
                            if (signal.Text.Equals(menuParameter.Text))
                                sscParameter.LinkTo(signal);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like ApplyToSelected, but covers every signal set below the root of the selected node's
        /// tree, whether or not it is visible.
        /// </summary>
        private void CommandParameterData_ApplyToAll(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem == null)
                return;

            SignalCommandParameter parameter = (_dataTreeView.SelectedNode as ParameterDataTreeNode).ParameterData.Parameter as SignalCommandParameter;
            if (parameter == null)
                return;

            DataTreeNode ownerRootNode = _dataTreeView.SelectedNode.Parent as DataTreeNode;
            if (ownerRootNode == null)
                return;

            // find root
            while (ownerRootNode.Parent is DataTreeNode)
                ownerRootNode = ownerRootNode.Parent as DataTreeNode;

            // Collects the data nodes beneath the root, so only plots of the same procedure are
            // changed.
            foreach (DataTreeNode dataTreeNode in CommandDataTreeView.GetAllDataTreeNodes(ownerRootNode))
            {
                SignalSetCommand ssc = dataTreeNode.CommandData.Command as SignalSetCommand;
                if (ssc != null)
                {
                    SignalCommandParameter sscParameter = ssc.CommandParameters13[parameter.Name] as SignalCommandParameter;
                    CommandParameter menuParameter = menuItem.Tag as CommandParameter;

                    if (sscParameter != null && menuParameter != null)
                    {
                        foreach (CommandParameter signal in CommandDataController.GetAllSignals(dataTreeNode.CommandData.Parent))
                        {
                            if (signal.Text.Equals(menuParameter.Text))
                                sscParameter.LinkTo(signal);
                        }
                    }
                }
            }
        }

        private void CommandData_ShowAll(IExecCommand root, bool show)
        {
        }

        /// <summary>
        /// Shows every signal of the clicked command in the display.
        /// </summary>
        private void CommandData_ContextMenuShowSignalsClick(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem == null)
                return;

            if (menuItem.Tag == null)
                return;

            CommandData commandData = menuItem.Tag as CommandData;
            if (commandData == null)
                return;

            dataDisplayControl.ShowAllSignals(commandData, true);
        }

        /// <summary>
        /// Hides every signal of the clicked command in the display.
        /// </summary>
        private void CommandData_ContextMenuHideSignalsClick(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem == null)
                return;

            if (menuItem.Tag == null)
                return;

            CommandData commandData = menuItem.Tag as CommandData;
            if (commandData == null)
                return;

            dataDisplayControl.ShowAllSignals(commandData, false);
        }

        /// <summary>
        /// Both delete entries share DeleteFromDataTreeView, which decides by node level between
        /// closing a procedure and removing a command.
        /// </summary>
        private void CommandData_DeleteClick(object sender, EventArgs e)
        {
            DeleteFromDataTreeView();
        }

        /// <summary>
        /// Deletes all trees from the data tree view.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandData_DeleteAllClick(object sender, EventArgs e)
        {
            // Iterates backwards so that removing an entry does not shift the entries still to be
            // visited.
            for (int i = CommandDataTreeView.CommandDataCollection.Count - 1; i >= 0; i--)
            {
                CommandData cd = CommandDataTreeView.CommandDataCollection[i];
                IExecCommand cmd = cd.Command as IExecCommand;
                ProcedureDescription pd = FindProcedureDescription(cmd);

                if (pd == null)
                    throw new Exception(Properties.Resources.UnknownCommand);

                // Each procedure may ask whether to save; a "to all" answer applies to the rest of
                // the loop until ResetSaveFlags runs.
                if (CheckAndSaveProcedure(pd))
                {
                    // Removal raises RemoveComplete, which drops the procedure from the loaded
                    // table before Deactivate runs.
                    CommandDataTreeView.CommandDataCollection.Remove(cd);
                }

                pd.Deactivate();
            }
            ResetSaveFlags();
            CommandDataTreeView.Refresh();

            // The undo entries refer to commands of procedures that are now closed, so both stacks
            // are emptied.
            _undoStack.Clear();
            _redoStack.Clear();
        }

        /// <summary>
        /// Hands the command to the contextual helper, which stores it in "My commands" for later
        /// insertion.
        /// </summary>
        private void CommandData_ContextMenuSaveCommand(object sender, EventArgs e)
        {
            ToolStripMenuItem clickedItem = sender as ToolStripMenuItem;
            if (clickedItem == null || clickedItem.Tag == null)
                return;

            CommandData commandData = clickedItem.Tag as CommandData;
            if (commandData == null || commandData.ExecCommand == null)
                return;

            ContextualActions.ContextualActions.SaveInMyCommands(commandData.ExecCommand);
        }

        /// <summary>
        /// Writes the command's frequency and real/imaginary response to a file the user picks,
        /// through an export command whose three inputs are linked to the command's parameters.
        /// </summary>
        private void ExportToZViewClick(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = Properties.Resources.FilterAllFiles;
            if (sfd.ShowDialog(this.ParentForm) == DialogResult.OK)
            {
                CommandData commandData = (sender as ToolStripMenuItem).Tag as CommandData;
                ExportToZViewCommand exportCommand = new ExportToZViewCommand()
                {
                    Filename = sfd.FileName,
                };
                exportCommand.CommandParameters13["Frequency"].LinkTo(commandData.Command.CommandParameters13["Frequency"]);
                exportCommand.CommandParameters13["H_Real"].LinkTo(commandData.Command.CommandParameters13["H_Real"]);
                exportCommand.CommandParameters13["H_Imaginary"].LinkTo(commandData.Command.CommandParameters13["H_Imaginary"]);
                // Runs the export immediately; it is not added to the command tree.
                exportCommand.Start();
            }
        }
        #endregion

        /// <summary>
        /// Ctrl+Z and Ctrl+Y work on the tree like the menu items. Escape closes the contextual
        /// popup, Space toggles the selected node, and Delete removes it.
        /// </summary>
        private void _dataTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.Z)
                Undo();
            else if (e.Control && e.KeyCode == Keys.Y)
                Redo();

            // Hidden through UpdateContextualActionsPopup (no command hides it), so the key
            // handler itself names no WPF type.
            if (e.KeyCode == Keys.Escape && _popupWindow != null)
                UpdateContextualActionsPopup(null, Point.Empty);

            if (_dataTreeView.SelectedNode == null)
                return;

            // Handle Space and Delete
            switch (e.KeyCode)
            {
                case Keys.Space:
                    // Toggle expansion of the node
                    _dataTreeView.SelectedNode.Toggle();
                    break;
                case Keys.Delete:
                    DeleteFromDataTreeView();
                    break;
            }
        }

        /// <summary>
        /// Right click builds a menu that matches the node type. Left click on a "File = path"
        /// parameter opens that path. In both cases the contextual popup then follows the
        /// selection.
        /// </summary>
        private void _dataTreeView_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ContextMenuStrip contextMenuStrip = null;

                ParameterDataTreeNode parameterDataTreeNode = _dataTreeView.SelectedNode as ParameterDataTreeNode;
                DataTreeNode dataTreeNode = _dataTreeView.SelectedNode as DataTreeNode;

                if (parameterDataTreeNode != null)
                {
                    contextMenuStrip = CreateContextMenu(parameterDataTreeNode.ParameterData);
                }
                else if (dataTreeNode != null)
                {
                    contextMenuStrip = CreateContextMenu(dataTreeNode.CommandData);
                }
                else
                {
                    // With no node selected, the command menu is built with null, so only the
                    // global items appear.
                    contextMenuStrip = CreateContextMenu((CommandData)null);
                }

                if (contextMenuStrip != null)
                {
                    contextMenuStrip.Show(sender as Control, e.Location);
                }
            }
            else if (e.Button == MouseButtons.Left)
            {
                ParameterDataTreeNode node = _dataTreeView.SelectedNode as ParameterDataTreeNode;
                if (node != null)
                {
                    string text = node.Text;
                    if (text.Contains(Properties.Resources.File + " = "))
                    {
                        // Strips the resource word plus " = " (three characters). For example,
                        // with the word "File", the text "File = C:\a.txt" loses seven characters
                        // and leaves "C:\a.txt".
                        text = text.Remove(0, Properties.Resources.File.Length + 3);
                        try
                        {
                            // Starts the path with the shell's default handler for its file type.
                            System.Diagnostics.Process.Start(text);
                        }
                        catch (Exception)
                        {
                            // not bad, but no handling is wanted here for the file cannot be assumed
                            // to be there anyway.
                        }
                    }
                }
            }

            UpdateContextualActionsPopup(_dataTreeView.SelectedCommandData, e.Location);
        }

        /// <summary>
        /// Shows the selected command, or the owner of a selected parameter, in the display;
        /// holding Ctrl while selecting adds to the current display instead of replacing it.
        /// </summary>
        private void _dataTreeView_CommandDataSelected(object sender, EventArgs e)
        {
            CommandData commandData = _dataTreeView.SelectedCommandData;

            if (commandData == null && _dataTreeView.SelectedNode is ParameterDataTreeNode)
            {
                commandData = ((_dataTreeView.SelectedNode as ParameterDataTreeNode).ParameterData).Parent;
            }
            dataDisplayControl.SetSelectedCommandData(commandData, Control.ModifierKeys == Keys.Control);
        }

        /// <summary>
        /// Keeps the display from drawing data whose node has left the tree.
        /// </summary>
        void _dataTreeView_CommandDataRemoved(object sender, CommandDataEventArgs e)
        {
            dataDisplayControl.RemoveCommandData(e.CommandData);
        }

        void _dataTreeView_CommandDataInserted(object sender, CommandDataEventArgs e)
        {
            // No action needed here
        }

        /// <summary>
        /// Redraws the tree so changed plot settings show in the node drawing.
        /// </summary>
        public void ReloadPlotSettings()
        {
            _dataTreeView.Refresh();
        }

        /// <summary>
        /// Set only while the options dialog is open, for the Apply button handler.
        /// </summary>
        IExecCommand _execCommand;
        OptionsDialog _dlgOptions;
        /// <summary>
        /// Sticky answers from "Yes to all" and "No to all"; they hold across one batch of save
        /// checks until ResetSaveFlags clears them.
        /// </summary>
        bool _saveAll;
        bool _saveNone;

        /// <summary>
        /// At top level, deletion closes the procedure, offers to save it and clears undo. A nested
        /// command is removed from its parent, the removal is recorded for undo, and the procedure
        /// is marked changed.
        /// </summary>
        private void DeleteFromDataTreeView()
        {
            if (!(_dataTreeView.SelectedNode is DataTreeNode)) // removes only subtrees
                return;

            DataTreeNode node = _dataTreeView.SelectedNode as DataTreeNode;
            IExecCommand command = node.CommandData.Command as IExecCommand;

            if (CommandDataTreeView.CommandDataCollection.Contains(node.CommandData))
            {
                ProcedureDescription pd = FindProcedureDescription(command);

                if (pd == null)
                    throw new Exception(Properties.Resources.UnknownCommand);

                if (CheckAndSaveProcedure(pd))
                    if (CommandDataTreeView.CommandDataCollection.Contains(node.CommandData)) // make sure the canceled data is not deleted
                        CommandDataTreeView.CommandDataCollection.Remove(node.CommandData);

                // The procedure is deactivated whether it was removed or not.
                pd.Deactivate();
                ResetSaveFlags();

                _undoStack.Clear();
                _redoStack.Clear();
            }
            else
            {
                // The owning procedure is marked changed through the parent, which stays attached
                // while the command itself is detached.
                OnCommandChanged(command.Parent);

                _undoStack.Push(new UndoRedoDelete(new List<IExecCommand>() { command }));
                _redoStack.Clear();

                // The model is changed first and then the tree data, so the tree mirrors the model
                // after the removal.
                command.Parent.Commands.Remove(command);
                node.CommandData.Parent.CommandDataCollection.Remove(node.CommandData);

                // Mono's tree selects no other node in place of the removed one.
                UpdateContextualActionsPopup(_dataTreeView.SelectedCommandData, _dataTreeView.SelectedNode == null ? Point.Empty : _dataTreeView.SelectedNode.Bounds.Location);
            }
        }

        /// <summary>
        /// Called after a top-level entry is removed: the procedure is no longer treated as loaded,
        /// and its data leaves the display.
        /// </summary>
        private void _dataTreeViewCommandDataCollection_RemoveComplete(object sender, Utils.Collections.GenericCollectionEventArgs<CommandData> e)
        {
            ProcedureDescription procDesc = FindProcedureDescription(e.Value.Command as IExecCommand);

            if (procDesc == null)
                throw new Exception(Properties.Resources.UnknownCommand);

            LoadedProcedures.Remove(procDesc);
            dataDisplayControl.RemoveCommandData(e.Value);
        }

        /// <summary>
        /// Opens a procedure into the tree. It runs on a worker task, so UI work is marshalled with
        /// Invoke. A procedure whose file name is already loaded is not added a second time.
        /// </summary>
        public void OpenProcedure(ProcedureDescription pd)
        {
            if (pd == null)
                return;

            // The save check may show a dialog, so it is run on the UI thread and its answer is
            // read back here.
            Boolean check = (Boolean)Invoke(new Func<ProcedureDescription, Boolean>(CheckAndSaveProcedure), pd);

            if (!check)
                return;

            // Check if the procedure already exists, if it exists, don't load it again
            foreach (KeyValuePair<ProcedureDescription, bool> loadedProcedure in LoadedProcedures)
            {
                // Duplicates are found by file name; procedures with an empty file name are never
                // treated as duplicates.
                if (loadedProcedure.Key != null && !string.IsNullOrEmpty(pd.FileName) && pd.FileName.Equals(loadedProcedure.Key.FileName))
                {
                    return;
                }
            }

            try
            {
                // Activation loads the procedure's command, which the view data and the tree build
                // need; a version mismatch raises the exception handled below.
                pd.Activate();
                ViewDataElementHelper.ApplyViewData(pd.ExecCommand);

                CommandData data = CommandDataController.BuildCommandData(pd.ExecCommand, null);
                // The collection drives the tree control, so the add happens on the tree's thread.
                _dataTreeView.Invoke(new Action(() => CommandDataTreeView.CommandDataCollection.Add(data)));
                if (!LoadedProcedures.ContainsKey(pd))
                    LoadedProcedures.Add(pd, pd.IsConverted);
            }
            catch (ProcedureDescriptionVersionMismatchException)
            {
                Invoke(new Action(() => MessageBox.Show(Properties.Resources.MAValidation_ProcedureVersionMismatch)));
            }
        }

        /// <summary>
        /// Runs the save check for every top-level procedure, stops at the first that reports
        /// false, and always clears the "to all" flags before returning.
        /// </summary>
        public bool CheckAndSaveLoadedProcedures()
        {
            foreach (CommandData commandData in CommandDataTreeView.CommandDataCollection)
            {
                ProcedureDescription procDesc = FindProcedureDescription(commandData.Command as IExecCommand);

                if (procDesc == null)
                    throw new Exception(Properties.Resources.UnknownCommand);

                if (!CheckAndSaveProcedure(procDesc))
                {
                    ResetSaveFlags();
                    return false;
                }
            }
            ResetSaveFlags();
            return true;
        }

        private void ResetSaveFlags()
        {
            _saveAll = false;
            _saveNone = false;
        }

        /// <summary>
        /// Decides, and possibly saves, before a procedure is closed. Unloaded or unchanged
        /// procedures pass at once; the "to all" flags answer without asking; otherwise the user is
        /// asked.
        /// </summary>
        private bool CheckAndSaveProcedure(ProcedureDescription pd)
        {
            if (!LoadedProcedures.ContainsKey(pd))
                return true;

            // Has the procedure-session been changed?
            if (!LoadedProcedures[pd])
                return true; // ok, no changes

            // has the user decided not to save changed procedures?
            if (_saveNone)
                return true;

            if (_saveAll)
            {
                // save only for processed procedures
                SaveProcedure(pd);
                return true;
            }

            // Where WPF is missing (Mono) the question cannot be asked: that is only traced and
            // the data stays unsaved, so closing goes on.
            try
            {
                // Kept in a separate method so this method's own code uses no WPF types.
                return AskAndSaveProcedure(pd);
            }
            catch (Exception exception) when (exception is TypeLoadException || exception is FileNotFoundException)
            {
                // Logged as an error, and the procedure is left unsaved.
                EcoTrace.TraceError("{0}", exception, "CheckAndSaveProcedure");
                return true;
            }
        }

        /// <summary>
        /// Asks in a WPF window whether to save the changed procedure. Kept apart so the checks
        /// above run where WPF is missing (Mono).
        /// </summary>
        private bool AskAndSaveProcedure(ProcedureDescription pd)
        {
            // Yes saves the procedure, No leaves it unsaved. The ToAll choice then sets the
            // matching sticky flag, so later procedures in the same batch are handled without
            // asking.
            MessageWindowYesNoAll messageWindow = new MessageWindowYesNoAll();
            messageWindow.Question = string.Format("\"{0}\": {1}. {2}", pd.Text, Properties.Resources.DatasetChanged, Properties.Resources.SaveChangesQuestion);
            messageWindow.Title = Properties.Resources.DatasetChanged;
            // Reuses the parent form's icon as a WPF image so the window matches the application.
            messageWindow.Icon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(ParentForm.Icon.Handle, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(messageWindow);
            // Making the form the owner keeps the WPF window above it and modal to it.
            helper.Owner = ParentForm.Handle;

            if (messageWindow.ShowDialog() == true)
            {
                SaveProcedure(pd);
                _saveAll = messageWindow.ToAll;
            }
            else
            {
                _saveNone = messageWindow.ToAll;
            }

            return true;
        }

        /// <summary>
        /// Saves a loaded procedure; a procedure that is not loaded makes the overload throw.
        /// </summary>
        private void SaveProcedure(ProcedureDescription pd)
        {
            SaveProcedure(pd, true);
        }

        /// <summary>
        /// With checkChanged false, procedures that are not open in the tree can be saved, as the
        /// properties dialog does. Their change flag is only cleared when they are loaded.
        /// </summary>
        private void SaveProcedure(ProcedureDescription pd, bool checkChanged)
        {
            if (pd == null)
                return;

            if (checkChanged && !LoadedProcedures.ContainsKey(pd))
                throw new Exception(string.Format(Properties.Resources.CanNotSave, pd.Text));

            Cursor = Cursors.WaitCursor;

            // Sync runs before saving, so edits made in the tree are part of the stored procedure.
            pd.Sync();

            try
            {
                ProcedureDescriptionDatabase.SaveProcedureDescription(pd);

                if (checkChanged || LoadedProcedures.ContainsKey(pd))
                    LoadedProcedures[pd] = false;
            }
            catch (UnauthorizedAccessException exception)
            {
                // A write denied by the file system is reported to the user, and the procedure
                // stays flagged as changed.
                MessageBox.Show(exception.Message, "Access denied", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            finally
            {
                // The list is refreshed whether or not the save succeeded, so it shows the current
                // files.
                DatabaseViewControl.ShowProcedures();
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Saves every top-level procedure without asking, and throws on the first entry whose root
        /// is not a loaded procedure.
        /// </summary>
        public void SaveLoadedProcedures()
        {
            foreach (CommandData commandData in CommandDataTreeView.CommandDataCollection)
            {
                ProcedureDescription procDesc = FindProcedureDescription(commandData.Command as IExecCommand);

                if (procDesc == null)
                    throw new Exception(Properties.Resources.UnknownCommand);

                SaveProcedure(procDesc);
            }
        }

        /// <summary>
        /// Builds the database list menu. The items whose Enabled state depends on the selection
        /// are kept in fields so Opening can update them each time the menu opens.
        /// </summary>
        private ContextMenuStrip GetDatabaseViewContextMenu()
        {
            EcoImagelist l_ImageList = new EcoImagelist();

            ContextMenuStrip contextMenu = new ContextMenuStrip();

            contextMenu.Items.Add(Properties.Resources.StringSetActiveProcedure, null, _databaseViewContextMenuItemSetActive_Click);

            contextMenu.Items.Add(Properties.Resources.Properties + "...", null, _databaseViewContextMenuProperties_Click);
            contextMenu.Items.Add(new ToolStripSeparator());

            _repositoryStoreMenuIndex = contextMenu.Items.Add(Properties.Resources.StringRepositoryStore, null, _databaseViewContextMenuItemRepositoryStore_Click);
            _repositoryDeleteMenuIndex = contextMenu.Items.Add(Properties.Resources.StringRepositoryDelete, l_ImageList.Images16x16[(int)EcoImagelist.Image16x16Name.Delete], _databaseViewContextMenuItemRepositoryDelete_Click);
            _repositoryRevertMenuIndex = contextMenu.Items.Add(Properties.Resources.StringRepositoryRevert, null, _databaseViewContextMenuItemRepositoryRevert_Click);
            contextMenu.Items.Add(new ToolStripSeparator());

            contextMenu.Items.Add(Properties.Resources.StringDataImport + "...", null, _databaseViewContextMenuItemImportData_Click);
            contextMenu.Items.Add(Properties.Resources.StringDataExport + "...", null, _databaseViewContextMenuItemExportData_Click);
            contextMenu.Items.Add(Properties.Resources.StringDataDelete, l_ImageList.Images16x16[(int)EcoImagelist.Image16x16Name.Delete], _databaseViewContextMenuItemDelete_Click);
            _dataMergeMenuIndex = contextMenu.Items.Add(Properties.Resources.StringDataMerge, null, _databaseViewContextMenuItemMerge_Click);
            contextMenu.Items.Add(new ToolStripSeparator());

            _showInExplorerMenuItem = contextMenu.Items.Add(Properties.Resources.ShowInExplorer, null, new EventHandler(_showInExplorerMenuItem_Click));

            contextMenu.Opening += new CancelEventHandler(contextMenu_Opening);

            return contextMenu;
        }

        void contextMenu_Opening(object sender, CancelEventArgs e)
        {
            ContextMenuStrip menu = sender as ContextMenuStrip;

            // While procedures are being opened on the worker task, the menu is not shown, so the
            // selection cannot be acted on at the same time.
            if (_loadingProcedures)
            {
                e.Cancel = true;
                return;
            }

            if (menu != null)
            {
                // Storing needs exactly one procedure and no repository summaries selected.
                _repositoryStoreMenuIndex.Enabled = DatabaseViewControl.SelectedProcedures.Count == 1 && DatabaseViewControl.SelectedSummaries.Count == 0;

                // Deleting needs summaries that all belong to one procedure, and no procedures
                // selected.
                _repositoryDeleteMenuIndex.Enabled = FindProcedureDescription(DatabaseViewControl.SelectedSummaries) != null && DatabaseViewControl.SelectedProcedures.Count == 0;

                // Reverting works on exactly one summary.
                _repositoryRevertMenuIndex.Enabled = DatabaseViewControl.SelectedSummaries.Count == 1 && DatabaseViewControl.SelectedProcedures.Count == 0;

                // Merging needs at least two procedures.
                _dataMergeMenuIndex.Enabled = (DatabaseViewControl.SelectedProcedures.Count > 1);

                _showInExplorerMenuItem.Enabled = DatabaseViewControl.SelectedProcedures.Count == 1 && DatabaseViewControl.SelectedSummaries.Count == 0;
            }
        }

        /// <summary>
        /// Only the first selected procedure is passed on.
        /// </summary>
        private void _databaseViewContextMenuItemSetActive_Click(object sender, EventArgs e)
        {
            if (DatabaseViewControl.SelectedProcedures.Count > 0)
            {
                ProcedureDescription procDesc = DatabaseViewControl.SelectedProcedures[0];
                OnSetActiveProcedure(new ValueEventArgs(procDesc.OriginalExecCommand));

                // Procedures that are not open in the tree are deactivated again after the event,
                // as export does.
                if (!LoadedProcedures.ContainsKey(procDesc))
                    procDesc.Deactivate();
            }
        }

        /// <summary>
        /// Edits the name and remarks of the selected procedures that are not open in the tree.
        /// With several procedures, the dialog starts blank and its values are written to all of
        /// them.
        /// </summary>
        private void _databaseViewContextMenuProperties_Click(object sender, EventArgs e)
        {
            if (DatabaseViewControl.SelectedProcedures == null)
                return;

            if (DatabaseViewControl.SelectedProcedures.Count < 1)
                return;

            List<ProcedureDescription> procDescriptions = new List<ProcedureDescription>();
            foreach (ProcedureDescription procDesc in DatabaseViewControl.SelectedProcedures)
            {
                // Loaded procedures are skipped, because their open command data would not match
                // the edited file.
                if (!LoadedProcedures.ContainsKey(procDesc))
                {
                    procDescriptions.Add(procDesc);
                }
            }

            if (procDescriptions.Count < 1)
                return;

            ExtendedSequencePropertiesDialog dlg = new ExtendedSequencePropertiesDialog();
            dlg.Text = procDescriptions.Count == 1 ? Properties.Resources.Properties : Properties.Resources.EditPropertiesForAll;
            dlg.RemarksArray = procDescriptions.Count == 1 ? procDescriptions.First().Remarks : new string[] { string.Empty };
            dlg.NameString = procDescriptions.Count == 1 ? procDescriptions.First().Text : string.Empty;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                foreach (ProcedureDescription procDesc in procDescriptions)
                {
                    try
                    {
                        // Each procedure is activated to edit its sequence, saved without the
                        // loaded check, and deactivated. An error with one procedure is reported
                        // and the loop goes on with the next.
                        procDesc.Activate();
                        ExtendedSequence extendedSequence = procDesc.ExecCommand as ExtendedSequence;
                        extendedSequence.Text = dlg.NameString;
                        extendedSequence.Remarks = dlg.RemarksArray;
                        SaveProcedure(procDesc, false);
                        procDesc.Deactivate();
                    }
                    catch (ProcedureDescriptionVersionMismatchException)
                    {
                        MessageBox.Show(Properties.Resources.MAValidation_ProcedureVersionMismatch);
                    }
                    catch (UnauthorizedAccessException exception)
                    {
                        MessageBox.Show(exception.Message, "Access denied", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    }
                }
            }
        }

        /// <summary>
        /// Store to repository.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">The arguments of this event.</param>
        private void _databaseViewContextMenuItemRepositoryStore_Click(object sender, EventArgs e)
        {
            // Store is enabled only for a single procedure; this repeats the menu's check.
            if (DatabaseViewControl.SelectedProcedures.Count != 1)
                return;

            try
            {
                DatabaseViewControl.SelectedProcedures[0].RepositoryStore();
            }
            catch (UnauthorizedAccessException exception)
            {
                MessageBox.Show(exception.Message, "Access denied", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// Returns the one procedure in the data database whose repository holds the given
        /// summaries. If they belong to two different procedures, it returns null, and null is also
        /// returned when none matches.
        /// </summary>
        private ProcedureDescription FindProcedureDescription(List<ProcedureDescriptionSummary> summaries)
        {
            ProcedureDescription procDesc = null;
            foreach (ProcedureDescription procDescSearch in DataDatabase.Instance.GetCollectionValues())
            {
                foreach (ProcedureDescriptionSummary summDescSearch in summaries)
                {
                    if (procDescSearch.RepositorySummary.Contains(summDescSearch))
                    {
                        // A second, different owner makes the selection ambiguous.
                        if (procDesc != null && !procDesc.Equals(procDescSearch))
                            return null;

                        procDesc = procDescSearch;
                    }
                }
            }

            return procDesc;
        }

        /// <summary>
        /// Delete from repository.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">The arguments of this event.</param>
        private void _databaseViewContextMenuItemRepositoryDelete_Click(object sender, EventArgs e)
        {
            // Null when the summaries span several procedures or none, in which case nothing is
            // deleted.
            ProcedureDescription procDesc = FindProcedureDescription(DatabaseViewControl.SelectedSummaries);

            if (procDesc != null)
            {
                try
                {
                    procDesc.RepositoryDelete(DatabaseViewControl.SelectedSummaries);
                }
                catch (UnauthorizedAccessException exception)
                {
                    MessageBox.Show(exception.Message, "Access denied", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
        }

        /// <summary>
        /// Revert repository summary.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">The arguments of this event.</param>
        private void _databaseViewContextMenuItemRepositoryRevert_Click(object sender, EventArgs e)
        {
            if (DatabaseViewControl.SelectedSummaries.Count != 1)
                return;

            ProcedureDescription procDesc = FindProcedureDescription(DatabaseViewControl.SelectedSummaries);

            // Loaded procedures are not reverted, because their open data would no longer match
            // the file.
            if (procDesc != null && !LoadedProcedures.ContainsKey(procDesc))
            {
                procDesc.RepositoryRevert(DatabaseViewControl.SelectedSummaries[0]);
            }
        }

        /// <summary>
        /// Copies each procedure's file into the configured data location and returns the new
        /// paths. A name that already exists gets a counter: if "a.nox" exists the copy becomes
        /// "a(0).nox", and if that exists too, "a(1).nox".
        /// </summary>
        public List<string> ImportData(List<ProcedureDescription> procDescriptions)
        {
            List<string> lst = new List<string>();
            foreach (ProcedureDescription procDesc in procDescriptions)
            {
                if (procDesc != null)
                {
                    DatabaseManagerSettings databaseManagerSettings = DatabaseManagerSettings.Load();

                    string file = procDesc.FileName;

                    //Save in custom data location
                    procDesc.FileName = databaseManagerSettings.DataLocation + Path.DirectorySeparatorChar + Path.GetFileName(procDesc.FileName);

                    string newFilename = procDesc.FileName;
                    string extension = Path.GetExtension(newFilename);
                    string filename = newFilename.Substring(0, newFilename.Length - extension.Length);
                    int i = 0;
                    while (File.Exists(newFilename))
                    {
                        newFilename = string.Format("{0}({1}){2}", filename, i, extension);
                        i++;
                    }
                    EcoTrace.TraceVerbose(string.Format("Import data, copy file {0} to {1}", file, newFilename));
                    File.Copy(file, newFilename);
                    lst.Add(newFilename);
                }
            }
            return lst;
        }

        private void _databaseViewContextMenuItemImportData_Click(object sender, EventArgs e)
        {
            List<String> procLocations;
            // procLocations lists files that were rejected, judging by the message shown; any
            // entry leads to the version mismatch message.
            List<ProcedureDescription> procedureDescriptions = ImportExportProcedure.ImportData(Properties.Resources.ImportData, ConvertMethod, out procLocations);

            if (procLocations.Count() > 0)
            {
                MessageBox.Show(Properties.Resources.MAValidation_ProcedureVersionMismatch);
            }

            var filenames = ImportData(procedureDescriptions);

            // The list refreshes on its own after the copy, so the loop pumps messages until it
            // can select every new file.
            while (!DatabaseViewControl.SelectFiles(filenames.ToArray()))
            {
                Application.DoEvents();
            }
        }

        private void _databaseViewContextMenuItemExportData_Click(object sender, EventArgs e)
        {
            if (DatabaseViewControl.SelectedProcedures == null)
                return;

            foreach (ProcedureDescription procDesc in DatabaseViewControl.SelectedProcedures)
            {
                procDesc.Activate();
                _importExport.ExportDataLatestDirectory(procDesc, Properties.Resources.ExportData);

                if (!LoadedProcedures.ContainsKey(procDesc))
                    procDesc.Deactivate();
            }
        }

        /// <summary>
        /// Asks once and then deletes the files of all selected procedures; the wait cursor is set
        /// before the question is shown.
        /// </summary>
        private void _databaseViewContextMenuItemDelete_Click(object sender, EventArgs e)
        {
            if (DatabaseViewControl.SelectedProcedures == null)
                return;

            if (DatabaseViewControl.SelectedProcedures.Count < 1)
                return;

            Cursor = Cursors.WaitCursor;

            if (MessageBox.Show(Properties.Resources.DeleteSelectedData, Properties.Resources.DeletingData, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                foreach (ProcedureDescription procDesc in DatabaseViewControl.SelectedProcedures)
                {
                    ProcedureDescriptionDatabase.DeleteProcedureDescription(procDesc);
                }
            }

            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Merges the selected procedures into a new sequence file in which each source becomes a
        /// child sequence. Remarks are concatenated under "[name]" headings.
        /// </summary>
        private void _databaseViewContextMenuItemMerge_Click(object sender, EventArgs e)
        {
            if (DatabaseViewControl.SelectedProcedures == null)
                return;

            if (DatabaseViewControl.SelectedProcedures.Count <= 1)
                return;

            List<string> remarks = new List<string>();
            DatabaseViewControl.SelectedProcedures.ForEach(p =>
            {
                remarks.Add("[" + p.Text + "]");
                remarks.AddRange(p.Remarks);
                remarks.Add(string.Empty);
            });
            // Drops the last blank separator. For example, A with remarks r1 and B with none give
            // "[A]", "r1", "", "[B]".
            if (remarks.Count > 0)
                remarks.RemoveAt(remarks.Count - 1);
            ExtendedSequencePropertiesDialog dlg = new ExtendedSequencePropertiesDialog()
            {
                Text = Properties.Resources.Properties,
                RemarksArray = remarks.ToArray(),
                NameString = "[MERGED] " + DatabaseViewControl.SelectedProcedures.First().Text,
            };

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                Cursor previous = Cursor;
                Cursor = Cursors.WaitCursor;
                try
                {
                    ProcedureDescription merged = new ProcedureDescription(new ExtendedSequence()
                    {
                        Text = dlg.NameString,
                        Remarks = dlg.RemarksArray,
                    });
                    // Instrument data is taken from the first procedure and cleared below if any
                    // other procedure differs.
                    string instrument = DatabaseViewControl.SelectedProcedures.First().Instrument;
                    ExtendedSequence firstSequence = DatabaseViewControl.SelectedProcedures.First().ExecCommand as ExtendedSequence;
                    string instrumentDescription = firstSequence != null ? firstSequence.InstrumentDescription : string.Empty;
                    DateTime now = DateTime.Now;
                    (merged.ExecCommand as ExtendedSequence).SetTimeStamp(now);
                    (merged.ExecCommand as ExtendedSequence).ModifiedTimeStamp = now;
                    (merged.ExecCommand as ExtendedSequence).Instrument = instrument;
                    (merged.ExecCommand as ExtendedSequence).InstrumentDescription = instrumentDescription;
                    DatabaseViewControl.SelectedProcedures.ForEach(pd =>
                    {
                        // A clone is merged, so the selected procedures stay unchanged.
                        ExtendedSequence original = ExecCommandBase.Clone(pd.ExecCommand) as ExtendedSequence;
                        if (merged.ExecCommand != null && original != null)
                        {
                            ExecCommandSequence sequence = new ExecCommandSequence(original.Commands);
                            // The children's parent is pointed at the new sequence, so root
                            // lookups from them lead to the merged procedure.
                            sequence.Commands.Parent = sequence;
                            sequence.Text = original.Text;
                            sequence.GeneralSettingsTable = original.GeneralSettingsTable;
                            merged.ExecCommand.Commands.Add(sequence);
                            if (original.Instrument != instrument)
                                (merged.ExecCommand as ExtendedSequence).Instrument = string.Empty;
                            if (original.InstrumentDescription != instrumentDescription)
                                (merged.ExecCommand as ExtendedSequence).InstrumentDescription = string.Empty;
                        }
                    });

                    merged.Sync();
                    // The name is built from the text with invalid characters removed, placed in
                    // the database location and made unique before saving.
                    merged.FileName = FilePath.FilterInvalidFileCharacters(merged.Text) + ".nox";
                    merged.FileName = Path.Combine(DataDatabase.Instance.Location, Path.GetFileName(merged.FileName));
                    merged.FileName = DataDatabase.Instance.CreateUniqueFileName(merged);
                    ProcedureDescriptionDatabase.SaveProcedureDescription(merged, merged.FileName);

                    // Pumps messages until the list has picked up and selected the new file.
                    while (!DatabaseViewControl.SelectFiles(merged.FileName))
                    {
                        Application.DoEvents();
                    }

                }
                catch (UnauthorizedAccessException exception)
                {
                    MessageBox.Show(exception.Message, "Access denied", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
                finally
                {
                    Cursor = previous;
                }
            }
        }

        /// <summary>
        /// Show the selected procedure description in the explorer.
        /// </summary>
        /// <param name="sender">The sender of this event</param>
        /// <param name="e">The arguments of this event</param>
        private void _showInExplorerMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the shell file browser with the file selected, through its /select switch;
            // nothing happens when the file is missing.
            ProcedureDescription procedureDescription = DatabaseViewControl.SelectedProcedures.FirstOrDefault();
            if (procedureDescription != null && !string.IsNullOrEmpty(procedureDescription.FileName) && File.Exists(procedureDescription.FileName))
            {
                string argument = string.Format("/select,\"{0}\"", procedureDescription.FileName);
                System.Diagnostics.Process.Start("explorer.exe", argument);
            }
        }

        /// <summary>
        /// Opens the selected procedures on a worker task, so the UI stays responsive; the flag
        /// blocks the database menu until the task ends.
        /// </summary>
        private void _databaseViewControl_DoubleClick(object sender, EventArgs e)
        {
            Cursor previous = Cursor;

            Cursor = Cursors.WaitCursor;
            _loadingProcedures = true;

            // OpenProcedure uses Invoke for its UI work, which the UI thread can serve because it
            // is not blocked.
            Task.Factory.StartNew(() =>
            {
                foreach (ProcedureDescription l_ProcDesc in this.DatabaseViewControl.SelectedProcedures)
                    this.OpenProcedure(l_ProcDesc);
            }).ContinueWith(
            t =>
            {
                // The task's exception wraps the actual failure, which is logged and shown.
                if (t.Exception != null)
                {
                    EcoTrace.TraceError("{0} => {1}", t.Exception.InnerException.Message, t.Exception.InnerException.StackTrace);
                    MessageBox.Show(string.Format(Properties.Resources.OpenProcedureException, t.Exception.InnerException.Message), Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // The continuation runs on the UI context, so the flag and the cursor are restored
                // on the thread that owns them.
                _loadingProcedures = false;
                Cursor = previous;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private delegate void TreeNodeFunction(TreeNode node);

        /// <summary>
        /// Bolds the nodes whose CommandData the display currently shows and gives every other node
        /// the tree's default font.
        /// </summary>
        private void TreeNodeFunctionUpdate(TreeNode node)
        {
            var dataNode = node as DataTreeNode;
            if (dataNode != null)
            {
                var commandData = dataNode.CommandData;
                if (commandData != null)
                {
                    if (dataDisplayControl.VisibleCommandData.Contains(commandData))
                    {
                        node.NodeFont = new Font(node.TreeView.Font, FontStyle.Bold);
                        return;
                    }
                }
            }
            node.NodeFont = node.TreeView.Font;
        }

        /// <summary>
        /// Applies function to every node at every depth, handling children before their parent.
        /// </summary>
        private void Function(TreeNodeCollection nodes, TreeNodeFunction function)
        {
            if (nodes == null)
                return;

            foreach (TreeNode node in nodes)
            {
                Function(node.Nodes, function);
                function.Invoke(node);
            }
        }

        /// <summary>
        /// Maps a command to the loaded procedure whose ExecCommand equals the command's root, or
        /// returns null. The cost grows with the number of loaded procedures.
        /// </summary>
        private ProcedureDescription FindProcedureDescription(IExecCommand command)
        {
            IExecCommand root = CommandHelper.GetCommandRoot(command);

            foreach (KeyValuePair<ProcedureDescription, bool> kvp in LoadedProcedures)
            {
                if (kvp.Key != null && kvp.Key.ExecCommand.Equals(root))
                {
                    return kvp.Key;
                }
            }

            return null;
        }

        // The popup is a WPF window: held as object so this screen loads where WPF is missing
        // (Mono); only showing the popup needs it.
        private object _popupWindow;
        /// <summary>
        /// Typed access to the popup; the cast fails if the field holds anything other than a
        /// popup.
        /// </summary>
        private ContextualActionsPopup _popup { get => (ContextualActionsPopup)_popupWindow; set => _popupWindow = value; }
        /// <summary>
        /// Undo holds actions that can be undone, newest on top; every new insertion or deletion
        /// clears redo.
        /// </summary>
        private readonly Stack<UndoRedoAction> _undoStack = new Stack<UndoRedoAction>();
        private readonly Stack<UndoRedoAction> _redoStack = new Stack<UndoRedoAction>();
        private List<ResultInfo> _resultInfoList;
        private readonly ImportExportProcedure _importExport;
        /// <summary>
        /// True while the double-click worker task is opening procedures.
        /// </summary>
        private bool _loadingProcedures;
        private ToolStripItem _repositoryStoreMenuIndex;
        private ToolStripItem _repositoryDeleteMenuIndex;
        private ToolStripItem _repositoryRevertMenuIndex;
        private ToolStripItem _dataMergeMenuIndex;
        private ToolStripItem _showInExplorerMenuItem;

        /// <summary>
        /// Shows the contextual popup for the selected command, horizontally at the mouse and
        /// vertically at the top of the selected node; data without a command hides it.
        /// </summary>
        private void UpdateContextualActionsPopup(CommandData commandData, Point mouse)
        {
            IExecCommand command = null;

            if (commandData != null && commandData.ExecCommand != null)
            {
                command = commandData.ExecCommand;
            }

            // The popup is created when first shown and only its own methods name WPF types, so
            // a selection without command runs also where WPF is missing (Mono).
            if (command == null)
            {
                if (_popupWindow != null)
                    HidePopup();
                return;
            }

            Point point = _dataTreeView.PointToScreen(mouse);
            // Reads the selected node's bounds, so a selected node is expected whenever a command
            // is given.
            Point alignment = _dataTreeView.PointToScreen(_dataTreeView.SelectedNode.Bounds.Location);

            ShowPopup(command, point.X, alignment.Y);
        }

        private void HidePopup()
        {
            _popup.Hide();
        }

        /// <summary>
        /// Creates the popup the first time it is needed and connects it to the shared insertion
        /// path.
        /// </summary>
        private void ShowPopup(IExecCommand command, int x, int y)
        {
            if (_popup == null)
            {
                _popup = new ContextualActionsPopup(_dataTreeView, false);
                _popup.CommandAdded += ContextualCommandAdded;
            }
            _popup.Show(command, x, y);
        }

        /// <summary>
        /// Common insertion path for popups, menus and windowers. It applies view data, adds the
        /// node under the parent's data, reruns only the new command, records an undo entry,
        /// selects the new node and marks the procedure as changed.
        /// </summary>
        private void ContextualCommandAdded(object sender, ValueEventArgs<IExecCommand> e)
        {
            ViewDataElementHelper.ApplyViewData(e.Value);
            // Assumes the parent's CommandData is in the tree; the new command was attached to its
            // parent by its creator.
            CommandDataController.AddCommandData(e.Value, CommandDataController.FindCommandData(e.Value.Parent, _dataTreeView.CommandDataCollection));
            ResultInfoList = CommandModel.ReRun(e.Value, false);

            _undoStack.Push(new UndoRedoInsert(new List<IExecCommand> { e.Value }));
            _redoStack.Clear();

            CommandData data = CommandDataController.FindCommandData(e.Value, _dataTreeView.CommandDataCollection);

            // A command that gets no node (for example one the tree does not show) is still drawn
            // through a full redraw.
            if (data != null)
            {
                _dataTreeView.SelectedCommandData = data;
            }
            else
            {
                dataDisplayControl.DrawAll();
            }

            OnCommandChanged(e.Value.Parent);
        }

        /// <summary>
        /// Undoes the newest action. The command list it returns tells which tree nodes to restore
        /// (after a deletion) or remove (after an insertion).
        /// </summary>
        public void Undo()
        {
            if (_undoStack.Count > 0)
            {
                UndoRedoAction undo = _undoStack.Pop();
                IEnumerable<IExecCommand> deleted = undo.Undo();
                // Pushed before the tree follows, so it is kept also where the WPF popup shown for
                // the new selection fails (Mono).
                _redoStack.Push(undo);

                if (undo is UndoRedoDelete)
                {
                    foreach (IExecCommand command in deleted)
                    {
                        AddCommandData(command);
                    }
                }
                if (undo is UndoRedoInsert)
                {
                    foreach (IExecCommand command in deleted)
                    {
                        RemoveCommandData(command);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors Undo: redoing a deletion removes the nodes again, and redoing an insertion adds
        /// them back.
        /// </summary>
        public void Redo()
        {
            if (_redoStack.Count > 0)
            {
                UndoRedoAction redo = _redoStack.Pop();
                IEnumerable<IExecCommand> deleted = redo.Redo();
                _undoStack.Push(redo);
                if (redo is UndoRedoDelete)
                {
                    foreach (IExecCommand command in deleted)
                    {
                        RemoveCommandData(command);
                    }
                }
                if (redo is UndoRedoInsert)
                {
                    foreach (IExecCommand command in deleted)
                    {
                        AddCommandData(command);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the command's node under the nearest ancestor that has data in the tree. If the
        /// direct parent has no node, the search goes on upward to the grandparent.
        /// </summary>
        private void AddCommandData(IExecCommand command)
        {
            for (IExecCommand parent = command.Parent; parent != null; parent = parent.Parent)
            {
                CommandData parentData = CommandDataController.FindCommandData(parent, _dataTreeView.CommandDataCollection);
                if (parentData != null)
                {
                    CommandDataController.AddCommandData(command, parentData);
                    SelectCommandData(command);
                    return;
                }
            }
        }

        /// <summary>
        /// Removes the command's node and selects its parent, so the selection stays near the
        /// change.
        /// </summary>
        private void RemoveCommandData(IExecCommand command)
        {
            CommandData data = CommandDataController.FindCommandData(command, _dataTreeView.CommandDataCollection);
            if (data != null)
            {
                CommandData parentData = data.Parent;
                parentData.CommandDataCollection.Remove(data);
                SelectCommandData(parentData.ExecCommand);
            }
        }

        /// <summary>
        /// Selects the command's node and moves the contextual popup to it; commands without a node
        /// are ignored.
        /// </summary>
        private void SelectCommandData(IExecCommand command)
        {
            CommandData commandData = CommandDataController.FindCommandData(command, _dataTreeView.CommandDataCollection);
            if (commandData != null)
            {
                _dataTreeView.SelectedCommandData = commandData;
                UpdateContextualActionsPopup(commandData, _dataTreeView.SelectedNode.Bounds.Location);
            }
        }
    }
}
