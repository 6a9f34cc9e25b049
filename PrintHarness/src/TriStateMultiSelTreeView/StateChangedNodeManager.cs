using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace Revit.PrintHarness.TriStateMultiSelTreeView
{
    /// <summary>
    /// Collects the leaf nodes touched by one check action, in order and without duplicates.
    /// </summary>
    class StateChangedNodeManager
    {
        public Hashtable DictStateChangeLeafNodes
        {
            get { return m_dictStateChangeLeafNodes; }
        }

        public List<TreeNode> ListStateChangedLeafNodes
        {
            get { return m_listStateChangedLeafNodes; }
        }

        public StateChangedNodeManager()
        {

        }

        public void Clear()
        {
            m_listStateChangedLeafNodes.Clear();
            m_dictStateChangeLeafNodes.Clear();
        }

        /// <summary>
        /// Records only nodes whose Tag is a Revit View; returns false for null, non-view or
        /// already recorded nodes.
        /// </summary>
        public bool Add(TreeNode node)
        {
            if (node == null || node.Tag == null)
                return false;

            if (!(node.Tag is Autodesk.Revit.DB.View))
                return false;

            // The hashtable gives the duplicate check, so the list and table always hold the same
            // nodes.
            if ( m_dictStateChangeLeafNodes.ContainsKey(node) )
                return false;

            m_dictStateChangeLeafNodes.Add(node, true);
            m_listStateChangedLeafNodes.Add(node);

            return true;
        }

        // store node whose state has changed and in leaf level
        private List<TreeNode> m_listStateChangedLeafNodes = new List<TreeNode>();

        // store node whose state has changed and in leaf level as key and the weight as value
        private Hashtable m_dictStateChangeLeafNodes = new Hashtable();

    }
}
