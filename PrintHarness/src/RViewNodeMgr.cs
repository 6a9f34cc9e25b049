/*
 * Places a flat list of views and sheets under three root nodes made in the constructor. An item
 * that belongs to a set goes under that set's group in the sets root. A sheet with no set goes
 * straight under the sheets root, and any other view goes under a group of the views root named by
 * its group label. Groups are made on first use and found again by Tag, so items can come in any
 * order; StopInit empties the roots.
 */
namespace Revit.PrintHarness
{
    using System.Collections.Generic;
    using Autodesk.Revit.DB;

    /// <summary>
    /// Builds the three roots of the view tree: views grouped by their group label, sheets, and
    /// each view/sheet set with its views.
    /// </summary>
    public class RViewNodeMgr
    {
        /// <summary>
        /// Made once and kept; Initialize adds to them without clearing, so calling it twice
        /// without StopInit duplicates every node.
        /// </summary>
        private readonly RViewNode m_viewsNode;
        private readonly RViewNode m_sheetsNode;
        private readonly RViewNode m_setsNode;

        public RViewNodeMgr()
        {
            PHView names = PHStarterEntry.ViewResString;
            // Roots carry a null Tag, so their SelectedView is null and they show their plain
            // text.
            m_viewsNode = new RViewNode(names.Views, null);
            m_sheetsNode = new RViewNode(names.Sheets, null);
            m_setsNode = new RViewNode(names.Sets, null);
        }

        public RViewNode ViewsNode
        {
            get { return m_viewsNode; }
        }

        public RViewNode SheetsNode
        {
            get { return m_sheetsNode; }
        }

        public RViewNode SetsNode
        {
            get { return m_setsNode; }
        }

        public void Initialize(List<ViewSheetInfo> viewSheets)
        {
            foreach (ViewSheetInfo info in viewSheets)
            {
                RViewNode node = new RViewNode(info.ViewItem);
                // Set membership is checked first, so a sheet in a set appears under that set and
                // not under the sheets root.
                if (info.BelongSet != null)
                {
                    GetGroup(m_setsNode, info.BelongSet.Name, info.BelongSet).Nodes.Add(node);
                }
                else if (info.ViewItem is ViewSheet)
                {
                    m_sheetsNode.Nodes.Add(node);
                }
                else
                {
                    string group = PHStarterEntry.ViewResString.ViewGroup(info.ViewItem);
                    // The label is both text and tag, and strings compare by value, so all views
                    // with the same label share one group node.
                    GetGroup(m_viewsNode, group, group).Nodes.Add(node);
                }
            }
        }

        /// <summary>
        /// Drops what a failed Initialize has built.
        /// </summary>
        public void StopInit()
        {
            // Only the children are removed; the three root nodes stay, so references to them held
            // elsewhere remain valid.
            m_viewsNode.Nodes.Clear();
            m_sheetsNode.Nodes.Clear();
            m_setsNode.Nodes.Clear();
        }

        private static RViewNode GetGroup(RViewNode root, string text, object tag)
        {
            foreach (RViewNode node in root.Nodes)
            {
                // The static Equals accepts a null Tag; each call scans the root's children
                // linearly.
                if (Equals(node.Tag, tag))
                    return node;
            }

            RViewNode group = new RViewNode(text, tag);
            root.Nodes.Add(group);
            return group;
        }
    }
}
