/*
 * Runs an unattended print session that is driven by notices arriving over a named pipe. Start
 * checks for the files, creates the pipe, launches the host with the initial journal and then runs
 * the status form on the calling thread. The background thread in Serve takes one connection at a
 * time and passes each message to HandleMessage. HandleMessage answers requests from the print
 * list and the view manager, and acts on notices by moving the current view's status, comparing
 * the printer queue's job ids, and killing or restarting the host. The view manager, m_stopped and
 * m_jobsBeforePrint are read and changed on that pipe thread, which also calls the form's update
 * methods.
 */
namespace Revit.PrintHarness
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;
    using Revit.PrintHarness.PHUtility;

    /// <summary>
    /// Drives unattended printing: starts the host with the initial journal file, hands out the
    /// print list's views over the pipe one at a time, follows each view's print job, and shows
    /// the progress in the status window.
    /// </summary>
    public class PHController
    {
        /// <summary>
        /// Milliseconds that Close waits for the pipe thread to end.
        /// </summary>
        private const int ServerStopTimeout = 5000;
        private readonly PrintHarnessList m_printList;
        private readonly ViewDataMgr m_viewMgr;
        private readonly PrintHarnessTraceListener m_logger;
        private readonly PrintHarnessForm m_form;
        private readonly string m_printerName;
        private Process m_host;
        private IntPtr m_pipe;
        private Thread m_server;
        /// <summary>
        /// Volatile because Close sets it on another thread, and the pipe thread reads it each time
        /// it wakes.
        /// </summary>
        private volatile bool m_closed;
        /// <summary>
        /// After a fatal error no view is handed out any more.
        /// </summary>
        private bool m_stopped;
        /// <summary>
        /// The default printer's queued job ids, taken just before the current view prints;
        /// PHComplete subtracts them to find the view's new job.
        /// </summary>
        private List<int> m_jobsBeforePrint = new List<int>();

        /// <summary>
        /// Reads the print list and opens its log beside it. isExportMessage tells whether a
        /// failure here has already been shown; none is.
        /// </summary>
        public PHController(string printListPath, out bool isExportMessage)
        {
            // Nothing here reports a failure, so this is always false; an exception from
            // Storage.Load reaches the caller.
            isExportMessage = false;
            m_printList = Storage.Load(printListPath).PrintHarnessList;
            m_viewMgr = new ViewDataMgr(m_printList.Views);
            // The log sits at the print list's path with its extension replaced, so jobs\list.xml
            // logs to jobs\list.log, and it is appended to.
            m_logger = new PrintHarnessTraceListener(Path.ChangeExtension(printListPath, ".log"));
            // From here until Close removes it, every Trace.WriteLine in the process goes to this
            // log.
            Trace.Listeners.Add(m_logger);
            Trace.WriteLine(m_printList.RevitSourcePath, LogCategory.Info);
            // Read once, so every later queue lookup uses the printer that was the default at this
            // point.
            m_printerName = PrintUtility.GetDefaultPrinterName();
            m_form = new PrintHarnessForm(m_viewMgr, this);
        }

        public PrintHarnessTraceListener Logger
        {
            get { return m_logger; }
        }

        /// <summary>
        /// Runs until the status window closes, once the initial journal file and the project
        /// file are found.
        /// </summary>
        public void Start()
        {
            // If either file is missing, only the end line is logged, and neither the pipe nor the
            // host is started.
            if (!ControllerHelper.CheckInitialProjectFileExist() || !ControllerHelper.CheckProjectFileExist(m_printList.RevitSourcePath))
            {
                Trace.WriteLine(PrintHarnessTraceListener.EndLine);
                return;
            }

            // The pipe is created before the host starts, so it already exists when the host's
            // add-in connects.
            StartPipeServer();
            StartHost();
            // Blocks until the status form closes.
            Application.Run(m_form);
        }

        /// <summary>
        /// Ends the pipe and, when asked, the host.
        /// </summary>
        public void Close(bool endHost)
        {
            // Set before the wake-up connection below, so the pipe thread breaks out of its loop
            // instead of reading that connection.
            m_closed = true;
            if (endHost)
            {
                EndHost();
            }
            try
            {
                // A connection wakes the pipe thread, which then closes the pipe.
                PipeHelper.CloseClient(PipeHelper.ClientConnect(PHPipeInfo.PHPipeName));
                // If the thread has not ended after the timeout, it is left running; being a
                // background thread, it does not keep the process alive.
                m_server.Join(ServerStopTimeout);
            }
            catch (Exception)
            {
            }
            // The listener is removed before it is closed, so no Trace output reaches the closed
            // writer.
            Trace.WriteLine(PrintHarnessTraceListener.EndLine);
            Trace.Listeners.Remove(m_logger);
            m_logger.Close();
        }

        internal void StartPipeServer()
        {
            m_pipe = PipeHelper.CreateServer(PHPipeInfo.PHPipeName);
            m_server = new Thread(Serve);
            m_server.IsBackground = true;
            m_server.Start();
        }

        private void StartHost()
        {
            // The initial journal is looked for beside the entry assembly, and the path is quoted
            // so that spaces survive as one argument.
            string initialFile = Path.Combine(new FileInfo(Assembly.GetEntryAssembly().Location).DirectoryName, PHAppInfo.InitialFileName);
            // The print list's FileVersion value is the program that gets started.
            ProcessStartInfo startInfo = new ProcessStartInfo(m_printList.FileVersion, "\"" + initialFile + "\"");
            startInfo.UseShellExecute = false;
            m_host = Process.Start(startInfo);
        }

        private void EndHost()
        {
            try
            {
                if (m_host != null && !m_host.HasExited)
                {
                    m_host.Kill();
                    // Waiting for exit means a later StartHost never overlaps the killed process.
                    m_host.WaitForExit();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// One exchange a connection. A notice that carries the no-wait marker is answered first
        /// and acted on afterwards.
        /// </summary>
        private void Serve()
        {
            while (true)
            {
                try
                {
                    // Blocks until a client connects; Close's own connection also wakes it.
                    PipeHelper.WaitForClient(m_pipe);
                    if (m_closed)
                        break;

                    string message = PipeHelper.ReadData(m_pipe);
                    // For "PHComplete" plus the marker, the marker is stripped, EmptyStringGUID is
                    // sent back and the client is disconnected. Only then is the notice handled,
                    // so the add-in is not held while the host is killed or the queue is read.
                    bool noWait = message.EndsWith(PHPipeInfo.NoWaitMsgBackID);
                    if (noWait)
                    {
                        message = message.Substring(0, message.Length - PHPipeInfo.NoWaitMsgBackID.Length);
                    }

                    PipeHelper.WriteData(m_pipe, noWait ? PHPipeInfo.EmptyStringGUID : HandleMessage(message));
                    PipeHelper.Disconnect(m_pipe);
                    if (noWait)
                    {
                        HandleMessage(message);
                    }
                }
                catch (Exception e)
                {
                    // A broken exchange leaves the pipe unusable, so it is made anew.
                    Trace.WriteLine(e.Message, LogCategory.Error);
                    // The pipe is rebuilt and the loop goes on waiting for the next client.
                    PipeHelper.CloseServer(m_pipe);
                    m_pipe = PipeHelper.CreateServer(PHPipeInfo.PHPipeName);
                }
            }
            PipeHelper.CloseServer(m_pipe);
        }

        private string HandleMessage(string message)
        {
            // The message is split at most once, so parts[1] keeps any later separators; parts[1]
            // exists only when a separator was sent.
            string[] parts = message.Split(new string[] { PHPipeInfo.SeparatorGUID }, 2, StringSplitOptions.None);
            ReceiveMessage request;
            // Requests are tried first. Any other text must name a PostMessage, or Enum.Parse
            // throws, which Serve logs before rebuilding the pipe.
            if (Enum.TryParse(parts[0], out request))
            {
                switch (request)
                {
                    case ReceiveMessage.PrintJobFileName:
                        return m_printList.RevitSourcePath;
                    case ReceiveMessage.NextView:
                        // NextView also advances the current view. After a stop, or once every
                        // view has been handed out, the reply is InvalidViewId.
                        return (m_stopped ? null : m_viewMgr.NextView()) ?? PHPipeInfo.InvalidViewId;
                    case ReceiveMessage.CanContinue:
                        // The spooler is queried only when a view has started and is not yet
                        // finished. The reply is bool.ToString, "True" or "False".
                        if (!m_viewMgr.IsCurrentViewDone && m_viewMgr.CurrentViewStatus != ItemStatus.None)
                        {
                            UpdateJobStatus();
                        }
                        return m_viewMgr.IsCurrentViewDone.ToString();
                }
            }

            switch ((PostMessage)Enum.Parse(typeof(PostMessage), parts[0]))
            {
                case PostMessage.Initialized:
                    m_form.UpdateFormInfo(PHMsgPanelResource.InfoOpeningProject);
                    break;
                case PostMessage.PHGoingToStart:
                    m_jobsBeforePrint = QueuedJobIds();
                    m_viewMgr.CurrentViewStatus = ItemStatus.Printing;
                    m_form.UpdateStatusInfo();
                    m_form.UpdateFormInfo(string.Format(PHMsgPanelResource.InfoPrintingView, m_viewMgr.CurrentView.m_name));
                    break;
                case PostMessage.PHComplete:
                    // With the queue at {7, 9} before printing and {7, 9, 12} now, the view gets
                    // job 12; it gets -1 when no new id appears.
                    m_viewMgr.CurrentViewJobId = QueuedJobIds().Except(m_jobsBeforePrint).DefaultIfEmpty(-1).First();
                    m_viewMgr.CurrentViewStatus = ItemStatus.InSpool;
                    UpdateJobStatus();
                    break;
                case PostMessage.SetJobError:
                    Trace.WriteLine(m_viewMgr.CurrentView.m_name + ": " + parts[1], LogCategory.Error);
                    m_viewMgr.SetCurrentViewError(parts[1]);
                    m_form.UpdateStatusInfo();
                    m_form.UpdateStep();
                    break;
                case PostMessage.PHExitUnexpected:
                    // The host has stopped on its own: the unfinished view fails, the host is
                    // restarted while views remain, and otherwise the final result is reported.
                    EndHost();
                    FailCurrentView(PHMsgPanelResource.ViewPrintFailed);
                    // Stop has already marked the remaining views and reported the error.
                    if (m_stopped)
                        break;
                    if (m_viewMgr.HasUnprinted())
                    {
                        StartHost();
                        break;
                    }
                    string finished = m_viewMgr.GetErrorViews().Count == 0 ? PHMsgPanelResource.PrintFinished : PHMsgPanelResource.PrintFinishedWithError;
                    Trace.WriteLine(finished, LogCategory.Info);
                    m_form.UpdateFormInfo(finished);
                    break;
                case PostMessage.SetFatalError:
                    Stop(parts[1]);
                    break;
                case PostMessage.PHLGetViewIdError:
                    Stop(PHMsgPanelResource.ViewIdError);
                    break;
            }

            return PHPipeInfo.EmptyStringGUID;
        }

        /// <summary>
        /// Ends the host and printing: the views left are marked as not printed.
        /// </summary>
        private void Stop(string error)
        {
            // Set first, so NextView requests that arrive from now on are answered with
            // InvalidViewId.
            m_stopped = true;
            EndHost();
            Trace.WriteLine(error, LogCategory.Error);
            FailCurrentView(PHMsgPanelResource.ViewPrintFailed);
            // Each call here makes the next remaining view current, so every view not yet handed
            // out gets NotPrinted.
            while (m_viewMgr.NextView() != null)
            {
                m_viewMgr.SetCurrentViewError(PHMsgPanelResource.NotPrinted);
                m_form.UpdateStatusInfo();
            }
            m_form.UpdateStep();
            m_form.UpdateFormInfo(error);
        }

        /// <summary>
        /// A view that the host was printing when it stopped has failed.
        /// </summary>
        private void FailCurrentView(string error)
        {
            // Before any view is handed out, IsCurrentViewDone is true, so no view is marked.
            if (!m_viewMgr.IsCurrentViewDone)
            {
                m_viewMgr.SetCurrentViewError(error);
                m_form.UpdateStatusInfo();
                m_form.UpdateStep();
            }
        }

        /// <summary>
        /// A queue that cannot be read counts as a job that has left it.
        /// </summary>
        private void UpdateJobStatus()
        {
            try
            {
                ControllerHelper.UpdatePrintJobStatus(m_printerName, m_viewMgr);
            }
            catch (Exception)
            {
                // Marking the job completed makes CanContinue answer "True", so printing moves on
                // to the next view.
                m_viewMgr.CurrentViewStatus = ItemStatus.PrintJobCompleted;
            }
            m_form.UpdateStatusInfo();
            m_form.UpdateStep();
        }

        private List<int> QueuedJobIds()
        {
            try
            {
                return PrintUtility.EnumJobsFromPrinter(m_printerName).Select(job => job.JobId).ToList();
            }
            catch (Exception)
            {
                // When the queue cannot be read, PHComplete finds no new id and the view's job id
                // becomes -1.
                return new List<int>();
            }
        }
    }
}
