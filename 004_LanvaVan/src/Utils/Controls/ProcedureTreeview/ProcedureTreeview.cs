namespace LanvaVan.Utils.Controls.ProcedureTreeview
{
  using System;
  using System.Windows.Forms;
  using System.ComponentModel;
  using LanvaVan.Utils.Controls;

  using LanvaVan.Utils.Collections;
  using LanvaVan.Utils.Sequencer;

  /// <summary>Baseclass for a TreeView with underlying sequences</summary>
  public class ProcedureTreeview : TreeView
  {
    /// <summary>Member fields</summary>
    protected IExecCommand _procedure;
    private readonly EcoTreeNodeCollection _ecoTreeNodeCollection;
    private IContainer components = null;
    private ITreenodeFactory _treenodeFactory;

    /// <summary>Construct</summary>
    public ProcedureTreeview()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();
      // Keeps the selected node highlighted when the tree loses focus, so the current command
      // stays visible while another control is in use.
      HideSelection = false;
      // only in an EcoTreviewWithParent the creation of the eco treenode
      // for a added treenode is handled outside the EcoTreeNode
      _ecoTreeNodeCollection = new EcoTreeNodeCollectionWithParent(this);
    }

    /// <summary>Clean up any resources being used</summary>
    protected override void Dispose(bool disposing)
    {
      // Clearing the eco node collection first detaches the nodes before the Windows handle and
      // the designer container are released.
      if (disposing)
      {
        EcoTreeNodes.Clear();
        if (components != null) 
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }
    #endregion

    /// <summary>Event method</summary>
    protected override void OnAfterSelect(TreeViewEventArgs e)
    {
      // The base call runs first so AfterSelect subscribers see the selection before
      // SelectedNodeChanged is raised with the same node.
      base.OnAfterSelect(e);
      // raise event
      this.OnSelectedNodeChanged(new ValueChangeEventArgs(e.Node));
    }

    /// <summary>Event</summary>
    public event ValueChangeEventHandler SelectedNodeChanged;

    /// <summary>Event method</summary>
    protected virtual void OnSelectedNodeChanged(ValueChangeEventArgs e)
    {
      if (this.SelectedNodeChanged != null)
      {
        this.SelectedNodeChanged(this, e);
      }
    }

    /// <summary>Gets/Sets the selected EcoTreeNode</summary>
    public EcoTreeNode SelectedEcoTreeNode
    {
      get 
      {
        // Returns null when nothing is selected or when the selected node is a plain TreeNode
        // rather than an EcoTreeNode.
        return SelectedNode as EcoTreeNode;
      }
      set
      {
        SelectedNode = value;
      }
    }

    /// <summary>Gets/Sets the active Method</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual IExecCommand Procedure
    {
      get
      {
        return _procedure;
      }
      set
      {
        // Every assignment rebuilds the whole tree, even when the same procedure is assigned
        // again; null leaves an empty tree.
        _procedure = value;
        this.Treeview_RebuildActiveProcedure();
      }
    }

    /// <summary>Rebuilds the TreeView</summary>
    protected void Treeview_RebuildActiveProcedure()
    {
      EcoTrace.TraceVerbose("ProcedureTreeView.Treeview_RebuildActiveProcedure", null, "Treeview_RebuildActiveProcedure");
      // Old nodes are cleared before the null check so that assigning null empties the tree.
      ClearNodes();
      if (_procedure == null)
      {
        return;
      }

      // This flag is passed as showDisabledCommands, so the root is built with disabled commands
      // hidden; if the procedure itself will not be executed, the factory returns null and the
      // tree stays empty.
      bool showDisabledCommands = false;
      EcoTreeNode node = CreateChildEcoTreeNode(_procedure, ShowParameters, showDisabledCommands, AutoUpdate);
      if (node != null)
      {
        EcoTreeNodes.Add(node);
        // The single root node becomes the selection, which raises SelectedNodeChanged through
        // OnAfterSelect.
        this.SelectedNode = this.Nodes[0];
      }
      this.Invalidate();
    }

    /// <summary>clears the nodes</summary>
    private void ClearNodes()
    {
      EcoTreeNodes.Clear();
    }

    /// <summary>Factory for creating the TreeNodes</summary>
    public ITreenodeFactory TreenodeFactory
    {
      get { return _treenodeFactory; }
      set { _treenodeFactory = value; }
    }

    /// <summary>create ecotreenode</summary>
    private EcoTreeNode OnCreateChildEcoTreeNode(object dataSource, bool showParameters, bool showDisabledCommands, bool updateParameters)
    {
      // The default factory is created lazily on first use and kept, so a factory assigned later
      // replaces it only for nodes built after that.
      if (TreenodeFactory == null)
      {
        TreenodeFactory = new TreenodeFactory();
      }
      return TreenodeFactory.CreateEcoTreeNode(dataSource, showParameters, showDisabledCommands, updateParameters);
    }

    private EcoTreeNode CreateChildEcoTreeNode(object dataSource, bool showParameters, bool showDisabledCommands, bool updateParameters)
    {
      return OnCreateChildEcoTreeNode(dataSource, showParameters, showDisabledCommands, updateParameters);
    }

    /// <summary>All ecotreenodes </summary>
    public EcoTreeNodeCollection EcoTreeNodes
    {
      get
      {
        return _ecoTreeNodeCollection;
      }
    }

    #region OnEcoTreeNodeAdded event
    /// <summary>Event, raised when a Treenode is added to the Treeview</summary>
    public event ValueEventHandler TreeNodeAdded;

    /// <summary>Event handler for EcoTreeNodeAdded. This event is raised by the underlying EcoTreeNodeCollection.</summary>
    internal void OnEcoTreeNodeAdded(TreeNode node)
    {
      OnTreeNodeAdded(new ValueEventArgs(node));
    }

    /// <summary>Event method</summary>
    protected void OnTreeNodeAdded(ValueEventArgs e)
    {
      if (this.TreeNodeAdded != null)
      {
        this.TreeNodeAdded(this, e);
      }
    }
    #endregion

    /// <summary>shall the parameters of the sequence also be shown in the tree</summary>
    private bool _showParameters = true;

    /// <summary>Gets/Sets _showParameters</summary>
    public bool ShowParameters
    {
      get { return _showParameters; }
      set
      {
        // Changing this value does not rebuild the tree; it takes effect the next time Procedure
        // is assigned.
        if (_showParameters.Equals(value))
        {
          return;
        }
        _showParameters = value;
      }
    }

    /// <summary>find the treenode for a command</summary>
    public EcoTreeNode FindTreeNode(IExecCommand command)
    {
      return FindTreeNode((object) command);
    }

    /// <summary>find any ecotreenode by its node source</summary>
    public EcoTreeNode FindTreeNode(object dataSource)
    {
      return FindNode(Nodes, dataSource);
    }

    /// <summary>find the treenode in the collection according to a datasource</summary>
    public EcoTreeNode FindNode(TreeNodeCollection nodes, object dataSource)
    {
      // Depth-first search in tree order: a node is tested before its children, so the first match
      // nearest the top wins. The search calls Equals on dataSource, so it must not be null.
      EcoTreeNode foundEcoTreeNode = null;
      foreach (TreeNode node in nodes)
      {
        foundEcoTreeNode = node as EcoTreeNode;
        if (foundEcoTreeNode != null)
        {
          if (dataSource.Equals(foundEcoTreeNode.DataSource))
          {
            return foundEcoTreeNode;
          }
        }
        // Plain TreeNodes are not matched themselves, but their children are still searched.
        EcoTreeNode childNode = this.FindNode(node.Nodes, dataSource);
        if (childNode != null)
        {
          return childNode;
        }
      }
      return null;
    }

    /// <summary>Enables or disables the auto update for each node implementing the functionality </summary>
    private void EnableAutoUpdateParameters(bool enable)
    {
      foreach (TreeNode node in Nodes)
      {
        EnableAutoUpdateParameters(node, enable);
      }
    }

    /// <summary>Enables or disables auto updates for a given node and all of its childs</summary>
    private void EnableAutoUpdateParameters(TreeNode treenode, bool enable)
    {
      ParameterTreeNode pNode = treenode as ParameterTreeNode;
      if (pNode != null)
      {
        pNode.AutoUpdate = enable;
      }
      foreach (TreeNode node in treenode.Nodes)
      {
        EnableAutoUpdateParameters(node, enable);
      }
    }

    /// <summary>Expands the whole nodes except the parameters nodes</summary>
    public void ExpandToCommands()
    {
      // Collapsing first means only sequence levels end up open; parameter and command nodes stay
      // closed.
      CollapseAll();
      foreach (TreeNode node in this.Nodes)
      {
        ExpandToCommands(node);
      }
    }

    /// <summary>Expands the whole nodes except the parameters nodes</summary>
    public void ExpandToCommands(TreeNode n)
    {
      EcoTreeNode ecoTreeNode = n as EcoTreeNode;
      if (ecoTreeNode == null)
      {
        return;
      }
      // Parameter and command nodes are leaves for this purpose; ParameterTreeNode is tested first
      // in case it also derives from CommandTreeNode.
      if (ecoTreeNode is ParameterTreeNode)
      {
        return;
      }
      if (ecoTreeNode is CommandTreeNode)
      {
        return;
      }
      IExecSequence Sequence = ecoTreeNode.DataSource as IExecSequence;
      if (Sequence == null)
      {
        return;
      }
      // An empty sequence is left collapsed so it does not show an open node with no commands
      // under it.
      if (Sequence.Commands.Count == 0)
      {
        return;
      }
      ecoTreeNode.Expand();
      foreach (TreeNode node in n.Nodes)
      {
        ExpandToCommands(node);
      }
    }

    /// <summary>Keeps specific nodes. All other nodes are removed. If a node is removed it is removed for all links again.</summary>
    public void KeepNodes(EcoTreeNodeCollection nodesToKeep)
    {
      // The flat list holds every node at every depth, so a node is kept only if it is itself
      // listed in nodesToKeep; a kept child under a removed parent goes with the parent.
      EcoTreeNodeCollection allNodes = this.AllNodes(this.Nodes);
      EcoTreeNodeCollection nodesToRemove = new EcoTreeNodeCollection();
      foreach (TreeNode node in allNodes)
      {
        if (!nodesToKeep.Contains(node))
        {
          nodesToRemove.Add(node);
        }        
      }
      this.RemoveNodes(this.EcoTreeNodes, nodesToRemove);
    }

    /// <summary>Gets all nodes in a collection as flat list</summary>
    private EcoTreeNodeCollection AllNodes(TreeNodeCollection nodes)
    {
      EcoTreeNodeCollection allNodes = new EcoTreeNodeCollection();
      foreach (TreeNode node in nodes)
      {
        allNodes.Add(node);
        allNodes.AddRange(this.AllNodes(node.Nodes));
      }
      return allNodes;
    }

    /// <summary>gets all eco treenodes</summary>
    public EcoTreeNodeCollection GetAllEcoTreeNodes()
    {
      return this.GetAllEcoTreeNodes(EcoTreeNodes);
    }

    /// <summary>gets all eco nodes</summary>
    private EcoTreeNodeCollection GetAllEcoTreeNodes(EcoTreeNodeCollection nodes)
    {
      EcoTreeNodeCollection allNodes = new EcoTreeNodeCollection();
      foreach (EcoTreeNode node in nodes)
      {
        allNodes.Add(node);
        allNodes.AddRange(this.GetAllEcoTreeNodes(node.EcoTreeNodes));
      }
      return allNodes;
    }

    /// <summary>Removes for all levels of the collection all nodes given. </summary>
    /// <remarks>Removes the node from the nodes collection and its childs</remarks>
    public void RemoveNodes(EcoTreeNodeCollection nodesToRemove)
    {
      this.RemoveNodes(EcoTreeNodes, nodesToRemove);
    }

    /// <summary>Removes for all levels of the collection all nodes given. </summary>
    /// <remarks>Removes the node from the nodes collection and its childs</remarks>
    public void RemoveNodes(EcoTreeNodeCollection nodes, EcoTreeNodeCollection nodesToRemove)
    {
      EcoTreeNodeCollection removedNodes = new EcoTreeNodeCollection();
      // Works on a copy, because names are taken off the working list as they are found and the
      // caller's collection must stay unchanged.
      removedNodes.AddRange(nodesToRemove);// to be able to remove nodes
      EcoTreeNodeCollection nodesToBeRemoved = new EcoTreeNodeCollection();
      foreach (EcoTreeNode ecoTreeNode in removedNodes)
      {
        if (nodes.Contains(ecoTreeNode))
        {
          nodesToBeRemoved.Add(ecoTreeNode);
        }
      }
      // Removal happens in a second pass so the collection being tested is not changed while it is
      // enumerated.
      foreach (EcoTreeNode ecoTreeNode in nodesToBeRemoved)
      {
        nodes.Remove(ecoTreeNode);
        // A node that has been found is dropped from the search list so deeper levels do not look
        // for it again.
        removedNodes.Remove(ecoTreeNode);
      }
      // The recursion walks only the children of surviving nodes; the subtree of a removed node
      // goes with it.
      foreach (EcoTreeNode ecoTreeNode in nodes)
      {
        this.RemoveNodes(ecoTreeNode.EcoTreeNodes, removedNodes);
      }
    }

    /// <summary>gets all parameter nodes</summary>
    public EcoTreeNodeCollection GetParameterNodes()
    {
      EcoTreeNodeCollection nodes = new EcoTreeNodeCollection();
      nodes.AddRange(this.GetParameterNodes(this.Nodes));
      return nodes;
    }
    /// <summary>gets all nodes of the type ParameterTreeNode</summary>
    public EcoTreeNodeCollection GetParameterNodes(TreeNodeCollection nodes)
    {
      EcoTreeNodeCollection collection = new EcoTreeNodeCollection();
      foreach (TreeNode node in nodes)
      {
        if (node is ParameterTreeNode)
        {
          collection.Add(node as EcoTreeNode);
        }
        collection.AddRange(this.GetParameterNodes(node.Nodes));
      }
      return collection;
    }

    /// <summary>
    /// Gets/Sets the Auto update
    /// </summary>
    public bool AutoUpdate { get; set; }
  }
  /// <summary> 
  /// SequenceTreeNode
  /// </summary>
  public class SequenceTreeNode : EcoTreeNode
  {
    /// <summary>hide argument parameters</summary>
    private readonly bool _showParameters = true;

    /// <summary>
    /// ctor
    /// </summary>
    public SequenceTreeNode(IExecSequence sequence, bool showParameters, bool autoUpdate, ITreenodeFactory treenodeFactory)
      : base(autoUpdate, treenodeFactory)
    {
      // Must be set before DataSource, because the data source change builds the child nodes and
      // reads ShowParameters.
      _showParameters = showParameters;
      DataSource = sequence;
      RefreshText();
    }

    /// <summary>Gets value of DataSource</summary>
    public IExecSequence ExecSequence
    {
      get
      {
        return DataSource as IExecSequence;
      }
    }

    /// <summary>
    /// Method called before change of DataSource
    /// </summary>
    protected override void OnDataSourceBeforeChange(object dataSource)
    {
      if (dataSource is IExecSequence)
      {
        // Old children are dropped before a new sequence is attached, otherwise the rebuild would
        // add its nodes next to the stale ones.
        EcoTreeNodes.Clear();
      };
      base.OnDataSourceBeforeChange(dataSource);
    }

    /// <summary>
    /// method
    /// </summary>
    protected override void OnDataSourceChanged(object dataSource)
    {
      IExecSequence sequence = dataSource as IExecSequence;
      if (sequence != null)
      {
        EcoTreeNode node = null;
        // Parameter nodes come before command nodes, so command nodes do not sit at the same
        // indices as in sequence.Commands.
        if (this.ShowParameters)
        {
          foreach (CommandParameter parameter in sequence.CommandParameters13)
          {
            if ((node = CreateChildEcoTreeNode(parameter, ShowParameters, AutoUpdate)) != null)
            {
              EcoTreeNodes.Add(node);
            };
          }
        }
        foreach (IExecCommand command in sequence.Commands)
        {
          // The factory may return null for a disabled or hidden command; such a command gets no
          // node, so positions can shift further.
          if ((node = CreateChildEcoTreeNode(command, ShowParameters, AutoUpdate)) != null)
          {
            EcoTreeNodes.Add(node);
          }
        }
      }
      base.OnDataSourceChanged(dataSource);
    }

    /// <summary>
    /// overridden method OnSubscribeToDataSourceEvents
    /// </summary>
    protected override void OnSubscribeToDataSourceEvents(object dataSource)
    {
      IExecSequence sequence = dataSource as IExecSequence;
      if (sequence != null)
      {
        sequence.TextChanged += ExecSequence_TextChanged;
        sequence.Commands.Cleared += Commands_Cleared;
        sequence.Commands.InsertComplete += Commands_InsertComplete;
        sequence.Commands.RemoveComplete += Commands_RemoveComplete;
      }
      base.OnSubscribeToDataSourceEvents(dataSource);
    }

    /// <summary>
    /// overridden method OnUnsubscribeToDataSourceEvents
    /// </summary>
    protected override void OnUnsubscribeToDataSourceEvents(object dataSource)
    {
      IExecSequence sequence = dataSource as IExecSequence;
      if (sequence != null)
      {
        sequence.TextChanged -= ExecSequence_TextChanged;
        sequence.Commands.Cleared -= Commands_Cleared;
        sequence.Commands.InsertComplete -= Commands_InsertComplete;
        sequence.Commands.RemoveComplete -= Commands_RemoveComplete;
      }
      base.OnUnsubscribeToDataSourceEvents(dataSource);
    }

    /// <summary>
    /// method
    /// </summary>
    protected override string GetNodeText()
    {
      return ExecSequence.Text;
    }

    /// <summary>
    ///  Description of ExecSequence_TextChanged.
    /// </summary>
    private void ExecSequence_TextChanged(object sender, ValueChangeEventArgs e)
    {
      RefreshText();
    }

    /// <summary>Gets _showParameters</summary>
    public bool ShowParameters
    {
      get
      {
        return _showParameters;
      }
    }

    #region commands event handler
    /// <summary>
    /// overridden method: local event handler
    /// </summary>
    private void Commands_Cleared(object sender, CollectionEventArgs e)
    {
      // A repeat changes its commands on the run's thread; the nodes change on the thread of
      // the tree view.
      TreeView treeView = TreeView;
      if (treeView != null && treeView.InvokeRequired)
      {
        treeView.Invoke(new CollectionChangeEventhandler(Commands_Cleared), sender, e);
        return;
      }
      EcoTrace.TraceVerbose("SequenceTreeNode.Commands_Cleared", null, "Commands_Cleared");
      // Rebuilt rather than emptied, so the parameter nodes stay.
      this.EcoTreeNodes.Clear();
      OnDataSourceChanged(DataSource);
    }

    /// <summary>
    /// local event handler
    /// </summary>
    private void Commands_InsertComplete(object sender, CollectionEventArgs e)
    {
      EcoTrace.TraceVerbose("SequenceTreeNode.Commands_InsertComplete {0}", Text, "Commands_InsertComplete");
      // Rebuilt as a whole, as on a clear, because parameter nodes and commands without a node
      // make the position in the command list differ from the node index.
      Commands_Cleared(sender, e);
    }

    /// <summary>
    /// local event handler
    /// </summary>
    private void Commands_RemoveComplete(object sender, CollectionEventArgs e)
    {
      TreeView treeView = TreeView;
      if (treeView != null && treeView.InvokeRequired)
      {
        treeView.Invoke(new CollectionChangeEventhandler(Commands_RemoveComplete), sender, e);
        return;
      }
      EcoTrace.TraceVerbose("SequenceTreeNode.Commands_RemoveComplete", null, "Commands_RemoveComplete");
      EcoTreeNode node = FindTreeNodeWithDatasource(e.Value);
      if (node != null)
      {
        EcoTreeNodes.Remove(node);
      }
    }
    #endregion
  }

  /// <summary>
  /// Factory for creating TreeNodes for Procedure TreeView
  /// </summary>
  public class TreenodeFactory : ITreenodeFactory
  {
    /// <summary>
    /// Creates a ecotreenode using the datasource only
    /// </summary>
    public EcoTreeNode CreateEcoTreeNode(object dataSource)
    {
      return CreateEcoTreeNode(dataSource, true, true, false);
    }

    /// <summary>
    /// Creates a ecotreenode according to the input parameters given
    /// </summary>
    public static EcoTreeNode StaticCreateEcoTreeNode(object dataSource, bool showParameters, bool showDisabledCommands, bool autoUpdateParameters, ITreenodeFactory treenodefactory)
    {
      if (dataSource is IExecSequence)
      {
        IExecSequence execSequence = dataSource as IExecSequence;
        // Sequences that will not run are left out unless disabled commands are to be shown; the
        // same rule applies to commands below.
        if (!execSequence.WillBeExecuted() && !showDisabledCommands)
        {
          return null;
        }
        // An item whose ViewDataID is this marker never gets a node, whatever the other flags are.
        if ((execSequence.ViewDataID != null) && (execSequence.ViewDataID.Equals("HiddenMathParser")))
        {
          return null;
        }
        return new SequenceTreeNode(execSequence, showParameters, autoUpdateParameters, treenodefactory);
      }
      if (dataSource is IExecCommand)
      {
        IExecCommand execCommand = dataSource as IExecCommand;
        if (!execCommand.WillBeExecuted() && !showDisabledCommands)
        {
          return null;
        }
        if ((execCommand.ViewDataID != null) && (execCommand.ViewDataID.Equals("HiddenMathParser")))
        {
          return null;
        }
        return new CommandTreeNode(execCommand, showParameters, autoUpdateParameters, treenodefactory);
      }
      if (dataSource is ICommandParameter)
      {
        ICommandParameter commandParameter = dataSource as ICommandParameter;
        // A parameter whose value is a list of parameters gets a collection node, so its entries
        // can appear as children.
        if ((commandParameter.Parameter != null) && (commandParameter.Parameter.Value is System.Collections.Generic.IList<ICommandParameter>))
        {
          return new ParameterCollectionTreeNode(dataSource as ICommandParameter, autoUpdateParameters, treenodefactory);
        }
        return new ParameterTreeNode(dataSource as ICommandParameter, autoUpdateParameters, treenodefactory);
      }
      // Unknown data source types give null, and every caller skips null results.
      return null;
    }

    /// <summary>
    /// Creates a ecotreenode according to the input parameters given
    /// </summary>
    public virtual EcoTreeNode CreateEcoTreeNode(object dataSource, bool showParameters, bool showDisabledCommands, bool autoUpdateParameters, ITreenodeFactory treenodeFactory)
    {
      return StaticCreateEcoTreeNode(dataSource, showParameters, showDisabledCommands, autoUpdateParameters, treenodeFactory);
    }
    /// <summary>Creates a ecotreenode according to the input parameters given</summary>
    public EcoTreeNode CreateEcoTreeNode(object dataSource, bool showParameters, bool showDisabledCommands,
      bool autoUpdateParameters)
    {
      return CreateEcoTreeNode(dataSource, showParameters, showDisabledCommands, autoUpdateParameters, this);
    }
  }
}
