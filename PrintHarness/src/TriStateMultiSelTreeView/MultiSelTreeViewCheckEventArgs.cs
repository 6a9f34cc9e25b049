/*
 * Carries one check-state change from the tri-state tree view: the affected leaf nodes and the
 * resulting state.
 */
using System;
using System.Windows.Forms;

namespace Revit.PrintHarness.TriStateMultiSelTreeView
{
	/// <summary>
	/// Event data for the check state changed event
	/// </summary>
	public class MultiSelTreeViewCheckEventArgs : EventArgs
	{
		/// <summary>
		/// Typed as object because TriStateMultiSelTreeView passes either a List of TreeNode or a
		/// Hashtable keyed by TreeNode here, depending on the new state.
		/// </summary>
		public object CheckedLeaves
		{
            get { return m_CheckedLeaves; }
		}

        public CheckState CheckState
        {
            get { return m_CheckState; }
        }

        public MultiSelTreeViewCheckEventArgs(object nodes, CheckState state)
        {
            m_CheckedLeaves = nodes;
            m_CheckState = state;
        }

        private object m_CheckedLeaves;
        private CheckState m_CheckState;
	}
}
