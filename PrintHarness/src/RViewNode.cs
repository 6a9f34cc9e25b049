namespace Revit.PrintHarness
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using View = Autodesk.Revit.DB.View;

    /// <summary>
    /// A node of the view tree: a view or sheet, whose Tag is the View, or a node that groups
    /// them, whose Tag is its group label, its ViewSheetSet, or null.
    /// </summary>
    public class RViewNode : TreeNode
    {
        /// <summary>
        /// A view or sheet, shown by its name under its group.
        /// </summary>
        public RViewNode(View view)
            : this(PHStarterEntry.ViewResString.ViewName(view), view)
        {
        }

        /// <summary>
        /// Starts unchecked: the check state is the node's image index.
        /// </summary>
        public RViewNode(string text, object tag)
            : base(text, (int)TriStateMultiSelTreeView.CheckState.Unchecked, (int)TriStateMultiSelTreeView.CheckState.Unchecked)
        {
            Tag = tag;
        }

        public View SelectedView
        {
            get { return Tag as View; }
        }

        /// <summary>
        /// Sets the check image of the node, its children and its parents in the tree.
        /// </summary>
        public void Check(bool check)
        {
            TriStateMultiSelTreeView.TriStateMultiSelTreeView tree = TreeView as TriStateMultiSelTreeView.TriStateMultiSelTreeView;
            if (tree != null)
                tree.CheckNode(this, check);
        }

        /// <summary>
        /// The name in the order list and in the print list: a view's name with its group.
        /// </summary>
        public override string ToString()
        {
            return SelectedView == null ? Text : PHStarterEntry.ViewResString.ViewFullName(SelectedView);
        }
    }

    /// <summary>
    /// Orders nodes by their names.
    /// </summary>
    public class RViewNodeStringComparer : IComparer<RViewNode>
    {
        public int Compare(RViewNode x, RViewNode y)
        {
            return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCulture);
        }
    }
}
