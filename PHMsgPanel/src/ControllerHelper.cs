using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using Revit.PrintHarness.PHUtility;
using FileInfo = System.IO.FileInfo;

namespace Revit.PrintHarness
{
  public static class ControllerHelper
  {
    /// <summary>
    /// Only the top-level files whose names start with "revittemp_" are counted; subfolders are not
    /// searched, and an empty folder gives 0.
    /// </summary>
    static public long DirectoryFilesSize(string directory)
    {
      long size = 0; // bytes

      DirectoryInfo di = new DirectoryInfo(directory);
      foreach (FileInfo fi in di.GetFiles())
      {
        // StartsWith with no comparison argument is case-sensitive and uses the current culture.
        if (fi.Name.StartsWith("revittemp_"))
        {
          size += fi.Length;
        }
      }

      return size;
    }

    /// <summary>
    /// verify the existence of xml project file, if it doesn't exist, we will show a warning dialog.
    /// and next, user can choose retry or cancel
    /// </summary>
    /// <param name="fileName"></param>
    static public bool CheckProjectFileExist(string fileName)
    {
      if (!File.Exists(fileName))
      {
        DialogResult result = PHMessageBox.ShowError(PHMsgPanelResource.PromptProjectFileNotExist,
            MessageBoxButtons.RetryCancel);
        if (DialogResult.Retry == result)
        {
          // Each Retry adds a stack frame. The method returns true as soon as the file appears,
          // and false on the first Cancel.
          return CheckProjectFileExist(fileName);// recursive check
        }

        return false;
      }

      return true;
    }

    static public bool CheckInitialProjectFileExist()
    {
      // The initial file is looked up next to the running executable, not in the working
      // directory.
      string directory = new FileInfo(Assembly.GetEntryAssembly().Location).DirectoryName;
      string fileName = directory + Path.DirectorySeparatorChar + PHAppInfo.InitialFileName;
      if (!File.Exists(fileName))
      {
        PHMessageBox.ShowError(PHMsgPanelResource.PromptInitialFileNotExist, MessageBoxButtons.OK);
        return false;
      }

      return true;
    }

    static public void UpdatePrintJobStatus(string printerName, ViewDataMgr viewMgr)
    {
      // Suppose we never will get to here
      if (viewMgr.CurrentViewStatus == ItemStatus.None)
      {
        // Jobs are tracked only for a view that already has a status.
        throw new InvalidOperationException("Never goes here");
      }

      // Because Jobid is unique,
      // We should check these status: StoppingPrintJob, PrintJobCompleted, WaitForHandleError, CanceledByPrintJobStatus
      // These status depends on Jobid, if we matched one job, we should continiue to check next status job which is set by us.
      if ((viewMgr.CurrentViewStatus & (ItemStatus.PrintJobCompleted | ItemStatus.StoppingPrintJob |
          ItemStatus.WaitForHandleError | ItemStatus.CanceledByPrintJobStatus)) != 0)
      {
        // These states are final or are being handled already, so the spooler is not queried again
        // for them.
        return;
      }

      // if we update the status of printjob, and the print job was cleaned immediately, we will found nothing.
      if (-1 == viewMgr.CurrentViewJobId)
      {
        // A job ID of -1 matches no spooler job, so the lookup below also leaves the status as
        // PrintJobCompleted.
        viewMgr.CurrentViewStatus = ItemStatus.PrintJobCompleted;
      }

      // in case print spool job was cleaned, set default Status iPrintJobCompleted
      // that means: if we couldn't find the job, we suppose the spool job has completed
      // the error detection should be by ToPrinter project setting
      ItemStatus currentStatus = ItemStatus.PrintJobCompleted;
      // A job that is missing from the queue counts as completed, because the spooler may remove
      // finished jobs before this poll.
      List<JOB_INFO_1> jobList = PrintUtility.EnumJobsFromPrinter(printerName);
      foreach (JOB_INFO_1 jobItem in jobList)
      {
        // the jobid maybe different in case of other printer cancel print job. 
        if (jobItem.JobId == viewMgr.CurrentViewJobId)
        {
          // get job status and use PrintJobStatus enumeration to make conditional statements easier to read
          currentStatus = GetPrintJobStatus(jobItem);
          if ((currentStatus & ItemStatus.CanceledByPrintJobStatus) != 0)
          {
            // canceled by Windows job status, we should cancel this job to yield the spool resource
            PrintUtility.CancelPrintJob(printerName, jobItem.JobId);
          }
          // Job IDs are unique within a printer's queue, so the first match ends the search.
          break;
        }
      }

      viewMgr.CurrentViewStatus = currentStatus;
    }

    /// <summary>
    /// Spooler flags are combined bitwise, so the result can hold several states at once. For
    /// example, Paused plus Offline gives Paused|Offline.
    /// </summary>
    static private ItemStatus GetPrintJobStatus(JOB_INFO_1 printJob)
    {
      ItemStatus currentStatus = ItemStatus.None;
      PrintJobStatus printJobStatus = (PrintJobStatus)printJob.Status;

      if ((printJobStatus & PrintJobStatus.Paused) != 0)
      {
        currentStatus |= ItemStatus.Paused;
      }
      if ((printJobStatus & PrintJobStatus.Spooling) != 0)
      {
        currentStatus |= ItemStatus.InSpool;
      }
      if ((printJobStatus & PrintJobStatus.Offline) != 0)
      {
        currentStatus |= ItemStatus.Offline;
      }
      if ((printJobStatus & PrintJobStatus.PaperOut) != 0)
      {
        currentStatus |= ItemStatus.PaperOut;
      }
      if ((printJobStatus & PrintJobStatus.Printed) != 0)
      {
        currentStatus |= ItemStatus.PrintJobCompleted;
      }
      if ((printJobStatus & PrintJobStatus.Deleting) != 0)
      {
        currentStatus |= ItemStatus.Deleting;
      }
      if ((printJobStatus & PrintJobStatus.Deleted) != 0)
      {
        currentStatus |= ItemStatus.Deleted;
      }
      if ((printJobStatus & PrintJobStatus.Error) != 0)
      {
        currentStatus |= ItemStatus.CanceledByPrintJobStatus;
      }
      if ((printJobStatus & PrintJobStatus.Printing) != 0)
      {
        currentStatus |= ItemStatus.Printing;
      }

      // no known status bit is set, treat the job as still printing
      if (currentStatus == ItemStatus.None)
      {
        // No recognised bit is set, so the job is treated as printing and stays under observation.
        currentStatus = ItemStatus.Printing;
      }

      return currentStatus;
    }
  }
}
