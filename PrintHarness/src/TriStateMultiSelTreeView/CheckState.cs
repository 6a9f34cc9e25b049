namespace Revit.PrintHarness.TriStateMultiSelTreeView
{
    /// <summary>
    /// State of a node, equal to the index of its image
    /// </summary>
    public enum CheckState : int
    {
        /// <summary>
        /// Values double as image indexes into the tree's image list, so their order must match the
        /// images.
        /// </summary>
        Unchecked = 0,
        GreyChecked = 1,
        Checked = 2,
    }

    public delegate void MultiCheckStateChangedEventHandler(object sender, MultiSelTreeViewCheckEventArgs e);
}
