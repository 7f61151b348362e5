using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Utils.Controls.ProcedureTreeview
{
    /// <summary>
    /// Tree node bound to a data source (a command, sequence, parameter, ...). Setting DataSource
    /// moves the event subscriptions from the old source to the new one and lets derived nodes
    /// drop and rebuild their children through OnDataSourceBeforeChange and OnDataSourceChanged.
    /// Child nodes go through EcoTreeNodes, which keeps the WinForms Nodes in step.
    /// </summary>
    public class EcoTreeNode : TreeNode, IEcoTreeNode, IDisposable
    {
        private object _dataSource;
        private bool _highLight;
        private readonly EcoTreeNodeCollection _ecoTreeNodes;

        public EcoTreeNode(bool autoUpdate, ITreenodeFactory treenodeFactory)
        {
            AutoUpdate = autoUpdate;
            TreenodeFactory = treenodeFactory;
            _ecoTreeNodes = new EcoTreeNodeCollectionWithParent(this);
        }

        public EcoTreeNode(object dataSource, bool autoUpdate, ITreenodeFactory treenodeFactory)
            : this(autoUpdate, treenodeFactory)
        {
            DataSource = dataSource;
        }

        /// <summary>
        /// Gets or sets whether the node's parameter values follow the data source while it changes.
        /// </summary>
        public bool AutoUpdate { get; set; }

        /// <summary>
        /// Gets the factory the node makes its child nodes with.
        /// </summary>
        public ITreenodeFactory TreenodeFactory { get; private set; }

        /// <summary>
        /// Gets the child nodes.
        /// </summary>
        public EcoTreeNodeCollection EcoTreeNodes
        {
            get { return _ecoTreeNodes; }
        }

        /// <summary>
        /// Gets or sets the object the node shows.
        /// </summary>
        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                OnDataSourceBeforeChange(value);
                if (_dataSource != null)
                {
                    OnUnsubscribeToDataSourceEvents(_dataSource);
                }
                _dataSource = value;
                if (_dataSource != null)
                {
                    OnSubscribeToDataSourceEvents(_dataSource);
                }
                OnDataSourceChanged(value);
            }
        }

        /// <summary>
        /// Gets or sets whether the node is shown in the highlight colours.
        /// </summary>
        public bool HighLight
        {
            get { return _highLight; }
            set
            {
                _highLight = value;
                BackColor = value ? SystemColors.Highlight : Color.Empty;
                ForeColor = value ? SystemColors.HighlightText : Color.Empty;
            }
        }

        /// <summary>
        /// Sets the text from GetNodeText.
        /// </summary>
        public void RefreshText()
        {
            RefreshText(GetNodeText());
        }

        /// <summary>
        /// Sets the text, on the thread of the tree view when the node is shown in one.
        /// </summary>
        public void RefreshText(string text)
        {
            TreeView treeView = TreeView;
            if (treeView != null && treeView.InvokeRequired)
            {
                treeView.BeginInvoke(new Action<string>(RefreshText), text);
                return;
            }
            Text = text;
        }

        /// <summary>
        /// Gives the text the node shows for its data source.
        /// </summary>
        protected virtual string GetNodeText()
        {
            return _dataSource == null ? string.Empty : _dataSource.ToString();
        }

        /// <summary>
        /// Called with the new data source before it replaces the old one.
        /// </summary>
        protected virtual void OnDataSourceBeforeChange(object dataSource)
        {
        }

        /// <summary>
        /// Called with the new data source once it is in place.
        /// </summary>
        protected virtual void OnDataSourceChanged(object dataSource)
        {
        }

        protected virtual void OnSubscribeToDataSourceEvents(object dataSource)
        {
        }

        protected virtual void OnUnsubscribeToDataSourceEvents(object dataSource)
        {
        }

        /// <summary>
        /// Makes a child node for a data source with the node's factory; null when the factory
        /// shows no node for it.
        /// </summary>
        protected EcoTreeNode CreateChildEcoTreeNode(object dataSource, bool showParameters, bool autoUpdate)
        {
            return TreenodeFactory.CreateEcoTreeNode(dataSource, showParameters, true, autoUpdate, TreenodeFactory);
        }

        /// <summary>
        /// Finds the child node (not deeper) that shows the given data source.
        /// </summary>
        protected EcoTreeNode FindTreeNodeWithDatasource(object dataSource)
        {
            foreach (TreeNode node in EcoTreeNodes)
            {
                EcoTreeNode ecoTreeNode = node as EcoTreeNode;
                if (ecoTreeNode != null && Equals(dataSource, ecoTreeNode.DataSource))
                {
                    return ecoTreeNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Stops following the data source and disposes the child nodes.
        /// </summary>
        public void Dispose()
        {
            if (_dataSource != null)
            {
                OnUnsubscribeToDataSourceEvents(_dataSource);
            }
            EcoTreeNodes.Clear();
        }
    }
}
