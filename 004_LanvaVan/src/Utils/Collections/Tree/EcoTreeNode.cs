/*
 * A serializable tree node with text, an arbitrary tag, a back color, an optional parent and a
 * child collection created with this node as its owner. A node without a parent is a root.
 */
using System;
using System.Drawing;

namespace LanvaVan.Utils.Collections.Tree {
    [Serializable]
    public class EcoTreeNode : ITreeNode, INodeData {
        #region Namespace wide constants

        public const string DEFAULT_TREENODE_NAME = "Tree Node";

        #endregion Namespace wide constants

        private ITreeNode _parent;
        private string _text;
        private object _tag;

        private readonly EcoTreeNodeCollection _nodes;
        private Color _backColor;

        public EcoTreeNode() {
            _nodes = new EcoTreeNodeCollection(this);
            Initialize();
        }

        public EcoTreeNode(string text)
            : this() {
            Text = text;
        }

        public EcoTreeNode(string text, object tag)
            : this(text) {
            Tag = tag;
        }

        /// <summary>
        /// Resets the parent to none and the back color to black.
        /// </summary>
        protected void Initialize() {
            _parent = null;
            _backColor = Color.Black;
        }

        public ITreeNode Parent {
            get { return _parent; }
            set { _parent = value; }
        }

        public Color BackColor {
            get { return _backColor; }
            set { _backColor = value; }
        }

        public bool IsRoot {
            get { return Parent == null; }
        }

        public virtual object Tag {
            get { return _tag; }
            set { _tag = value; }
        }

        public virtual string Text {
            get { return _text; }
            set { _text = value; }
        }

        public virtual ITreeNodeCollection Nodes {
            get { return _nodes; }
        }

        public virtual Boolean Equals(ITreeNode node) {
            // Two nodes match when they are the same object or when their Text values are equal,
            // for example two separate nodes both titled "A"; node must not be null. This overload
            // does not override object.Equals, so hash tables still use reference equality.
            return base.Equals(node) || String.Equals(node.ToString(), ToString());
        }

        public override string ToString() {
            return Text;
        }
    }
}
