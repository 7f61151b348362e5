/*
 * Hosts a command browser tree and a procedure browser tree on two tabs, plus an editor that pairs
 * the procedure setup tree with a property grid. Selection in the setup tree feeds the property
 * grid while the advanced panel is shown. Property-grid edits mark the procedure changed and
 * refresh its top-level row. The browsers are filled through public methods. The factory
 * procedures are kept in a cached list, so each profile change can re-filter both browsers. Focus
 * across the three trees decides which profile item IDs are reported as focused.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using LanvaVan.Shared.Database;
using LanvaVan.Shared.ProcedureBrowserTreeview;
using LanvaVan.Shared.ProcedureSetup;
using LanvaVan.Shared.Profiles;
using LanvaVan.Utils;
using LanvaVan.Utils.Controls;
using LanvaVan.Utils.Sequencer;
using Infralution.Controls.VirtualTree;

namespace LanvaVan.Shared.ProcedureEditor
{
   public partial class ProcedureEditorControl : UserControl
   {
      /// <summary>
      /// Tracks which browser tab is active; it is kept in step with the tab control through
      /// BrowseCommands.
      /// </summary>
      private bool _browseCommands = true;
      /// <summary>
      /// Factory procedure nodes, cached so they can be re-added or left out on each profile
      /// change; null until FillProcedureBrowserWithFactoryProcedures runs.
      /// </summary>
      private List<DefaultProcedureTreeNode> _standardProcedures;

      public ProcedureEditorControl()
      {
         InitializeComponent();

         // In the designer the control stops after layout, so no event or profile subscriptions
         // are made.
         if( ControlHelper.AnyDesignMode( this ) )
            return;

         // Flipping the field first defeats the setter's equality check, so assigning the same
         // value still selects the matching tab; with the default true, the Commands tab is
         // selected.
         var before = BrowseCommands;
         _browseCommands = !before;
         BrowseCommands = before;

         tabControlCommandProcedureBrowser.Selected += tabControlCommandProcedureBrowser_Selected;

         ProcedureSetupControl.DataSource = "<No procedure>";
         ProcedureSetupControl.SelectionChanged += procedureSetupControl1_SelectionChanged;
         ProcedureSetupControl.ProcedureDescriptionChanged += procedureSetupControl1_ProcedureDescriptionChanged;
         // On a profile change, both browsers are rebuilt so they reflect the new profile's
         // visibility; the process-wide stack is no longer followed once the control is disposed.
         EventHandler profileChanged = (sender, e) =>
            {
               UpdateStandardProcedureBrowser();
               FillCommandBrowserWithFactoryCommands();
            };
         ProfileStack.Current.ProfileChanged += profileChanged;
         Disposed += (sender, e) => ProfileStack.Current.ProfileChanged -= profileChanged;
      }

      /// <summary>
      /// Does nothing while the property grid is hidden; the AdvancedViewPanel setter replays this
      /// handler when the grid is shown again.
      /// </summary>
      private void procedureSetupControl1_SelectionChanged(object sender, EventArgs e)
      {
         if( !AdvancedViewPanel )
            return;

         var selectedObject = ProcedureSetupControl.SelectedObject;
         // Commands and their parameters are both editable in the grid; any other selection,
         // including none, clears it.
         if( selectedObject is IExecCommand )
         {
            propertyGrid1.SelectedObject = selectedObject;
         }
         else if( selectedObject is ICommandParameter )
         {
            propertyGrid1.SelectedObject = selectedObject;
         }
         else
         {
            propertyGrid1.SelectedObject = null;
         }
      }

      private void propertyGrid1_PropertyValueChanged( object s, PropertyValueChangedEventArgs e )
      {
         // An edit here changes the procedure as one in the tree does.
         IsChanged = true;
         // Only command edits trigger a tree refresh; a parameter edit just sets IsChanged.
         if( (s as PropertyGrid).SelectedObject is IExecCommand )
         {
            var command = (s as PropertyGrid).SelectedObject as IExecCommand;
            var row = ProcedureSetupControl.FindItemRow( command );
            // A command that is not found in the setup tree has no row to refresh.
            if( row == null )
               return;

            // Climbs to the outermost ancestor row, so the refresh below covers the whole
            // procedure.
            while( row.ParentRow != null )
            {
               row = row.ParentRow;
            }

            // force the top level procedure row to re-query all its child rows, will cause cascading updates.
            row.UpdateChildren( true, true );
         }
      }

      /// <summary>
      /// Following the WinForms ShouldSerialize naming convention, returning false keeps the
      /// designer from writing ProcedureDescription into generated code.
      /// </summary>
      private bool ShouldSerializeProcedureDescription()
      {
         return false;
      }

      public ProcedureDescription ProcedureDescription
      {
         get { return ProcedureSetupControl.ProcedureDescription; }
         set { ProcedureSetupControl.ProcedureDescription = value; }
      }

      /// <summary>
      /// Re-raises the setup control's event with this control as sender, so subscribers need not
      /// know the inner control.
      /// </summary>
      private void procedureSetupControl1_ProcedureDescriptionChanged( object sender, EventArgs e )
      {
         OnProcedureDescriptionChanged( e );
      }

      public event EventHandler ProcedureDescriptionChanged;

      private void OnProcedureDescriptionChanged( EventArgs e )
      {
         if( ProcedureDescriptionChanged != null )
         {
            ProcedureDescriptionChanged( this, e );
         }
      }

      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      public bool AdvancedViewPanel
      {
         get
         {
            // The property grid lives in Panel2, so "advanced" means that panel is not collapsed.
            return !splitContainerEditor.Panel2Collapsed;
         }
         set
         {
            splitContainerEditor.Panel2Collapsed = !value;
            if( value )
            {
               procedureSetupControl1_SelectionChanged( this, EventArgs.Empty );
            }
            else
            {
               propertyGrid1.SelectedObject = null;
            }
         }
      }

      public string CommandsTabTitle
      {
         set { tabPageCommands.Text = value; }
      }

      public string ProcedureTabTitle
      {
         set { tabPageProcedure.Text = value; }
      }

      /// <summary>
      /// Routes a user tab click through BrowseCommands so the field matches the visible tab.
      /// </summary>
      private void tabControlCommandProcedureBrowser_Selected( object sender, TabControlEventArgs e )
      {
         BrowseCommands = e.TabPage.Equals( tabPageCommands );
      }

      public bool BrowseCommands
      {
         get { return _browseCommands; }
         set
         {
            // The early return also ends re-entry: setting SelectedTab raises Selected, which
            // calls back here with the value already stored.
            if( value == _browseCommands )
               return;
            _browseCommands = value;
            if( _browseCommands )
               tabControlCommandProcedureBrowser.SelectedTab = tabPageCommands;
            else
               tabControlCommandProcedureBrowser.SelectedTab = tabPageProcedure;
         }
      }

      /// <summary>
      /// Assigned by InitializeComponent to the tree on the Commands tab.
      /// </summary>
      public TreeView TreeViewData { get; set; }

      /// <summary>
      /// Adds a new factory-defaults root node and caches its DefaultProcedureTreeNode children
      /// before filtering them.
      /// </summary>
      public void FillProcedureBrowserWithFactoryProcedures()
      {
         {
            var standardRootNode = ProcedureBrowserTreenodeFactory.CreateFactoryDefaults( "Autolab" );
            procedureBrowserTreeview1.Nodes.Add( standardRootNode );
            _standardProcedures = standardRootNode.Nodes.OfType<DefaultProcedureTreeNode>().ToList();
         }

         UpdateStandardProcedureBrowser();
      }

      /// <summary>
      /// Rebuilds the children of Nodes[0], so the factory root is expected to be the first
      /// top-level node. A node is listed when it is visible in the profile or when ShowAll is on.
      /// Listed but hidden nodes are drawn DarkSeaGreen, and visible ones use the tree's normal
      /// color.
      /// </summary>
      private void UpdateStandardProcedureBrowser()
      {
         if( _standardProcedures != null )
         {
            // Suspends repainting while the children are cleared and re-added.
            procedureBrowserTreeview1.BeginUpdate();
            procedureBrowserTreeview1.Nodes[0].Nodes.Clear();

            foreach( var p in _standardProcedures )
            {
               if( ProfileStack.Current.IsVisible( p.ProfileItemID ) || ProfileStack.Current.ShowAll )
                  procedureBrowserTreeview1.Nodes[0].Nodes.Add( p );

               if( ProfileStack.Current.IsVisible( p.ProfileItemID ) )
                  p.ForeColor = procedureBrowserTreeview1.ForeColor;
               else
                  p.ForeColor = System.Drawing.Color.DarkSeaGreen;
            }

            procedureBrowserTreeview1.EndUpdate();
         }
      }


      /// <summary>
      /// Location groups are appended after any nodes already present, so the factory root stays
      /// first if it was added earlier.
      /// </summary>
      public void AddLocationToProcedureBrowser( ProcedureDescriptionManager manager, string text )
      {
         var node = new ProcedureLocationGroupTreeNode( manager, text );
         procedureBrowserTreeview1.Nodes.Add( node );
      }

      public void ClearProcedureBrowserTree()
      {
         procedureBrowserTreeview1.Nodes.Clear();
      }


      /// <summary>
      /// Also runs on every profile change, so the default command nodes and the favorites are
      /// rebuilt for the current profile.
      /// </summary>
      public void FillCommandBrowserWithFactoryCommands()
      {
         TreeViewData.BeginUpdate();
         DefaultCommandFactory.DefaultCommandsNodes( TreeViewData.Nodes );
         FavoriteCommandsTreeNode.CreateOrUpdateFavorites( TreeViewData );
         TreeViewData.EndUpdate();
      }

      /// <summary>
      /// Builds a text outline with three extra spaces per level; for root "A" with child "B" it
      /// gives "A", then "   B", then the blank line added by appending the nested result with
      /// AppendLine.
      /// </summary>
      private string Dump( TreeNodeCollection c, string indent = "" )
      {
         StringBuilder sb = new StringBuilder();

         foreach( TreeNode n in c )
         {
            sb.AppendLine( String.Format( "{0}{1}", indent, n.Text ) );

            if( n.Nodes.Count > 0 )
            {
               sb.AppendLine( Dump( n.Nodes, indent + "   " ) );
            }
         }

         return sb.ToString();
      }


      public void AddLocationToCommandBrowser( CommandManager manager, string text )
      {
         var node = new CommandLocationGroupTreeNode( manager, text );
         TreeViewData.Nodes.Add( node );
      }

      public void ClearCommandBrowserTree()
      {
         TreeViewData.Nodes.Clear();
      }


      private void treeViewData_ItemDrag( object sender, ItemDragEventArgs e )
      {
         // Only command nodes can be dragged; dragging a group or other node is ignored.
         CommandTreeNode commandSetNode = e.Item as CommandTreeNode;
         if( commandSetNode == null )
            return;
         // The command is wrapped in a DragDropDataportal and offered as a copy, so the browser
         // node keeps its command.
         TreeViewData.DoDragDrop( new DragDropDataportal( commandSetNode.Command ), DragDropEffects.Copy );
      }


      /// <summary>
      /// Set by InitializeComponent, so it is non-null after construction.
      /// </summary>
      public ProcedureSetupControl ProcedureSetupControl { get; private set; }

      public bool IsChanged
      {
         get
         {
            return ProcedureSetupControl.IsChanged;
         }
         set
         {
            ProcedureSetupControl.IsChanged = value;
         }
      }

      /// <summary>The question asked before a changed procedure is replaced or closed.</summary>
      public static string SaveChangesQuestion => Properties.Resources.SaveChangesQuestion;

      public int SplitterDistanceMain
      {
         get
         {
            return splitContainerMain.SplitterDistance;
         }
         set
         {
            // SplitContainer rejects distances outside its allowed range; the value is then only
            // logged and the current distance stays unchanged.
            try
            {
               splitContainerMain.SplitterDistance = value;
            }
            catch( Exception )
            {
               EcoTrace.TraceWarning( "Error in settings splitterdistance", value, "SplitterDistanceMain" );
            }
         }
      }

      public int SplitterDistanceEditor
      {
         get
         {
            return splitContainerEditor.SplitterDistance;
         }
         set
         {
            try
            {
               splitContainerEditor.SplitterDistance = value;
            }
            catch( Exception )
            {
               // Unlike the main splitter, the rejected value is not passed to the log.
               EcoTrace.TraceWarning( "Error in settings splitterdistance", null, "SplitterDistanceEditor" );
            }
         }
      }

      public ProcedureBrowserTreeview.ProcedureBrowserTreeview ProcedureBrowserTreeview
      {
         get { return procedureBrowserTreeview1; }
      }

      private void treeViewData_AfterSelect( object sender, TreeViewEventArgs e )
      {
      }

      /// <summary>
      /// Checks focus in the order procedure browser, command browser, setup tree, and only the
      /// first focused one counts. The first two add at most one ID, and the setup tree adds one
      /// per selected ItemNodeBase. When none is focused, the list is empty.
      /// </summary>
      public IList<string> FocusedProfileItems
      {
         get
         {
            var profileItemIds = new List<string>();
            if(ProcedureBrowserTreeview.Focused)
            {
               var selected = ProcedureBrowserTreeview.SelectedNode as DefaultProcedureTreeNode;
               if(selected!=null)
                  profileItemIds.Add(selected.ProfileItemID);
            }
            else if(TreeViewData.Focused)
            {
               var selected = TreeViewData.SelectedNode as DefaultCommandTreeNode;
               if (selected != null)
                  profileItemIds.Add(selected.ClassViewDataElement.Key);
            }
            else if(ProcedureSetupControl.Focused)
            {
               profileItemIds.AddRange(ProcedureSetupControl.SelectedItems.OfType<ItemNodeBase>().Select(node => node.ProfileItemID));
            }

            return profileItemIds;
         }
      }
   }
}
