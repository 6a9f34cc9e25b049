/*
 * Plain data holder pairing a view id string with an optional tag string; the parameterless
 * constructor leaves both null and the others set one or both.
 */
namespace Revit.PrintHarness.HistoricalSelection
{
    public class SelectedViewInfo
    {
        private string m_viewId;
        private string m_tag;

        public string ViewId
        {
            get { return m_viewId; }
            set { m_viewId = value; }
        }
        public string Tag
        {
            get { return m_tag; }
            set { m_tag = value; }
        }

        public SelectedViewInfo()
        {
        }

        public SelectedViewInfo(string viewId)
        {
            m_viewId = viewId;
        }

        public SelectedViewInfo(string viewId, string tag)
        {
            m_viewId = viewId;
            m_tag = tag;
        }
    }
}
