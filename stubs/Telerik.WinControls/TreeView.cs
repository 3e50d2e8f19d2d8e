// Stand-in for Telerik.WinControls.UI.RadTreeView and RadTreeNode (Telerik RadControls for WinForms):
// a working tree control built on the Windows Forms TreeView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    public class RadTreeViewEventArgs : EventArgs
    {
        public RadTreeViewEventArgs(RadTreeNode node) { Node = node; }
        public RadTreeNode Node { get; private set; }
    }

    public delegate void RadTreeViewEventHandler(object sender, RadTreeViewEventArgs e);

    /// <summary>
    /// RadTreeView here derives from the Windows Forms TreeView, so it has that control's members,
    /// drawing and behaviour, while in Telerik RadTreeView is a RadControl and not a TreeView.
    /// </summary>
    public class RadTreeView : TreeView
    {
        private readonly RadTreeNodeCollection nodes;
        private RadTreeNode selectedNode;
        private bool selectionPending;

        public RadTreeView()
        {
            nodes = new RadTreeNodeCollection(base.Nodes);
            ShowNodeToolTips = true;
            HideSelection = false;
        }

        /// <summary>Raised when a node becomes the selected one, by code or by the user.</summary>
        public event RadTreeViewEventHandler SelectedNodeChanged;

        public new RadTreeNodeCollection Nodes { get { return nodes; } }

        /// <summary>Setting a node selects it and raises SelectedNodeChanged; a node not yet in the tree is
        /// shown selected once it is added. A selected node removed from the tree is no longer selected.</summary>
        public new RadTreeNode SelectedNode
        {
            get
            {
                if (selectedNode != null && !selectionPending && selectedNode.TreeView != this) selectedNode = null;
                return selectedNode;
            }
            set
            {
                if (value == SelectedNode) return;
                selectedNode = value;
                selectionPending = value != null && value.TreeView != this;
                if (!selectionPending) base.SelectedNode = value;
                if (value != null && SelectedNodeChanged != null) SelectedNodeChanged(this, new RadTreeViewEventArgs(value));
            }
        }

        /// <summary>The last node shown when scrolling to the end: the last root, down through expanded nodes.</summary>
        public RadTreeNode LastVisibleNode
        {
            get
            {
                if (nodes.Count == 0) return null;
                RadTreeNode node = nodes[nodes.Count - 1];
                while (node.IsExpanded && node.Nodes.Count > 0) node = node.Nodes[node.Nodes.Count - 1];
                return node;
            }
        }

        internal void NodeAdded(RadTreeNode node)
        {
            if (node != selectedNode || !selectionPending) return;
            selectionPending = false;
            base.SelectedNode = node;
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            if (e.Action != TreeViewAction.Unknown && e.Node != SelectedNode) SelectedNode = e.Node as RadTreeNode;
        }
    }

    public class RadTreeNode : TreeNode
    {
        private readonly RadTreeNodeCollection nodes;

        public RadTreeNode() { nodes = new RadTreeNodeCollection(base.Nodes); }
        public RadTreeNode(string text) : this() { Text = text; }

        public new RadTreeNodeCollection Nodes { get { return nodes; } }

        public bool Selected
        {
            get { RadTreeView tree = TreeView as RadTreeView; return tree != null && tree.SelectedNode == this; }
            set
            {
                RadTreeView tree = TreeView as RadTreeView;
                if (tree == null) return;
                if (value) tree.SelectedNode = this;
                else if (tree.SelectedNode == this) tree.SelectedNode = null;
            }
        }

        /// <summary>
        /// TextAlignment and FarImage are only stored here and nothing draws them, whereas in
        /// Telerik they change how the node is drawn.
        /// </summary>
        public ContentAlignment TextAlignment { get; set; }
        public bool ImageInFill { get; set; }
        public Image FarImage { get; set; }
    }

    public class RadTreeNodeCollection : IEnumerable
    {
        private readonly TreeNodeCollection inner;

        internal RadTreeNodeCollection(TreeNodeCollection inner) { this.inner = inner; }

        public int Count { get { return inner.Count; } }
        public RadTreeNode this[int index] { get { return (RadTreeNode)inner[index]; } }

        public void Add(RadTreeNode node)
        {
            inner.Add(node);
            RadTreeView tree = node.TreeView as RadTreeView;
            if (tree != null) tree.NodeAdded(node);
        }

        public void Insert(int index, RadTreeNode node)
        {
            inner.Insert(index, node);
            RadTreeView tree = node.TreeView as RadTreeView;
            if (tree != null) tree.NodeAdded(node);
        }

        public void Remove(RadTreeNode node) { inner.Remove(node); }
        public void Clear() { inner.Clear(); }

        /// <summary>Nodes whose Name equals key (ignoring case), here or, when searchAllChildren, at any depth.</summary>
        public RadTreeNode[] Find(string key, bool searchAllChildren)
        {
            List<RadTreeNode> found = new List<RadTreeNode>();
            Find(this, key, searchAllChildren, found);
            return found.ToArray();
        }

        private static void Find(RadTreeNodeCollection nodes, string key, bool deep, List<RadTreeNode> found)
        {
            foreach (RadTreeNode node in nodes)
            {
                if (string.Equals(node.Name, key, StringComparison.OrdinalIgnoreCase)) found.Add(node);
                if (deep) Find(node.Nodes, key, true, found);
            }
        }

        public IEnumerator GetEnumerator()
        {
            RadTreeNode[] copy = new RadTreeNode[inner.Count];
            inner.CopyTo(copy, 0);
            return copy.GetEnumerator();
        }
    }
}
