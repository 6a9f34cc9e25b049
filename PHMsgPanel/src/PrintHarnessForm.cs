/*
 * Shows the live status window for a batch print run: one list row per view, a progress bar, a
 * status bar line, and a tray icon that takes over while the window is hidden. Worker code reports
 * progress through the public update methods, which can be called from any thread. When called off
 * the UI thread they use Invoke, which blocks until the private overloads have run on the UI
 * thread. Closing the window with views still unprinted asks for confirmation before the
 * controller is closed. Once nothing is left unprinted, the window returns from the tray, its
 * buttons are relabelled for closing, and it beeps.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;
using Revit.PrintHarness.PHUtility;
using Microsoft.Win32;
using System.IO;

namespace Revit.PrintHarness
{
    public partial class PrintHarnessForm : Form
    {
        /// <summary>
        /// Delegate signatures match the private overloads so that Invoke can re-enter them on the
        /// UI thread.
        /// </summary>
        private delegate void PrintInfoUpdated(PrintHarnessForm sender, string infor);
        private delegate void PrintStepUpdated(PrintHarnessForm sender);

        /// <summary>
        /// Supplies the view count, the finished count, the current index, per-view status messages
        /// and the initial list rows; list row i is assumed to be view i.
        /// </summary>
        private ViewDataMgr         m_viewMgr;
        private PHController        m_controller;
        private Process             m_logViewProcess;

        /// <summary>
        /// InitializeComponent must run first, because InitializePrintJobs writes to the controls
        /// it creates.
        /// </summary>
        public PrintHarnessForm(ViewDataMgr viewMgr, PHController controller)
        {
            InitializeComponent();
            m_viewMgr = viewMgr;
            m_controller = controller;
            InitializePrintJobs();
        }

        /// <summary>
        /// Returns the displayed text, which carries the leading space padding added by
        /// CompactString and may be shortened with an ellipsis; the full message is kept in the
        /// status bar's Tag instead.
        /// </summary>
        public string StatusUIInfo
        {
            get
            {
                return statusBarCoreStatus.Text;
            }
        }

        /// <summary>
        /// The delegate binds to the private UpdateStep(PrintHarnessForm) overload, not to this
        /// method.
        /// </summary>
        public void UpdateStep()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new PrintStepUpdated(UpdateStep), new Object[] {this});
                return;
            }
            UpdateStep(this);
        }

        /// <summary>
        /// Refreshes the status text of the current list row and the row before it.
        /// </summary>
        public void UpdateStatusInfo()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EventHandler(this.UpdateListView), new Object[] {this, EventArgs.Empty});
                return;
            }
            this.UpdateListView(this, EventArgs.Empty);
        }

        public void UpdateFormInfo(string info)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new PrintInfoUpdated(UpdateFormInfo), new Object[] {this, info});
                return;
            }
            UpdateFormInfo(this, info);
        }

        /// <summary>
        /// Confirmation is asked only when no error has been flagged and views remain unprinted;
        /// answering No cancels the close and returns before the controller is touched.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
          try
          {
            if (!PrintHarness.IsError && m_viewMgr.HasUnprinted())
            {
                Trace.WriteLine(PHMsgPanelResource.PrintJobTryToAbort);
                DialogResult dlgRslt = PHUtility.PHMessageBox.ShowWarning(
                    PHMsgPanelResource.CloseMessage, MessageBoxButtons.YesNo);

                if (DialogResult.No == dlgRslt)
                {
                    e.Cancel = true;
                    Trace.WriteLine(PHMsgPanelResource.PrintJobAbortCancelled);
                    return;
                }
                Trace.WriteLine(PHMsgPanelResource.PrintJobAborted);
            }

            // The tray icon is hidden so it does not linger after the form is gone; any exception
            // here is swallowed and the close goes ahead.
            base.OnClosing(e);
            notifyIcon.Visible = false;
            m_controller.Close(true);
          }
          catch
          {
          }
        }

        /// <summary>
        /// Closing goes through OnClosing, so the unprinted-views confirmation still applies.
        /// </summary>
        private void btnAbortPrint_Click(object sender, EventArgs e)
        {
            // Close the form, which closes the application.
            this.Close();
        }

        /// <summary>
        /// Hides the window and leaves only the tray icon.
        /// </summary>
        private void btnHide_Click(object sender, EventArgs e)
        {
            ShowMainForm(false);
        }

        /// <summary>
        /// Tries the program registered for the HTTP open command first, then falls back to opening
        /// the file with its associated program through ContextHelp.Open.
        /// </summary>
        private void btnViewLog_Click(object sender, EventArgs e)
        {
            string logFileName = m_controller.Logger.FullLogFileName;

            if (!File.Exists(logFileName))
            {
                PHUtility.PHMessageBox.ShowWarning(
                    string.Format(PHMsgPanelResource.LogFileNotFound, logFileName));
                return;
            }

            // open with the program registered for HTTP
            try
            {
                // A missing key leaves regKey null, and the resulting exception is caught, so the
                // fallback below runs.
                RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(
                    "HTTP\\shell\\open\\command", RegistryKeyPermissionCheck.ReadSubTree);
                string strOpen = regKey.GetValue(null) as string;
                if (!string.IsNullOrEmpty(strOpen))
                {
                    // Takes the first quote-delimited token as the executable path; for a value
                    // such as "C:\b\x.exe" "%1" this gives C:\b\x.exe. An unquoted command keeps
                    // its arguments, fails the File.Exists test and falls through to the fallback.
                    strOpen = strOpen.Split(new char[] { '\"' }, StringSplitOptions.RemoveEmptyEntries)[0].Trim();
                }
                regKey.Close();
                if (File.Exists(strOpen))
                {
                    Process.Start(strOpen, "\"" + logFileName + "\"");
                    return;
                }
            }
            catch (System.Exception)
            {
            }

            // if that fails, start the associated process
            try
            {
                // Reached whenever the registered HTTP program is missing or could not be started.
                m_logViewProcess = ContextHelp.Open(logFileName);
            }
            catch (System.Exception)
            {
                PHUtility.PHMessageBox.ShowError(
                    string.Format(PHMsgPanelResource.StartViewLogProcessError, logFileName));
            }
        }

        private void notifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ShowMainForm(true);
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            // Same help topic as the F1 handler below.
            ContextHelp.ShowContextualHelp("HID_BP_STATUS");
        }

        private void PrintHarnessForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ContextHelp.ShowContextualHelp("HID_BP_STATUS");
        }

        private void toolStripMenuItemOpen_Click(object sender, EventArgs e)
        {
            ShowMainForm(true);
        }

        /// <summary>
        /// Same path as the abort button, including the confirmation in OnClosing.
        /// </summary>
        private void toolStripMenuItemAbort_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Shows the full view name of the row under the pointer as a tooltip, but only when it is
        /// wider than the name column.
        /// </summary>
        private void listViewStatus_MouseMove(object sender, MouseEventArgs e)
        {
            ListViewItem lvItem = listViewStatus.GetItemAt(e.X, e.Y);

            if (null == lvItem)
            {
                return;
            }

            ListViewItem.ListViewSubItem subItemName = lvItem.SubItems[0];
            string strToolTip = subItemName.Text;
            string strOld = toolTipStatus.GetToolTip(listViewStatus);

            using (Graphics g = listViewStatus.CreateGraphics())
            {
                Size szText = g.MeasureString(strToolTip, listViewStatus.Font).ToSize();
                if (columnHeaderName.Width < szText.Width)
                {
                    // The tooltip is reset only when the text changes or the tooltip is inactive,
                    // so moving within one row does not re-set it on every mouse move.
                    if (strOld != strToolTip || !toolTipStatus.Active)
                    {
                        toolTipStatus.Active = true;
                        toolTipStatus.SetToolTip(listViewStatus, strToolTip);
                    }
                }
                else
                if (strOld != strToolTip)
                {
                    // This tooltip is shared with the status bar, so deactivating it here also
                    // hides the status bar tooltip.
                    toolTipStatus.Active = false;
                }
            }
        }

        /// <summary>
        /// The tray icon is visible exactly when the form is hidden.
        /// </summary>
        private void ShowMainForm(bool shown)
        {
            notifyIcon.Visible = !shown;
            if (shown)
            {
                // When showing, the form is made visible before it is restored and activated; when
                // hiding, it is minimized before it is hidden.
                this.Visible = shown;
                this.WindowState = FormWindowState.Normal;
                this.Activate();
            }
            else
            {
                this.WindowState = FormWindowState.Minimized;
                this.Visible = shown;
            }
        }

        private void UpdateStep(PrintHarnessForm form)
        {
            if (form.InvokeRequired)
            {
                form.Invoke(new PrintStepUpdated(UpdateStep), new Object[] { form });
                return;
            }
            try
            {
                // The bar's Maximum is the view count, so the finished count maps straight to
                // progress. An out-of-range value throws, the exception is swallowed, and the tray
                // text is then left stale.
                progressBarPrintStatus.Value = m_viewMgr.FinishedViewCount;
                UpdateNotifyIconText();
            }
            catch (System.Exception)
            {
            }
        }

        private void UpdateFormInfo(PrintHarnessForm form, string infor)
        {
            if (form.InvokeRequired)
            {
                form.Invoke(new PrintInfoUpdated(UpdateFormInfo), new Object[] { form, infor });
                return;
            }
            try
            {
                // The padded and compacted text is displayed, while Tag keeps the full message for
                // measuring and for the tooltip.
                statusBarCoreStatus.Text = CompactString(infor);
                statusBarCoreStatus.Tag = infor;

                using (Graphics g = statusBarCoreStatus.CreateGraphics())
                {
                    Size szText = g.MeasureString(statusBarCoreStatus.Tag.ToString(), statusBarCoreStatus.Font).ToSize();
                    // The full text is compared with the list view's width, because that is
                    // roughly the span the status text is given.
                    if (listViewStatus.Width < szText.Width)
                    {
                        toolTipStatus.Active = true;
                        toolTipStatus.SetToolTip(statusBarCoreStatus, statusBarCoreStatus.Tag.ToString());
                    }
                    else
                    {
                        toolTipStatus.Active = false;
                    }
                }

                // When nothing is left unprinted, the run is over: the abort controls become
                // close/exit, the text turns red only when the message equals the
                // finished-with-error text, and the window is brought back.
                if (!m_viewMgr.HasUnprinted())
                {
                    btnAbortPrint.Text = PHMsgPanelResource.btnCloseText;
                    toolStripMenuItemAbort.Text = PHMsgPanelResource.menuStripExitText;
                    if (PHMsgPanelResource.PrintFinishedWithError == infor)
                    {
                        statusBarCoreStatus.ForeColor = Color.Red;
                    }
                    ShowMainForm(true);
                    WindowsNative.MessageBeep(0x00000000);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Left-pads the message with spaces so that it lines up with the list view's left edge,
        /// then shortens it with an ellipsis to end at the list's right edge. On any exception it
        /// returns the message unchanged.
        /// </summary>
        private string CompactString(string info)
        {
            try
            {
                // TextRenderer with ModifyString rewrites the string passed to it, so it works on
                // a copy and the caller's string stays intact for Tag.
                string entireInfo = string.Copy(info);
                string padding = string.Empty;

                int align = listViewStatus.Left - statusBarCoreStatus.Left;

                StringFormat strFormat = new StringFormat();
                // Without MeasureTrailingSpaces, a string of spaces measures as zero width and the
                // loop below would never end.
                strFormat.FormatFlags = StringFormatFlags.MeasureTrailingSpaces;
                int width = 0;
                int previousWidth = width;

                // Spaces are added one at a time until their measured width reaches align;
                // previousWidth keeps the width before the last space.
                while (width < align)
                {
                    padding += " ";
                    previousWidth = width;
                    using (Graphics g = statusBarCoreStatus.CreateGraphics())
                        width = g.MeasureString(padding, statusBarCoreStatus.Font, 0, strFormat).ToSize().Width;
                }

                // Keeps whichever space count lands closer to align, with ties keeping the longer
                // one. With 4 px spaces and align 9, the widths run 4, 8, 12; since 9-8=1 is less
                // than 12-9=3, two spaces are kept. With align 0 or less, no padding is added.
                if (align - previousWidth < width - align && string.Empty != padding)
                {
                    padding = padding.Substring(0, padding.Length - 1);
                    width = previousWidth;
                }

                int textLeft = statusBarCoreStatus.Left + width;
                // The available width runs from where the text starts to the list's right edge.
                int textWidth = listViewStatus.Right - textLeft;

                TextRenderer.MeasureText(entireInfo, statusBarCoreStatus.Font, new Size(textWidth, 0),
                    TextFormatFlags.EndEllipsis | TextFormatFlags.ModifyString | TextFormatFlags.PathEllipsis);

                return padding + entireInfo;
            }
            catch (System.Exception)
            {
                return info;
            }
        }

        /// <summary>
        /// Updates rows from max(0, current-1) up to the current index. For example, current index
        /// 5 refreshes rows 4 and 5, and current index 0 refreshes only row 0. This catches a
        /// previous view that finished between updates.
        /// </summary>
        private void UpdateListView(Object sender, EventArgs e)
        {
            PrintHarnessForm form = sender as PrintHarnessForm;

            if (form == null)
            {
                return;
            }

            if (form.InvokeRequired)
            {
                form.Invoke(new EventHandler(this.UpdateListView), new Object[] { form });
                return;
            }
            try
            {
                //  Sometimes the last view printing is so fast thta the following line(" if (listViewItem.SubItems.Count != 2){return;}")is got to execute
                // before it's subItem's text is not set.
                int idx = (1 > m_viewMgr.CurrentViewIndex) ? 0 : (m_viewMgr.CurrentViewIndex - 1);
                for (int i = idx; i <= m_viewMgr.CurrentViewIndex; i++)
                {
                    ListViewItem listViewItem = form.listViewStatus.Items[i];
                    // A row without exactly a name and a status subitem ends the whole update.
                    if (listViewItem.SubItems.Count != 2)
                    {
                        return;
                    }
                    ListViewItem.ListViewSubItem subItemStatus = listViewItem.SubItems[1];
                    bool isError;
                    subItemStatus.Text = m_viewMgr.GetViewStatusMsg(i, out isError);
                    if (i == m_viewMgr.CurrentViewIndex)
                    {
                        // Only the current view's status is written to the trace, so a re-read of
                        // the previous row is not logged twice.
                        Trace.WriteLine(m_viewMgr.CurrentView.m_name + ": " + subItemStatus.Text, LogCategory.Info);
                    }

                    if (isError)
                    {
                        // Subitem colours are ignored while the item style applies to its
                        // subitems, so this must be off before the red colour can show.
                        if (listViewItem.UseItemStyleForSubItems)
                        {
                            listViewItem.UseItemStyleForSubItems = false;
                        }
                        subItemStatus.ForeColor = Color.Red;
                    }
                    else
                    {
                        subItemStatus.ForeColor = SystemColors.WindowText;
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        private void UpdateNotifyIconText()
        {
            int totalViews = m_viewMgr.ViewsCount;
            int errorViews = m_viewMgr.GetErrorViews().Count;

            int finishedViews = m_viewMgr.FinishedViewCount;
            // The result is truncated, so 3 of 8 views finished gives 37.
            int perComplete = (int)(((float)finishedViews / totalViews) * 100);
            notifyIcon.Text = string.Format(PHMsgPanelResource.NotifyIconTipText, "\n", perComplete, errorViews);
        }

        private void InitializePrintJobs()
        {
            // Maximum matches the view count so that UpdateStep can assign FinishedViewCount
            // directly.
            progressBarPrintStatus.Maximum = m_viewMgr.ViewsCount;
            progressBarPrintStatus.Step = 1;
            UpdateNotifyIconText();
            listViewStatus.Items.Clear();
            // Rows come from the view manager in view-index order, which UpdateListView relies on
            // when it indexes Items by view index.
            listViewStatus.Items.AddRange(m_viewMgr.ListViewItems);
        }
    }
}
