/*
 * TreeView whose node image index doubles as a three-way check state, plus its own Ctrl/Shift
 * multi-selection kept in m_selectedNodes and drawn by recolouring nodes. Clicking a node's image
 * or pressing Space toggles the clicked node or the whole selection, pushes the new state down to
 * all descendants and recomputes every ancestor from its children. Leaves changed by that toggle
 * are collected in a StateChangedNodeManager, which is cleared at the start of each toggle, and
 * then handed to OnMultiCheckStateChanged. CheckNode sets states in code without recording leaves
 * or raising the event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Revit.PrintHarness.TriStateMultiSelTreeView
{
	/// <summary>
	/// Tree view with tri-state check images and multi selection.
	/// </summary>
	public class TriStateMultiSelTreeView : TreeView
	{
        #region memeber
        /// <summary>
        /// Returns the live selection list itself; changes made through it bypass the highlight
        /// painting.
        /// </summary>
        public List<TreeNode> SelectedNodes
        {
            get { return m_selectedNodes; }
        }

        /// <summary>
        /// Raised only after a toggle by image click or Space, never by CheckNode.
        /// </summary>
        public event MultiCheckStateChangedEventHandler OnMultiCheckStateChanged;

        #endregion

        public TriStateMultiSelTreeView()
		{
			InitializeComponent();

            // With this image list, image 0, 1 or 2 on a node shows Unchecked, GreyChecked or
            // Checked.
            ImageList = triStateImageList;

			SelectedNode = null;
		}

		protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
		{
			base.OnNodeMouseClick (e);

            if (e.Node != null)
            {
                // Clearing the built-in selection leaves m_selectedNodes as the only record of
                // what is selected.
                SelectedNode = null;
            }

            Point point = e.Location;
            TreeViewHitTestInfo hitTestInfo = HitTest(point);
            // Only a click on the state image toggles; a click on the label just goes through the
            // selection handlers.
            if (hitTestInfo.Location == TreeViewHitTestLocations.Image )
            {
                TreeNode node = e.Node;
                if (node == null)
                    return;

                m_leafManager.Clear();

                // Clicking the image of an unselected node drops the multi-selection and toggles
                // that node alone; clicking a selected node toggles all selected nodes as a group.
                if (!IsSelected(node))
                {
                    DiscardSelection();
                    ChangeNodeImage(node);
                }
                else
                {
                    ChangeNodeImage(SelectedNodes);
                }

                try
                {
                    object changedLeaves = m_leafManager.ListStateChangedLeafNodes;
                    // When the clicked node ends Unchecked, the Hashtable of changed leaves is
                    // sent, otherwise the List; the state sent is the clicked node's own image
                    // after the toggle. Both collections are reused and cleared on the next
                    // toggle.
                    if (node.ImageIndex < (int)CheckState.GreyChecked)
                        changedLeaves = m_leafManager.DictStateChangeLeafNodes;

                    MultiSelTreeViewCheckEventArgs args = 
                        new MultiSelTreeViewCheckEventArgs(changedLeaves, (CheckState)node.ImageIndex);

                    if (OnMultiCheckStateChanged != null)
                        OnMultiCheckStateChanged(this, args);
                }
                catch (System.Exception )
                {
                }
            }   
		}

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Space acts on the whole selection and takes the reported state from the first
            // selected node.
            if (e.KeyCode == Keys.Space && SelectedNodes.Count > 0)
            {
                m_leafManager.Clear();

                ChangeNodeImage(SelectedNodes);

                try
                {
                    object changedLeaves = m_leafManager.ListStateChangedLeafNodes;
                    if (SelectedNodes[0].ImageIndex < (int)CheckState.GreyChecked)
                        changedLeaves = m_leafManager.DictStateChangeLeafNodes;

                    MultiSelTreeViewCheckEventArgs args =
                        new MultiSelTreeViewCheckEventArgs(changedLeaves, (CheckState)SelectedNodes[0].ImageIndex);

                    if (OnMultiCheckStateChanged != null)
                        OnMultiCheckStateChanged(this, args);
                }
                catch (System.Exception)
                {
                }
            }
        }

        // ignore the right mouse button down message
        protected override void DefWndProc(ref Message message)
        {
            if (message.Msg == 0x0204)
            {
                // Returning here keeps the base tree view from processing this message at all.
                return;
            }
            base.DefWndProc(ref message);
        }

        public void CheckNode(TreeNode node, bool check)
        {
            // Recording is off for both steps, so no leaves are collected and the caller gets no
            // event; ancestors are still recomputed.
            int imageIndex = check ? (int)CheckState.Checked : (int)CheckState.Unchecked;
            ChangeNodeImage(node, imageIndex, false);
            ChangeChildrenImage(node, false);

            // change parents 
            ChangeParentImage(node);
        }

        #region private function

        // if the node is unchecked, then check it and all of it's children
        // otherwise uncheck it and all of it's children
        private void ChangeNodeImage(TreeNode node)
        {
            // Toggle rule: only Unchecked becomes Checked; GreyChecked and Checked both become
            // Unchecked.
            int index = node.ImageIndex <= (int)CheckState.Unchecked ? (int)CheckState.Checked : (int)CheckState.Unchecked;
            ChangeNodeImage(node, index, true);
            ChangeChildrenImage(node, true);
            ChangeParentImage(node);
        }
        
        private void ChangeNodeImage(List<TreeNode> nodes)
        {
            // If every node is Checked, all become Unchecked; otherwise all become Checked.
            // Example: one Checked and one GreyChecked node both end Checked.
            bool allChecked = true;
            foreach (TreeNode node in nodes)
            {
                if (node.ImageIndex < (int)CheckState.Checked)
                {
                    allChecked = false;
                    break;
                }
            }

            int index = allChecked ? (int)CheckState.Unchecked : (int)CheckState.Checked;

            foreach (TreeNode node in nodes)
            {
                ChangeNodeImage(node, index, true);
                ChangeChildrenImage(node, true);
                ChangeParentImage(node);
            }
        }

        private void ChangeNodeImage(TreeNode node, int imageIndex, bool recordLeaves)
        {
            node.ImageIndex = imageIndex;
            node.SelectedImageIndex = imageIndex;

            // Only childless nodes are recorded; the manager further skips nodes without a View
            // tag and ones already recorded.
            if ( recordLeaves && node.Nodes.Count == 0 )
                m_leafManager.Add(node);
        }

        // change the state image of every child of the specified node
        private void ChangeChildrenImage(TreeNode curNode, bool recordLeaves)
        {
            foreach (TreeNode node in curNode.Nodes)
            {
                // A child already at the target state is skipped with its subtree, relying on each
                // parent's image staying consistent with its children; so only leaves whose image
                // really changed get recorded.
                if (node.ImageIndex != curNode.ImageIndex)
                {
                    node.ImageIndex = curNode.ImageIndex;
                    node.SelectedImageIndex = curNode.ImageIndex;

                    if (node.Nodes.Count == 0)
                    { 
                        if ( recordLeaves )
                            m_leafManager.Add(node);
                    }
                    else
                        ChangeChildrenImage(node, recordLeaves);
                }
            }
        }

        // change the state image of every ancestor of the current node
        private void ChangeParentImage(TreeNode curNode)
        {
            if (curNode.Parent == null)
                return;

            // Recursion stops at the first ancestor whose image is already right, because
            // ancestors above it cannot change either.
            int imageIndex = GetImageIndexFromChildren(curNode.Parent);
            if (curNode.Parent.ImageIndex == imageIndex)
                return;

            curNode.Parent.ImageIndex = imageIndex;
            curNode.Parent.SelectedImageIndex = imageIndex;

            ChangeParentImage(curNode.Parent);
        }

        // calculate the state image of the specified node from the state images of it's children
        private int GetImageIndexFromChildren(TreeNode parentNode)
        {
            // A node with no children counts as Checked.
            if (parentNode.Nodes.Count <= 0)
                return (int)CheckState.Checked;

            // Any GreyChecked child, or a mix of Checked and non-Checked children, gives
            // GreyChecked. Example: children Checked then Unchecked give result Checked, then the
            // default case sees Checked and returns GreyChecked.
            int result = parentNode.FirstNode.ImageIndex;
            foreach (TreeNode node in parentNode.Nodes)
            {
                switch (node.ImageIndex)
                { 
                    case (int)CheckState.GreyChecked:
                        return (int)CheckState.GreyChecked;
                    case (int)CheckState.Checked:
                        if (result == (int)CheckState.Unchecked || result == (int)CheckState.GreyChecked)
                            return (int)CheckState.GreyChecked;
                        result = (int)CheckState.Checked;
                        break;
                    default:
                        if (result == (int)CheckState.Checked || result == (int)CheckState.GreyChecked)
                            return (int)CheckState.GreyChecked;
                        result = (int)CheckState.Unchecked;
                        break;
                }
            }

            return result;
        }

        // avoid the problem that shift + click will select text as well
        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
		{			
			base.OnBeforeSelect (e);

            // Equality means only Ctrl alone or Shift alone counts; Ctrl+Shift is treated as
            // neither.
            bool ctrlKeyJustDown = (Keys.Control == ModifierKeys);
            bool shiftKeyJustDown = (Keys.Shift == ModifierKeys);

            // Ctrl-clicking an already selected node cancels the built-in selection and removes
            // that node from the multi-selection instead.
            if (ctrlKeyJustDown && IsSelected(e.Node))
            {
                e.Cancel = true;
                SelectNode(e.Node, false);
            }
            else
            {
                m_lastNode = e.Node;
                // The Shift-range anchor is kept only while Shift is held and an anchor exists;
                // any other selection resets it to this node.
                if (!shiftKeyJustDown || m_firstNode == null)
                    m_firstNode = e.Node;
            }
		}

        // for multi selection
        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);

            bool ctrlKeyJustDown = (Keys.Control == ModifierKeys);
            bool shiftKeyJustDown = (Keys.Shift == ModifierKeys);

            // Nodes reaching here with Ctrl were not selected, or OnBeforeSelect would have
            // cancelled, so this normally adds the node.
            if (ctrlKeyJustDown)
            {
                if (!IsSelected(e.Node))
                    SelectNode(e.Node, true);
                else
                    SelectNode(e.Node, false);
            }
            else if (shiftKeyJustDown)
            {
                Queue<TreeNode> selectedNodes = new Queue<TreeNode>();
                TreeNode first = m_firstNode;
                TreeNode last = e.Node;

                // Checks both directions so first always ends as the ancestor when the two nodes
                // are in one line of descent.
                bool partOfFamily = IsParent(m_firstNode, e.Node);
                if (!partOfFamily)
                {
                    partOfFamily = IsParent(last, first);
                    if (partOfFamily)
                    {
                        TreeNode temp = first;
                        first = last;
                        last = temp;
                    }
                }

                if (partOfFamily)
                {
                    // Selects the chain from the descendant up to and including the ancestor; with
                    // a root ancestor the walk ends past the root. Example: anchor A, click A/B/C
                    // queues C, B, A.
                    TreeNode node = last;
                    while (node != first.Parent)
                    {
                        if (!IsSelected(node))
                            selectedNodes.Enqueue(node);

                        node = node.Parent;
                    }
                }
                else if ((first.Parent == null && last.Parent == null) ||
                            (first.Parent != null && first.Parent.Nodes.Contains(last)))
                {
                    // Sibling case, both roots or sharing a parent: every sibling between the two
                    // indexes inclusive is selected, with the two nodes swapped so the walk runs
                    // forward.
                    int firstIndex = first.Index;
                    int lastIndex = last.Index;
                    if (lastIndex < firstIndex)
                    {
                        TreeNode temp = first;
                        first = last;
                        last = temp;

                        firstIndex = first.Index;
                        lastIndex = last.Index;
                    }

                    TreeNode node = first;
                    while (firstIndex <= lastIndex)
                    {
                        if (!IsSelected(node))
                            selectedNodes.Enqueue(node);

                        node = node.NextNode;
                        ++firstIndex;
                    }
                }
                else
                {
                    // Unrelated nodes in different branches select just the two end nodes, not the
                    // nodes between them.
                    if (!IsSelected(first))
                        selectedNodes.Enqueue(first);
                    if (!IsSelected(last))
                        selectedNodes.Enqueue(last);
                }

                SelectRange(selectedNodes, true);

                // The clicked node becomes the anchor for the next Shift selection.
                m_firstNode = e.Node;
            }
            else
            {
                // A plain click replaces the multi-selection with this single node.
                DiscardSelection();
                SelectNode(e.Node, true);
            }
        }

        protected bool IsParent(TreeNode parentNode, TreeNode childNode)
        {
            // True for the same node or when parentNode is any ancestor of childNode, found by
            // walking Parent links upward.
            if (parentNode == childNode)
                return true;

            TreeNode node = childNode;
            bool result = false;
            while (!result && node != null)
            {
                node = node.Parent;
                result = (node == parentNode);
            }

            return result;
        }

        protected void PaintNode(TreeNode node, bool paint)
        {
            if (node == null)
                return;

            if (paint)
            {
                node.BackColor = SystemColors.Highlight;
                node.ForeColor = SystemColors.HighlightText;
            }
            else
            {
                // Unpainting restores the tree's own colours, not any colour the node had before.
                node.BackColor = BackColor;
                node.ForeColor = ForeColor;
            }
        }

        protected void PaintSelectedNodes(bool paint)
        {
            foreach (TreeNode node in m_selectedNodes)
            {
                PaintNode(node, paint);
            }
        }

        // deselect all nodes and remove them from the selected nodes list.
        protected void DiscardSelection()
        {
            // Nodes are unpainted before the list is cleared, or they would stay highlighted.
            PaintSelectedNodes(false);
            m_selectedNodes.Clear();
        }

        protected bool IsSelected(TreeNode node)
        {
            // Linear search over the list.
            return m_selectedNodes.Contains(node);
        }

        protected void SelectNode(TreeNode node, bool toSelect)
        {
            if (node == null)
                return;

            // Callers check IsSelected first, because List.Add would accept the same node twice.
            if (toSelect)
                m_selectedNodes.Add(node);
            else
                m_selectedNodes.Remove(node);

            PaintNode(node, toSelect);
        }

        protected void SelectRange(IEnumerable<TreeNode> collection, bool toSelect)
        {
            foreach (TreeNode node in collection)
                SelectNode(node, toSelect);
        }

        #endregion;

        private StateChangedNodeManager m_leafManager = new StateChangedNodeManager();

        /// <summary>
        /// Kept apart from the built-in SelectedNode, which this control clears.
        /// </summary>
        protected List<TreeNode> m_selectedNodes = new List<TreeNode>();	// store the sleected node
        protected TreeNode m_firstNode;					        // remember the first out of a sequence of selected nodes

        protected TreeNode m_lastNode;					        // remember the last out of a sequence of selected nodes

        private const int Unchecked = (int)CheckState.Unchecked;
        private const int GreyChecked = (int)CheckState.GreyChecked;
        private const int Checked = (int)CheckState.Checked;

        /// <summary>
        /// Filled in InitializeComponent with keys in order Unchecked, GreyChecked, Checked,
        /// matching the CheckState values so a node's ImageIndex is its state.
        /// </summary>
        private ImageList triStateImageList;
        private System.ComponentModel.IContainer components;

        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(TriStateMultiSelTreeView));
            this.triStateImageList = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // triStateImageList
            // 
            this.triStateImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("triStateImageList.ImageStream")));
            this.triStateImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.triStateImageList.Images.SetKeyName(0, "Unchecked.BMP");
            this.triStateImageList.Images.SetKeyName(1, "GreyChecked.BMP");
            this.triStateImageList.Images.SetKeyName(2, "Checked.BMP");
            this.ResumeLayout(false);

        }
        #endregion
	}
}
