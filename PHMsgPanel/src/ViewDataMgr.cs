namespace Revit.PrintHarness
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using Revit.PrintHarness.PHUtility;

    /// <summary>
    /// How far a view has come: its host's steps, then its print job's spooler state.
    /// </summary>
    [Flags]
    public enum ItemStatus
    {
        None = 0,
        Printing = 0x1,
        InSpool = 0x2,
        Paused = 0x4,
        Offline = 0x8,
        PaperOut = 0x10,
        Deleting = 0x20,
        Deleted = 0x40,
        PrintJobCompleted = 0x80,
        StoppingPrintJob = 0x100,
        WaitForHandleError = 0x200,
        CanceledByPrintJobStatus = 0x400,
    }

    /// <summary>
    /// One view of the print list.
    /// </summary>
    public class ViewData
    {
        public string m_name;
        public string m_uniqueId;
        public ItemStatus m_status = ItemStatus.None;
        public int m_jobId = -1;
        /// <summary>
        /// Why the view failed, or null.
        /// </summary>
        public string m_error;

        public ViewData(string name, string uniqueId)
        {
            m_name = name;
            m_uniqueId = uniqueId;
        }
    }

    /// <summary>
    /// The views of the print list in their order: the one handed out last to the host is the
    /// current view.
    /// </summary>
    public class ViewDataMgr
    {
        private const ItemStatus FinalStatus = ItemStatus.PrintJobCompleted | ItemStatus.Deleted | ItemStatus.CanceledByPrintJobStatus;
        private const ItemStatus ErrorStatus = ItemStatus.Deleted | ItemStatus.CanceledByPrintJobStatus;

        private readonly List<ViewData> m_views;
        private int m_currentViewIndex;
        private int m_handedOutCount;

        public ViewDataMgr(List<ViewInfo> views)
        {
            m_views = views.OrderBy(view => view.Order).Select(view => new ViewData(view.Name, view.UniqueId)).ToList();
        }

        public int ViewsCount
        {
            get { return m_views.Count; }
        }

        public int CurrentViewIndex
        {
            get { return m_currentViewIndex; }
        }

        public ViewData CurrentView
        {
            get { return m_views[m_currentViewIndex]; }
        }

        public ItemStatus CurrentViewStatus
        {
            get { return CurrentView.m_status; }
            set { CurrentView.m_status = value; }
        }

        public int CurrentViewJobId
        {
            get { return CurrentView.m_jobId; }
            set { CurrentView.m_jobId = value; }
        }

        public int FinishedViewCount
        {
            get { return m_views.Count(IsFinished); }
        }

        /// <summary>
        /// True until a view has been handed out, then once the current view is finished.
        /// </summary>
        public bool IsCurrentViewDone
        {
            get { return m_handedOutCount == 0 || IsFinished(CurrentView); }
        }

        public ListViewItem[] ListViewItems
        {
            get
            {
                bool isError;
                return m_views.Select((view, i) => new ListViewItem(new string[] { view.m_name, GetViewStatusMsg(i, out isError) })).ToArray();
            }
        }

        public bool HasUnprinted()
        {
            return m_views.Any(view => !IsFinished(view));
        }

        public List<ViewData> GetErrorViews()
        {
            return m_views.Where(IsError).ToList();
        }

        /// <summary>
        /// The view's error, else the text of its most advanced state.
        /// </summary>
        public string GetViewStatusMsg(int index, out bool isError)
        {
            ViewData view = m_views[index];
            isError = IsError(view);
            if (view.m_error != null)
                return view.m_error;

            ItemStatus status = ItemStatus.CanceledByPrintJobStatus;
            while (status != ItemStatus.None && (view.m_status & status) == 0)
                status = (ItemStatus)((int)status >> 1);
            return PHMsgPanelResource.ResourceManager.GetString("Status" + status, PHMsgPanelResource.Culture);
        }

        /// <summary>
        /// Makes the next view current and gives its unique id, or null when none is left.
        /// </summary>
        public string NextView()
        {
            if (m_handedOutCount == m_views.Count)
                return null;

            m_currentViewIndex = m_handedOutCount++;
            return CurrentView.m_uniqueId;
        }

        public void SetCurrentViewError(string error)
        {
            CurrentView.m_error = error;
        }

        private static bool IsFinished(ViewData view)
        {
            return view.m_error != null || (view.m_status & FinalStatus) != 0;
        }

        private static bool IsError(ViewData view)
        {
            return view.m_error != null || (view.m_status & ErrorStatus) != 0;
        }
    }
}
