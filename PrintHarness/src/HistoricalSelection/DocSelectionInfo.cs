/*
 * Data holder tying a document id string to the SelectedViewInfo entries chosen for it.
 * HistoricalSelectionInfo keeps these objects in most-recent-first order and finds them by that
 * id.
 */
using System.Collections.Generic;

namespace Revit.PrintHarness.HistoricalSelection
{
    public class DocSelectionInfo 
    {
        private string m_docProjectInfoId;
        /// <summary>
        /// Starts as an empty list, so the parameterless and one-argument constructors give a
        /// non-null SelectedViews.
        /// </summary>
        private List<SelectedViewInfo> m_selectedViews = new List<SelectedViewInfo>();

        public string DocProjectInfoId
        {
            get { return m_docProjectInfoId; }
            set { m_docProjectInfoId = value; }
        }

        public List<SelectedViewInfo> SelectedViews
        {
            get { return m_selectedViews; }
            set { m_selectedViews = value; }
        }

        public DocSelectionInfo()
        {
        }

        public DocSelectionInfo(string docProjInfoId)
        {
            m_docProjectInfoId = docProjInfoId;
        }

        public DocSelectionInfo(string docProjInfoId, List<SelectedViewInfo> selectedViews)
        {
            m_docProjectInfoId = docProjInfoId;
            // The caller's list object itself is stored, so later changes the caller makes to that
            // list show up here.
            m_selectedViews = selectedViews;
        }
    }
}
