/*
 * Shows a batch-print dialog for the active Revit document. On load it collects every printable
 * view and sheet, plus the views of each saved view sheet set, builds them into a tri-state tree,
 * and adds a reorderable print list on the second tab. Checking leaves in the tree mirrors them
 * into that list. Print writes the list to a storage file and starts a controller program with
 * that file's path. On every close the list is saved to a per-document history, and Reset restores
 * from that history by matching keys of the form parent tag + "_+_" + view UniqueId. A one-second
 * timer keeps the default-printer label current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Reflection;
using Revit.PrintHarness.PHUtility;
using Revit.PrintHarness.TriStateMultiSelTreeView;
using Revit.PrintHarness.HistoricalSelection;
using View = Autodesk.Revit.DB.View;

namespace Revit.PrintHarness
{
    /// <summary>
    /// This is the main UI of Batch Print
    /// </summary>
    public partial class PrintHarnessUIForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Revit application; its active document supplies the views and print manager, and its
        /// PathName is the history key.
        /// </summary>
        private UIApplication m_app;
        /// <summary>
        /// Polls the default printer. The Tick handler stops it for each check and restarts it only
        /// after a printer is found, so ticks cannot stack while a retry dialog is open.
        /// </summary>
        private System.Windows.Forms.Timer m_defaultPrinterTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Holds the Views, Sheets and Sets root nodes built from the document; the tree shows only
        /// the roots that have children.
        /// </summary>
        private RViewNodeMgr m_rootNodes;
        /// <summary>
        /// Printer name from the caller; it is shown on load and replaced on every successful timer
        /// tick.
        /// </summary>
        private string m_defaultPrinter;
        /// <summary>
        /// Loaded lazily by whichever of closing or Reset needs it first, then shared by both.
        /// </summary>
        HistoricalSelectionInfo m_histSelectionInfo;
        /// <summary>
        /// Built once by FindLastSelectedNodes; null means not searched yet, and later calls return
        /// the cached list unchanged.
        /// </summary>
        List<TreeNode> m_lastSelectedNodes;
        /// <summary>
        /// Set only when the OS lacks marquee support; non-null tells PostInitialize to stop this
        /// bar instead of hiding the stock one.
        /// </summary>
        private PHToolStripProgressBar m_customMarqueeBar;
        /// <summary>
        /// Created in Load and placed on the second tab; holds the checked leaves in print order.
        /// </summary>
        private RViewOrderList rViewOrderListPH;
        /// <summary>
        /// Set when building the nodes throws, which makes AsyncInitializeTreeView report the error
        /// and close the form.
        /// </summary>
        bool m_initializeFailed;

        public PrintHarnessUIForm(UIApplication app, string defaultPrinter)
        {
            // Must run first so the controls and components used below exist.
            InitializeComponent();

            m_app = app;
            m_defaultPrinter = defaultPrinter;

            // 1000 ms, so the first printer check happens about a second after construction.
            m_defaultPrinterTimer.Interval = 1000;
            m_defaultPrinterTimer.Tick += new EventHandler(m_defaultPrinterTimer_Tick);
            m_defaultPrinterTimer.Start();

            // Keeps the order tab from being opened while the print list is empty.
            tabControl.Selecting += new TabControlCancelEventHandler(tabControl_Selecting);
        }

        /// <summary>
        /// This function will be invoked when main UI being loaded.
        /// </summary>
        /// <param name="sender">No referece.</param>
        /// <param name="e">No referece.</param>
        private void PrintHarnessUIForm_Load(object sender, EventArgs e)
        {
            // Create RViewOrderList
            rViewOrderListPH = new RViewOrderList();

            // Arrange UI items.
            tabControl.TabPages[1].Controls.Add(rViewOrderListPH);
            // Fills the whole tab, and DPI scaling matches the form's AutoScaleMode set in the
            // designer.
            rViewOrderListPH.Dock = DockStyle.Fill;
            rViewOrderListPH.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;

            // Make right panel the same as treeViewPH
            rViewOrderListPH.ResetListBox(treeViewPH.Size, treeViewPH.Location);

            // Display default printer
            labelDefaultPrinter.Text = String.Format(PHUIResources.DefaultPrinter, CompactPrinterName(m_defaultPrinter));

            // Save printer name into Tag for displaying tip when needed
            labelDefaultPrinter.Tag = String.Format(PHUIResources.DefaultPrinter, m_defaultPrinter);

            // For Windows2000
            if (!IsOsSupportMarquee())
            {
                // The custom wrapper animates in place of the stock bar, which is hidden and
                // disabled so only one bar is shown.
                m_customMarqueeBar = new PHToolStripProgressBar(toolStripProgressBar);
                toolStripProgressBar.Visible = false;
                toolStripProgressBar.Enabled = false;
                m_customMarqueeBar.Start();
            }

            // The tabs stay disabled, with a waiting message, until PostInitialize re-enables
            // them.
            tabControl.Enabled = false;
            labelSelector.Text = PHUIResources.WaitingRetrievingViews;

            // Get all view and sheet from project document.
            List<ViewSheetInfo> vsCollection = GetAllViewSheetFromDocument(m_app.ActiveUIDocument.Document);
            // Called directly on the UI thread, so when it returns the tree is either filled or
            // the form is closing.
            AsyncInitializeTreeView(vsCollection);

            // The list is still empty here, so Print starts disabled and Cancel is the accept
            // button.
            ValidateButtons();

            btnResetSelection.ToolTipMsg = PHUIResources.TipMsgResetSelection;
        }

        /// <summary>
        /// AyncInitializeTreeView
        /// </summary>
        /// <param name="obj"></param>
        private void AsyncInitializeTreeView(object obj)
        {
            try
            {
                // Created before Initialize so the failure branch below has an object to call
                // StopInit on.
                m_rootNodes = new RViewNodeMgr();

                // The argument is cast with "as", so anything other than a List<ViewSheetInfo>
                // reaches Initialize as null.
                m_rootNodes.Initialize(obj as List<ViewSheetInfo>);
            }
            catch (Exception)
            {
                // The exception itself is discarded; only this flag records the failure.
                m_initializeFailed = true;
            }

            if (m_initializeFailed)
            {
                m_rootNodes.StopInit();

                // After the error box the form closes and returns, so PostInitialize never runs
                // and the tree stays empty.
                PHMessageBox.ShowError(PHUIResources.FatalError);

                this.Close();
                return;
            }

            try
            {
                // When called from another thread, the work is marshalled to the form's thread;
                // Invoke waits until it finishes.
                if (this.InvokeRequired)
                {
                    this.Invoke(new EventHandler(this.PostInitialize));
                }
                else
                {
                    // On the form's own thread it is called directly, with this form as sender,
                    // which PostInitialize casts back to the form.
                    PostInitialize(this, EventArgs.Empty);
                }
            }
            catch (Exception)
            {
                // The form may disposed by user.
            }
        }

        /// <summary>
        /// Fills the tree, caches the previously printed nodes, wires list deletions to button
        /// checks, and swaps the loading progress display for the ready state.
        /// </summary>
        private void PostInitialize(object sender, EventArgs e)
        {
            PrintHarnessUIForm form = sender as PrintHarnessUIForm;
            if (form.InvokeRequired)
            {
                form.Invoke(new EventHandler(PostInitialize));
            }

            form.InitializeViewTree();

            // Only fills the cache; no node is checked until Reset is clicked.
            form.FindLastSelectedNodes();
            // Deleting from the list changes the count, so Print's state and the status text are
            // refreshed.
            form.rViewOrderListPH.OnViewsDeleted += new EventHandler(rViewOrderListPH_OnViewsDeleted);

            if (m_customMarqueeBar != null)
            {
                m_customMarqueeBar.Stop();
            }
            else
            {
                // Stop the progress bar (disable and make it invisible).
                form.toolStripProgressBar.Enabled = false;
                form.toolStripProgressBar.Visible = false;
            }

            // Cleared first; ValidateButtons then writes the selected count, because the stock bar
            // is no longer visible.
            form.toolStripStatusLabel.Text = System.String.Empty;
            form.ValidateButtons();
            form.labelSelector.Text = PHUIResources.SelectItemsToPrint;

            form.tabControl.Enabled = true;
        }

        /// <summary>
        /// Initialize TreeView (addd root nodes into it).
        /// </summary>
        private void InitializeViewTree()
        {
            // Clearing first keeps repeated calls from adding the root nodes twice.
            treeViewPH.Nodes.Clear();

            // Use BeginUpdate and EndUpdate to improve performance.
            treeViewPH.BeginUpdate();

            // Empty categories are left out; the roots that remain appear in the order Views,
            // Sheets, Sets.
            if (m_rootNodes.ViewsNode.Nodes.Count > 0)
            {
                treeViewPH.Nodes.Add(m_rootNodes.ViewsNode);
            }

            if (m_rootNodes.SheetsNode.Nodes.Count > 0)
            {
                treeViewPH.Nodes.Add(m_rootNodes.SheetsNode);
            }

            if (m_rootNodes.SetsNode.Nodes.Count > 0)
            {
                treeViewPH.Nodes.Add(m_rootNodes.SetsNode);
            }

            treeViewPH.EndUpdate();
        }

        /// <summary>
        /// Runs on every close path, including Print and Cancel, so the current list is saved
        /// before the base closing logic.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            SaveSelectionInformation();

            // Stopping the timer keeps a later tick from opening a printer dialog while the form
            // closes.
            m_defaultPrinterTimer.Stop();

            base.OnClosing(e);
        }

        /// <summary>
        /// Saves the list under the document PathName. When the list is empty nothing is written,
        /// so the older history entry for that document stays.
        /// </summary>
        private void SaveSelectionInformation()
        {
            try
            {
                if (rViewOrderListPH.HasItem)
                {
                    List<SelectedViewInfo> newSelectedViews = new List<SelectedViewInfo>();

                    // Each item's key depends on its parent's Tag. Null gives a null tag, a
                    // ViewSheetSet gives the set's UniqueId, and anything else gives
                    // Tag.ToString(). For example, a view "V" in set "S" becomes (V, S) and is
                    // matched later by "S_+_V". These rules match the keys built in
                    // FindLastSelectedNodes.
                    foreach (RViewNode node in rViewOrderListPH.Items)
                    {
                        View view = node.SelectedView;

                        // If the view is null, continue;
                        if (null == view)
                        {
                            // Nodes without a view cannot be keyed and are skipped.
                            continue;
                        }

                        // null means select items are directly from Project View
                        if (null == node.Parent.Tag)
                        {
                            newSelectedViews.Add(new SelectedViewInfo(view.UniqueId, null));
                        }
                        else if (node.Parent.Tag is ViewSheetSet)
                        {
                            newSelectedViews.Add(new SelectedViewInfo(view.UniqueId, (node.Parent.Tag as ViewSheetSet).UniqueId));
                        }
                        else
                        {
                            newSelectedViews.Add(new SelectedViewInfo(view.UniqueId, node.Parent.Tag.ToString()));
                        }
                    }

                    // History may not be loaded yet if Reset was never used in this session.
                    if (null == m_histSelectionInfo)
                    {
                        m_histSelectionInfo = HistoricalSelectionInfo.GetHistoricalSelection();
                    }

                    // Puts this document's selection at the front of the history, then writes the
                    // history out.
                    m_histSelectionInfo.InsertFront(new DocSelectionInfo(m_app.ActiveUIDocument.Document.PathName, newSelectedViews));
                    m_histSelectionInfo.Save();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates the storage file from the list, starts the controller program that sits beside
        /// this assembly with the file's XML path, then closes, which also saves the selection.
        /// </summary>
        private void btnPrint_Click(object sender, EventArgs e)
        {
            try
            {
                if (!rViewOrderListPH.HasItem)
                {
                    return;
                }

                // Obtain the default printer installed.
                string defaultPrinterName = PrintUtility.GetDefaultPrinterName();

                // Make sure having printer driver installed.
                if (string.IsNullOrEmpty(defaultPrinterName))
                {
                    // With no default printer, nothing is started and the form stays open.
                    PHMessageBox.ShowInformation(PHUIResources.DefaultPrinterNotFound, MessageBoxButtons.OK);
                    return;
                }

                Storage phl = rViewOrderListPH.CreatePHL(m_app);

                Assembly currentAssembly = Assembly.GetExecutingAssembly();

                string currentPath = currentAssembly.Location;
                // Keeps the folder part, including the final backslash; a location ending in
                // "\sub\x.dll" gives everything through "\sub\".
                string filePath = currentPath.Substring(0, currentPath.LastIndexOf('\\') + 1);

                string fileName = filePath + PHAppInfo.ControllerFileName;

                // Quotes around the path keep a path with spaces as one argument.
                System.Diagnostics.Process.Start(fileName, " \"" + phl.XMLFilePath + "\"");

                Close();
            }
            catch (Exception ea)
            {
                // Any failure is shown as an error, and the form stays open so the user can retry.
                PHMessageBox.ShowError(ea.Message, MessageBoxButtons.OK);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // The designer also makes this the CancelButton, so Escape reaches this handler.
            this.Close();
        }

        /// <summary>
        /// Show up context-sensitive help.
        /// </summary>
        /// <param name="sender">No referece.</param>
        /// <param name="e">No referece.</param>
        private void btnHelp_Click(object sender, EventArgs e)
        {
            // Same topic as the F1 handler below, so the button and the key give identical help.
            ContextHelp.ShowContextualHelp("HID_BP_SELECT");
        }

        /// <summary>
        /// Show up context-sensitive help.
        /// </summary>
        /// <param name="sender">No referece.</param>
        /// <param name="hlpevent">No referece.</param>
        private void PrintHarnessUIForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ContextHelp.ShowContextualHelp("HID_BP_SELECT");
        }

        /// <summary>
        /// Callback function of treeViewPH.OnMultiCheckStateChanged event.
        /// Sync up PHViewListBox with changes of treeViewPH.
        /// </summary>
        /// <param name="sender">No referece.</param>
        /// <param name="e">No referece.</param>
        private void treeViewPH_OnMultiCheckStateChanged(object sender, MultiSelTreeViewCheckEventArgs e)
        {
            // The wait cursor covers the list update, which may add or remove many leaves.
            this.Cursor = Cursors.WaitCursor;
            // Only Checked adds leaves; any other state removes them from the list.
            bool isChecked = e.CheckState == TriStateMultiSelTreeView.CheckState.Checked;
            rViewOrderListPH.UpdateItems(e.CheckedLeaves, isChecked);

            ValidateButtons();
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Callback function for PrintHarnessUIForm KeyUp event.
        /// Handle accelaration key pressed.
        /// </summary>
        /// <param name="sender">No referece.</param>
        /// <param name="e">Mouse click event argument.</param>
        private void PrintHarnessUIForm_KeyUp(object sender, KeyEventArgs e)
        {
            // KeyPreview is set in the designer, so the form sees keys first; the shortcuts work
            // only on the order tab (index 1).
            if (1 == this.tabControl.SelectedIndex)
            {
                if (Keys.Delete == e.KeyCode && rViewOrderListPH.HasItem)
                {
                    // The count refresh after a delete arrives through OnViewsDeleted.
                    rViewOrderListPH.DeleteSelectedItems();
                }
                else if (Keys.A == e.KeyCode && e.Control)
                {
                    // Selecting raises no deletion event, so the buttons are checked here.
                    rViewOrderListPH.SelectAll();
                    ValidateButtons();
                }
            }
        }

        //////////////////////////////////////////////////////////////////////

        /// <summary>
        /// This function is the callback of rViewOrderListPH.OnViewsDeleted event.
        /// It validates buttons in this form when rViewOrderListPH.Items.Count changed.
        /// </summary>
        /// <param name="sender">No referece.</param>
        /// <param name="e">No referece.</param>
        void rViewOrderListPH_OnViewsDeleted(object sender, EventArgs e)
        {
            ValidateButtons();
        }

        /// <summary>
        /// ValidateButtons() will enable button btnPrint in case at least one item 
        /// existing in rViewOrderListPH, otherwise disable it and prevent user inoperation.
        /// </summary>
        private void ValidateButtons()
        {
            btnPrint.Enabled = rViewOrderListPH.HasItem;

            // Enter prints when something is listed; otherwise Enter cancels.
            if (btnPrint.Enabled)
            {
                this.AcceptButton = btnPrint;
            }
            else
            {
                this.AcceptButton = btnCancel;
            }

            // print message
            if (!toolStripProgressBar.Visible)
            {
                // Written only while the stock progress bar is hidden, so loading status is not
                // overwritten.
                toolStripStatusLabel.Text = String.Format(PHUIResources.SelectedViewCount, this.rViewOrderListPH.Items.Count);
            }
        }

        //////////////////////////////////////////////////////////////////////

        private void btnResetSelection_Click(object sender, EventArgs e)
        {
            // Clears the list, unchecks empty sets, then re-checks and relists the nodes printed
            // last time for this document.
            this.Cursor = Cursors.WaitCursor;

            try
            {
                rViewOrderListPH.DeleteAllItems();

                // Empty sets have no leaves in the list, so they are unchecked here directly.
                CheckEmptyPrintSetNodes(false);

                // After the first call this returns the cached list, so history is searched only
                // once per form.
                FindLastSelectedNodes();
                if (m_lastSelectedNodes.Count > 0)
                {
                    foreach (RViewNode node in m_lastSelectedNodes)
                    {
                        // Nodes are checked first, then added to the list in history order.
                        node.Check(true);
                    }

                    rViewOrderListPH.UpdateItems(m_lastSelectedNodes, true);
                }
            }
            finally
            {
                // Runs even if a step throws, so the buttons and cursor are always restored.
                ValidateButtons();
                this.Cursor = Cursors.Default; 
            }
        }

        /// <summary>
        /// Checks or unchecks only the sets with no child views; it does nothing if the roots are
        /// not built.
        /// </summary>
        private void CheckEmptyPrintSetNodes(bool check)
        {
            if (null == m_rootNodes || null == m_rootNodes.SetsNode)
            {
                return;
            }

            foreach (RViewNode node in m_rootNodes.SetsNode.Nodes)
            {
                if (node.Nodes.Count == 0)
                {
                    node.Check(check);
                }
            }
        }

        /// <summary>
        /// Find last selected nodes
        /// </summary>
        private void FindLastSelectedNodes()
        {
            if (null == m_lastSelectedNodes)
            {
                m_lastSelectedNodes = new List<TreeNode>();
            }
            else
            {
                return;
            }

            if (null == m_histSelectionInfo)
            {
                m_histSelectionInfo = HistoricalSelectionInfo.GetHistoricalSelection();
            }

            // Looked up by document path; no entry, or an empty entry, leaves the cache empty, so
            // Reset only clears.
            DocSelectionInfo docSelectionInfo = m_histSelectionInfo[m_app.ActiveUIDocument.Document.PathName];
            if (null == docSelectionInfo || docSelectionInfo.SelectedViews.Count == 0)
            {
                return;
            }

            // Save tags of last selected nodes, and index the current nodes in a dictionary
            // keyed by the same kind of tag.
            List<string> lastSelectedTags = new List<string>();
            Dictionary<string, RViewNode> retrieveNodes = new Dictionary<string, RViewNode>();

            foreach (SelectedViewInfo viewInfo in docSelectionInfo.SelectedViews)
            {
                // The key is tag + "_+_" + view id; a null tag concatenates as empty, so a sheet
                // "V" gives "_+_V".
                lastSelectedTags.Add(viewInfo.Tag + "_+_" + viewInfo.ViewId);
            }

            // Sheets and set tags are saved with their own unique id.
            // Views are saved like "ParentName + UniqueId"

            foreach (RViewNode viewNode in m_rootNodes.SheetsNode.Nodes)
            {
                View selectedView = viewNode.SelectedView;
                if (null != selectedView)
                {
                    // Sheets don't have a parent, we save tag directly with UniqueId.
                    retrieveNodes.Add("_+_" + selectedView.UniqueId, viewNode);
                }
            }

            foreach (RViewNode viewParentNode in m_rootNodes.ViewsNode.Nodes)
            {
                foreach (RViewNode viewNode in viewParentNode.Nodes)
                {
                    // Views sit under grouping nodes, and the key uses the group's Tag text as its
                    // prefix.
                    retrieveNodes.Add(viewParentNode.Tag.ToString() + "_+_" + viewNode.SelectedView.UniqueId, viewNode);
                }
            }

            foreach (RViewNode setNode in m_rootNodes.SetsNode.Nodes)
            {
                foreach (RViewNode viewNode in setNode.Nodes)
                {
                    // Set keys begin with the set's UniqueId, matching what
                    // SaveSelectionInformation stores for nodes whose parent Tag is a ViewSheetSet.
                    retrieveNodes.Add((setNode.Tag as ViewSheetSet).UniqueId + "_+_" + viewNode.SelectedView.UniqueId, viewNode);
                }
            }

            // Find the node need to be restored.
            foreach (string tag in lastSelectedTags)
            {
                // Saved keys with no current node, such as removed views, are skipped; the order
                // of the rest follows history.
                if (retrieveNodes.ContainsKey(tag))
                {
                    m_lastSelectedNodes.Add(retrieveNodes[tag]);
                }
            }
        }

        /// <summary>
        /// Pop up waiting window if default printer has not been specified.
        /// </summary>
        /// <param name="sender">No referece.</param>
        /// <param name="e">No referece.</param>
        private void m_defaultPrinterTimer_Tick(object sender, EventArgs e)
        {
            // Stopped so that the modal dialogs below cannot let another tick start the loop
            // again.
            m_defaultPrinterTimer.Stop();

            // Clearing forces at least one query, even when a name is already known.
            m_defaultPrinter = null;

            // Repeats until a name is found; each failure offers Retry or Cancel, and Cancel
            // closes the form with the timer left stopped.
            while (string.IsNullOrEmpty(m_defaultPrinter))
            {
                try
                {
                    m_defaultPrinter = PrintUtility.GetDefaultPrinterName();
                }
                catch (Exception)
                {
                }

                if (string.IsNullOrEmpty(m_defaultPrinter))
                {
                    string msg = PHUIResources.DefaultPrinterNotFound;
                    DialogResult dr = PHMessageBox.ShowError(msg, MessageBoxButtons.RetryCancel);
                    if (DialogResult.Cancel == dr)
                    {
                        this.Close();
                        return;
                    }
                }
            }

            // The label shows the shortened name, while Tag keeps the full text for the tooltip.
            labelDefaultPrinter.Text = String.Format(PHUIResources.DefaultPrinter, CompactPrinterName(m_defaultPrinter));
            labelDefaultPrinter.Tag = String.Format(PHUIResources.DefaultPrinter, m_defaultPrinter);

            // Restarted only after a printer was found.
            m_defaultPrinterTimer.Start();
        }

        //////////////////////////////////////////////////////////////////////

        private string CompactPrinterName(string printer)
        {
            try
            {
                // Measures the format text before its first placeholder; a format with no '{'
                // makes Substring throw, and the catch then returns the name unchanged.
                int idxLeft = PHUIResources.DefaultPrinter.IndexOf('{');
                int width = 0;
                using (Graphics g = labelDefaultPrinter.CreateGraphics())
                {
                    SizeF noNamesize = g.MeasureString(PHUIResources.DefaultPrinter.Substring(0, idxLeft), labelDefaultPrinter.Font);
                    width = noNamesize.ToSize().Width;
                }
                // The name gets the rest of the tab control's width; for example, a width of 400
                // with a 120-pixel prefix leaves 280 pixels.
                width = this.tabControl.Width - width; // reserve space for printer name
                // With ModifyString, MeasureText overwrites the string it is given with the
                // ellipsized text, so it is given a copy and the caller's string stays intact.
                string compactedName = string.Copy(printer);
                TextRenderer.MeasureText(compactedName, labelDefaultPrinter.Font, new System.Drawing.Size(width, 0),
                    TextFormatFlags.ModifyString | TextFormatFlags.EndEllipsis | TextFormatFlags.PathEllipsis);
                return compactedName;
            }
            catch (Exception)
            {
                return printer;
            }
        }

        private void tabControl_Selecting(object sender, TabControlCancelEventArgs e)
        {
            // While SelectedIndex is 1 and the list is empty, the switch is cancelled with a
            // warning.
            if (1 == this.tabControl.SelectedIndex)
            {
                if (!this.rViewOrderListPH.HasItem)
                {
                    PHMessageBox.ShowWarning(PHUIResources.NoViewSelectedTip);
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Shows the full text from Tag as a tooltip only when it is wider than the tab control,
        /// where the label may be cut short; otherwise the tooltip is cleared.
        /// </summary>
        private void labelDefaultPrinter_MouseEnter(object sender, EventArgs e)
        {
            using (Graphics g = labelDefaultPrinter.CreateGraphics())
            {
                string labelText = labelDefaultPrinter.Text;
                if (null != labelDefaultPrinter.Tag)
                {
                    labelText = labelDefaultPrinter.Tag.ToString();
                }

                System.Drawing.Size labelSize = g.MeasureString(labelText, labelDefaultPrinter.Font).ToSize();
                if (this.tabControl.Width < labelSize.Width)
                {
                    toolTip.SetToolTip(labelDefaultPrinter, labelText);
                }
                else
                {
                    toolTip.SetToolTip(labelDefaultPrinter, null);
                }
            }
        }

        /// <summary>
        /// Version 5.0 or any major version below 5 gives false; 5.1 or later gives true.
        /// </summary>
        private bool IsOsSupportMarquee()
        {
            OperatingSystem oi = System.Environment.OSVersion;
            Version v = oi.Version;

            // Tool strip progress bar doesn't run in marquee style on old systems, so
            // check if OS satisfies requirements before initializing.
            if (v.Major < 5 || (v.Major == 5 && v.Minor == 0))
            {
                // Major = 5 && Minor = 0 : Windows 2000
                // Major < 5 : Windows 98 and older.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Collect all printable views and sheets, and the views of each view sheet set.
        /// </summary>
        /// <param name="doc">The project document.</param>
        /// <returns>Information of every view node.</returns>
        private static List<ViewSheetInfo> GetAllViewSheetFromDocument(Document doc)
        {
            List<ViewSheetInfo> vsCollection = new List<ViewSheetInfo>();

            PrintManager printManager = doc.PrintManager;
            // Sets the document's print range to Select as a side effect, before the available
            // views are read.
            printManager.PrintRange = PrintRange.Select;

            // Views and sheets not bound to any set.
            foreach (View view in printManager.ViewSheetSetting.AvailableViews)
            {
                // A null set marks a view or sheet that is not bound to any set.
                vsCollection.Add(new ViewSheetInfo(null, view));
            }

            // Views of each saved view sheet set.
            foreach (ViewSheetSet viewSet in new FilteredElementCollector(doc).OfClass(typeof(ViewSheetSet)).Cast<ViewSheetSet>())
            {
                // Skips a set whose Id is -1, Revit's invalid element id; a view in several sets
                // is added once per set as well as once above.
                if (-1 != viewSet.Id.IntegerValue)
                {
                    foreach (View view in viewSet.Views)
                    {
                        vsCollection.Add(new ViewSheetInfo(viewSet, view));
                    }
                }
            }

            return vsCollection;
        }
    }

    #region ViewSheetInfo class
    /// <summary>
    /// Represents information of each view node
    /// </summary>
    public class ViewSheetInfo
    {
        /// <summary>
        /// Pairs a view with its owning set, or null when unbound; both values are fixed at
        /// construction.
        /// </summary>
        ViewSheetSet m_belongSet;
        View m_ViewItem;
        public ViewSheetSet BelongSet { get { return m_belongSet; } }
        public View ViewItem { get { return m_ViewItem; } }

        public ViewSheetInfo(ViewSheetSet theSet, View theView)
        {
            m_belongSet = theSet;
            m_ViewItem = theView;
        }
    }
    #endregion
}
