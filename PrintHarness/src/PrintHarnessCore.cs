/*
 * Runs one print session inside Revit for an outside controller that it talks to through
 * PipeClient. The constructor reports Initialized and starts a thread that ends this process if
 * the parent exits. It then asks for the project path and opens the file while a thread-pool timer
 * dismisses or reports prompts. PrintViews repeatedly waits for CanContinue, fetches the next view
 * id and prints that view inside a rolled-back transaction; during printing a Forms timer fills in
 * and confirms any save-file dialog. Dialogs are handled both through Revit's DialogBoxShowing
 * event and through Win32 window searches on helper threads, matching prompts against localized
 * text. Most failures are posted to the controller as fatal or job errors rather than thrown.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;


namespace Revit.PrintHarness
{
    /// <summary>
    /// Provide service to apis and load progress.
    /// </summary>
    public class PrintHarnessCore
    {
        /// <summary>
        /// Attempt count passed to the PHCloseDialog window-search helpers.
        /// </summary>
        private const int TryDialogNo = 10;
        /// <summary>
        /// Win32 WM_COMMAND; sent with wParam 1 (IDOK) to confirm a found save dialog.
        /// </summary>
        private const int WM_COMMAND = 0x0111;
        private Document m_doc;
        private PipeClient m_pipeClient;
        private Revit.PrintHarness.PHUtility.LocalizationUtilities m_localization;
        /// <summary>
        /// A Windows Forms timer only ticks while a message loop runs on this thread, such as the
        /// one a modal save dialog runs during view.Print.
        /// </summary>
        private System.Windows.Forms.Timer m_closeSaveFileDlgTimer;

        /// <summary>
        /// Constructor for Print Harness implemented by command mode.
        /// </summary>
        /// <param name="commandData">Enter command data object.</param>
        public PrintHarnessCore(ExternalCommandData commandData)
            : this(commandData.Application)
        {
        }

        /// <summary>
        /// This Revit process's id; it scopes every dialog search and is used to look up the parent
        /// process.
        /// </summary>
        private int m_currentId = System.Diagnostics.Process.GetCurrentProcess().Id;

        /// <summary>
        /// Constructor for Print Harness implemented by modaless dialog.
        /// </summary>
        /// <param name="uiApp">Revit UIApplication object.</param>
        public PrintHarnessCore(UIApplication uiApp)
        {
            // If the pipe cannot be created or the first status cannot be sent, nothing can go on:
            // an error box is shown and both the parent process and this process are killed.
            try
            {
                m_closeSaveFileDlgTimer = new System.Windows.Forms.Timer();
                m_closeSaveFileDlgTimer.Interval = 500;
                m_closeSaveFileDlgTimer.Tick += new EventHandler(m_closeSaveFileDlgTimer_Tick);
                m_pipeClient = new PipeClient();
                m_pipeClient.UpdateStatusToPHL(Revit.PrintHarness.PHUtility.PostMessage.Initialized);
            }
            catch
            {
                Revit.PrintHarness.PHUtility.PHMessageBox.ShowError(PHUIResources.FatalError);
                Process parent = Process.GetProcessById(Revit.PrintHarness.PHUtility.PrintUtility.GetParentProcessId(m_currentId));
                if (parent != null && !parent.HasExited)
                {
                    parent.Kill();
                }
                Trace.WriteLine(PHUIResources.FailedToCreatePipeAndSendFirstMsg);
                Process.GetCurrentProcess().Kill();
            }

            // evaluate the file path and open the project file
            uiApp.DialogBoxShowing += new EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs>(Application_DialogBoxShowing);

            string filePath = string.Empty;

            try
            {
                m_localization = new Revit.PrintHarness.PHUtility.LocalizationUtilities();
                m_localization.CultureIsSupported.ToString();
                // The watcher starts before the file path is requested, so a parent that dies at
                // any later point still ends this process.
                CheckPHIsAlive();
                filePath = m_pipeClient.GetRevitProjectFileFromPHL();
                if(string.IsNullOrEmpty(filePath))
                {
                    // An empty path is posted as fatal like any pipe failure. The constructor
                    // still continues, so the open below gets the empty path and its failure is
                    // posted too.
                    throw new InvalidOperationException("The project name can't be retrieved.");
                }
            }
            catch (Exception)
            {
                m_pipeClient.PostFatalErrorInfor(PHUIResources.FatalError);
            }

            // Opening a file blocks this thread with possible modal prompts, so a thread-pool timer
            // polls every 2 seconds to dismiss or report them until opening ends.
            System.Timers.Timer processErrorPromptTimer = new System.Timers.Timer();
            try
            {
                processErrorPromptTimer.Interval = 2000;
                processErrorPromptTimer.Elapsed += new System.Timers.ElapsedEventHandler(ProcessErrorDialogDuringOpenFile);
                processErrorPromptTimer.Start();

                // This call blocks until opening ends; meanwhile ProcessErrorDialogDuringOpenFile
                // runs on the thread-pool timer.
                m_doc = uiApp.Application.OpenDocumentFile(filePath);

                if (m_doc == null)
                {
                    throw new InvalidOperationException("Open document through API error.");
                }
                // The timer is stopped here only on success; on failure, disposing it in finally
                // stops it.
                processErrorPromptTimer.Stop();
            }
            catch (Exception)
            {
                // The resource text receives a new line at its first placeholder.
                string message = string.Format(PHUIResources.FailedToOpenFile, System.Environment.NewLine);
                m_pipeClient.PostFatalErrorInfor(message);
            }
            finally
            {
                processErrorPromptTimer.Dispose();
            }
        }

        /// <summary>
        /// Each tick makes one search for a dialog of this process. If its child windows look like
        /// a save-file dialog, it writes a fixed text into the control with id 0x480 (or 0x47c when
        /// that is absent) and sends IDOK, so the print-to-file continues without user input.
        /// </summary>
        private void m_closeSaveFileDlgTimer_Tick(object sender, EventArgs e)
        {
            IntPtr foundMessageBoxParent = Revit.PrintHarness.PHUtility.PHCloseDialog.FindWantedWin32Dialog(m_currentId, 1);

            if (IntPtr.Zero != foundMessageBoxParent && IsSaveFileDialog(foundMessageBoxParent))
            {
                IntPtr textboxHandle = Revit.PrintHarness.PHUtility.WindowsNative.GetDlgItem(foundMessageBoxParent, 0x480);
                if (IntPtr.Zero == textboxHandle)
                {
                    textboxHandle = Revit.PrintHarness.PHUtility.WindowsNative.GetDlgItem(foundMessageBoxParent, 0x47c);
                }

                StringBuilder sb = new StringBuilder(16);
                Revit.PrintHarness.PHUtility.WindowsNative.GetClassName(textboxHandle, sb, sb.Capacity);
                Revit.PrintHarness.PHUtility.WindowsNative.SetWindowText(textboxHandle, "67F9B225-A63C-48a4-B46C-34B9A5968383");

                Revit.PrintHarness.PHUtility.WindowsNative.SendMessage(foundMessageBoxParent, WM_COMMAND, new IntPtr(1), IntPtr.Zero);
            }
        }

        /// <summary>
        /// Runs every 2 seconds on a thread-pool thread while the file opens. The checks run in
        /// order: a crash error is hidden and posted as fatal, a warning is closed, and a
        /// model-upgrade dialog is only hidden. A dialog matching several checks gets the first
        /// action.
        /// </summary>
        private void ProcessErrorDialogDuringOpenFile(object sender, EventArgs e)
        {
            IntPtr foundMessageBoxParent = Revit.PrintHarness.PHUtility.PHCloseDialog.FindWantedWin32Dialog(m_currentId, TryDialogNo);
            if (IntPtr.Zero != foundMessageBoxParent && this.IsCrashErrorDialog(foundMessageBoxParent))
            {
                Revit.PrintHarness.PHUtility.PHCloseDialog.HideMessageBox(foundMessageBoxParent);
                m_pipeClient.PostFatalErrorInfor(PHUIResources.OpenFileWithErrorPrompt);
            }
            else if (IntPtr.Zero != foundMessageBoxParent && this.IsWarningDialog(foundMessageBoxParent))
            {
                Revit.PrintHarness.PHUtility.PHCloseDialog.CloseDialogProcess(foundMessageBoxParent);
            }
            else if (IntPtr.Zero != foundMessageBoxParent && Revit.PrintHarness.PHUtility.PHCloseDialog.IsModelUpgradeDialog(foundMessageBoxParent))
            {
                Revit.PrintHarness.PHUtility.PHCloseDialog.HideMessageBox(foundMessageBoxParent);
            }
        }

        // check whether the dialog is save file dialog by its content
        private bool IsSaveFileDialog(IntPtr handle)
        {
            // Collects the class names of every window beneath the handle; the handle itself is
            // not included.
            List<string> classNames = new List<string>();
            List<IntPtr> parentHandles = new List<IntPtr>();

            parentHandles.Add(handle);

            Revit.PrintHarness.PHUtility.WindowsNative.EnumWindowsDelegate process = new Revit.PrintHarness.PHUtility.WindowsNative.EnumWindowsDelegate(delegate (IntPtr hwnd, IntPtr lParam)
            {
                StringBuilder className = new StringBuilder(256);
                Revit.PrintHarness.PHUtility.WindowsNative.GetClassName(hwnd, className, className.Capacity);
                classNames.Add(className.ToString());
                parentHandles.Add(hwnd);
                return true;
            });

            // The count is re-read on each pass, so handles the callback appends are enumerated in
            // turn.
            for (int i = 0; i < parentHandles.Count; i++)
            {
                Revit.PrintHarness.PHUtility.WindowsNative.EnumChildWindows(parentHandles[i], process, IntPtr.Zero);
            }

            // The dialog counts as a save-file dialog only if all six class names appear somewhere
            // beneath it; the first one missing returns false.
            if (!classNames.Contains("SHELLDLL_DefView"))
            {
                return false;
            }

            if (!classNames.Contains("SysListView32"))
            {
                return false;
            }

            if (!classNames.Contains("ToolbarWindow32"))
            {
                return false;
            }

            if (!classNames.Contains("Edit"))
            {
                return false;
            }

            if (!classNames.Contains("ComboBox"))
            {
                return false;
            }

            if (!classNames.Contains("Button"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Print views in the project opened by Revit API until no further view is assigned.
        /// </summary>
        public void PrintViews()
        {
            // The loop ends when Print returns false (printing threw), when the id equals
            // InvalidViewId (reported as PHExitUnexpected), or when the id is empty (reported as
            // PHLGetViewIdError).
            string viewId = string.Empty;
            do
            {
                WaitUntilCanContinue();

                viewId = m_pipeClient.GetNextViewFromPHL();
                if (viewId == Revit.PrintHarness.PHUtility.PHPipeInfo.InvalidViewId)
                {
                    m_pipeClient.NotifyKillorRestartInfor(Revit.PrintHarness.PHUtility.PostMessage.PHExitUnexpected);
                    return;
                }
                else if (string.IsNullOrEmpty(viewId))
                {
                    m_pipeClient.NotifyKillorRestartInfor(Revit.PrintHarness.PHUtility.PostMessage.PHLGetViewIdError);
                    return;
                }
            } while (Print(viewId)); // handle the assigned view id
        }

        // wait till the status comes from progress allow API to write back the new commands.
        private void WaitUntilCanContinue()
        {
            while (true)
            {
                // Polls every 1.5 seconds with no limit. A reply other than "True" or "False"
                // (case-insensitive) makes bool.Parse throw out of PrintViews.
                string result = m_pipeClient.SendMessage(Revit.PrintHarness.PHUtility.ReceiveMessage.CanContinue);
                if (bool.Parse(result))
                {
                    return;
                }
                else
                {
                    Thread.Sleep(1500);
                }
            }
        }

        // apply Revit API to print one special view
        private bool Print(string viewGuid)
        {
            Autodesk.Revit.DB.View view = null;
            try
            {
                // The id from the controller is looked up as an element unique id. A missing view,
                // or a failed lookup, is posted as a job error and returns true, so the session
                // moves on to the next view.
                view = m_doc.GetElement(viewGuid) as Autodesk.Revit.DB.View;
                if (null == view)
                {
                    m_pipeClient.PostJobError(PHUIResources.ViewNotFound);
                    return true;
                }
            }
            catch
            {
                m_pipeClient.PostJobError(PHUIResources.ViewNotFound);
                return true;
            }

            // inform BP progress to start print by API
            m_pipeClient.UpdateStatusToPHL(Revit.PrintHarness.PHUtility.PostMessage.PHGoingToStart);
            try
            {
                // Printing runs inside a transaction that is always rolled back, so any change it
                // makes never reaches the document; disposing it rolls it back when printing throws.
                using (Autodesk.Revit.DB.Transaction tran = new Transaction(m_doc, "temp_trans"))
                {
                    // Starting the transaction lets any change made while printing be rolled back,
                    // so the document is never changed by printing.
                    tran.Start();

                    // The save-dialog timer runs only around the blocking print call.
                    m_closeSaveFileDlgTimer.Start();
                    view.Print(false);
                    m_closeSaveFileDlgTimer.Stop();

                    tran.RollBack();
                }
            }
            catch(System.Exception)
            {
                // The Stop after Print was skipped, so the timer is stopped here before the
                // session is ended.
                m_closeSaveFileDlgTimer.Stop();
                m_pipeClient.NotifyKillorRestartInfor(Revit.PrintHarness.PHUtility.PostMessage.PHExitUnexpected);
                // Returning false ends the PrintViews loop after the controller is told to kill or
                // restart.
                return false;
            }
      
            m_pipeClient.UpdateStatusToPHL(Revit.PrintHarness.PHUtility.PostMessage.PHComplete);
            return true;
        }

        /// <summary>
        /// Called for every Revit dialog. An id-less task dialog is acted on only when it is the
        /// print-setting error. TaskDialog_Cannot_Print is hidden and posted as fatal. Every other
        /// dialog is passed to CloseDialogProcess. The window search runs on a new thread because
        /// this handler runs on Revit's thread before the dialog is on screen.
        /// </summary>
        private void Application_DialogBoxShowing(object sender, DialogBoxShowingEventArgs args)
        {    
            try
            {
                Autodesk.Revit.UI.Events.TaskDialogShowingEventArgs taskDialog = args as Autodesk.Revit.UI.Events.TaskDialogShowingEventArgs;
                
                if (taskDialog != null && string.IsNullOrEmpty(taskDialog.DialogId))
                {
                    if(IsPrintSettingErrorDialog(taskDialog.Message))
                    {
                        Thread processIncompatibleSettingErr = new Thread(HideRibbonDialog);
                        if (processIncompatibleSettingErr == null)
                        {
                            throw new System.InvalidOperationException("Create a thread for hiding pop-up incompatible setting dialog error.");
                        }
                        processIncompatibleSettingErr.Start(); // avoid modal dialog is hidden failure.

                        m_pipeClient.PostFatalErrorInfor(PHUIResources.PrintSettingErrorInfo);
                    }
                    // Id-less task dialogs that are not the print-setting error are left alone
                    // here.
                    return;
                } 
                else if (taskDialog != null && taskDialog.DialogId == "TaskDialog_Cannot_Print")
                {
                    Thread processCannotPrintErr = new Thread(HideRibbonDialog);
                    if (processCannotPrintErr == null)
                    {
                        throw new System.InvalidOperationException("Create a thread for hiding pop-up Cannot print dialog error.");
                    }
                    processCannotPrintErr.Start(); // avoid modal dialog is hidden failure.

                    m_pipeClient.PostFatalErrorInfor(PHUIResources.PrintCannotStart);
                    return;
                }

                Thread close = new Thread(CloseDialogProcess);
                if (close == null)
                {
                    throw new System.InvalidOperationException("Create a thread for closing pop-up dialog error.");
                }
                close.Start();
            }
            catch (Exception)
            {
                // Any failure while dispatching is reported as an unexpected exit.
                m_pipeClient.NotifyKillorRestartInfor(Revit.PrintHarness.PHUtility.PostMessage.PHExitUnexpected);
            }
        }

        /// <summary>
        /// Hides the first ribbon dialog found for this process within TryDialogNo attempts; errors
        /// are swallowed because this runs on a helper thread.
        /// </summary>
        private void HideRibbonDialog()
        {
            try
            {
                IntPtr hwnd = Revit.PrintHarness.PHUtility.PHCloseDialog.FindWantedRibbonDialog(m_currentId, TryDialogNo);
                if (IntPtr.Zero != hwnd)
                {
                    Revit.PrintHarness.PHUtility.PHCloseDialog.HideMessageBox(hwnd);
                }
            }
            catch (Exception)
            {
                // no record for this issue
            }
        }

        /// <summary>
        /// Order of checks: if no dialog is found, or it is a model-upgrade dialog, it is left; a
        /// print-setting error is hidden and posted as fatal; a crash error is reported and then
        /// closed; anything else is closed.
        /// </summary>
        private void CloseDialogProcess()
        {
            try
            {
                IntPtr hwnd = Revit.PrintHarness.PHUtility.PHCloseDialog.FindWantedWin32Dialog(m_currentId, TryDialogNo);

                if (IntPtr.Zero == hwnd)
                {
                    return;
                }

                if (Revit.PrintHarness.PHUtility.PHCloseDialog.IsModelUpgradeDialog(hwnd))
                {
                    return;
                }

                if (IsPrintSettingErrorDialog(hwnd))
                {
                    Revit.PrintHarness.PHUtility.PHCloseDialog.HideMessageBox(hwnd);
                    m_pipeClient.PostFatalErrorInfor(PHUIResources.PrintSettingErrorInfo);
                    return;
                }
                else if (IsCrashErrorDialog(hwnd))
                {
                    // After notifying the controller, execution falls through so the crash dialog
                    // is closed as well.
                    m_pipeClient.NotifyKillorRestartInfor(Revit.PrintHarness.PHUtility.PostMessage.PHExitUnexpected);
                }

                Revit.PrintHarness.PHUtility.PHCloseDialog.CloseDialogProcess(hwnd);
            }
            catch (Exception)
            {
                // no record for this issue
            }
        }

        private bool IsPrintSettingErrorDialog(IntPtr hwnd)
        {
            // The prompt is read from the dialog's control 0xffff and then checked as text.
            string promptText = Revit.PrintHarness.PHUtility.PHCloseDialog.GetControlText(hwnd, 0xffff);

            return IsPrintSettingErrorDialog(promptText);
        }

        private bool IsPrintSettingErrorDialog(string promptText)
        {
            // The default printer is read again on each call. The prompt matches only if it begins
            // with that printer's name and LocalizationUtilities.Compare accepts it against the
            // localized driver-incompatible text.
            string defaultPrinter = Revit.PrintHarness.PHUtility.PrintUtility.GetDefaultPrinterName();
            if (!string.IsNullOrEmpty(defaultPrinter) && promptText.StartsWith(defaultPrinter) &&
                Revit.PrintHarness.PHUtility.LocalizationUtilities.Compare(m_localization.DriverIncompatible, promptText))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private bool IsCrashErrorDialog(IntPtr hwnd)
        {
            // Crash and warning checks differ only in the localized prefix passed to
            // IsWantedErrorDialog.
            return IsWantedErrorDialog(hwnd, m_localization.ErrorDescription);
        }

        private bool IsWarningDialog(IntPtr hwnd)
        {
            return IsWantedErrorDialog(hwnd, m_localization.WarningDescription);
        }

        private bool IsWantedErrorDialog(IntPtr hwnd, string prompt)
        {
            // Matches when the text of control 0x8b1 begins with the given prompt; empty text
            // never matches.
            string promptText = Revit.PrintHarness.PHUtility.PHCloseDialog.GetControlText(hwnd, 0x8b1);
            if (!string.IsNullOrEmpty(promptText) && promptText.StartsWith(prompt))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        // each instance for Revit API is related to the Print Harness panel. If closed Print Harness panel, then close this instance.
        private void CheckPHIsAlive()
        {
            // The parent is looked up once. If it is already gone, GetProcessById throws into the
            // constructor's catch, which posts a fatal error.
            Process parent = Process.GetProcessById(Revit.PrintHarness.PHUtility.PrintUtility.GetParentProcessId(m_currentId));

            // Checks the parent every 10 seconds forever, and treats a failed HasExited check as
            // still running. Once the parent has exited, it shows an error box; OK kills this
            // process, while any other answer shows the box again at once.
            ThreadStart run = delegate() {
                while (true)
                {
                    bool parentExited = false; // mark as cpp phl is exited normally and we don't care about that case.
                    try
                    {
                        parentExited = parent.HasExited;
                    }
                    catch (Exception)
                    {

                    }
                    if (!parentExited)
                    {
                        Thread.Sleep(10000);
                    }
                    else
                    {
                        if (DialogResult.OK == Revit.PrintHarness.PHUtility.PHMessageBox.ShowError(PHUIResources.PromptPHExitUnexpected))
                        {
                            try
                            {
                                Trace.WriteLine(PHUIResources.EncounteUnknownError);
                                Process.GetCurrentProcess().Kill();
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
            };

            Thread checkIsAlive = new Thread(run);
            if (checkIsAlive == null)
            {
                throw new System.InvalidOperationException("Create a thread for checking whehter Print Harness panel is closed error.");
            }

            checkIsAlive.Start();
        }
    }
}
