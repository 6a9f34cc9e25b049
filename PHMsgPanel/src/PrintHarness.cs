using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Xml.Serialization;

using Revit.PrintHarness.PHUtility;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

namespace Revit.PrintHarness
{
  static class PrintHarness
  {
    static private bool m_isError = false;
    static public bool IsError
    {
      get
      {
        return m_isError;
      }
      set
      {
        m_isError = value;
      }
    }

    /// <summary>
    /// Windows Forms needs a single-threaded apartment on the UI thread for dialogs and COM-based
    /// controls.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
      // Both calls must run before the first window or message box is created, or
      // SetCompatibleTextRenderingDefault throws.
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);

      // Set culture to make Revit Batch Print match Revit UI culture
      CultureInfo culture = LocalizationUtilities.getUICulturePerRegistrySetting();
      if (culture != null)
      {
        Thread.CurrentThread.CurrentUICulture = culture;
        // The resource culture is set as well so that message text follows the same UI culture as
        // the thread.
        PHMsgPanelResource.Culture = culture;
      }

      // BP.exe must be launched by Revit with an existing project file; it can't be run manually.
      if ((args.Length != 1) ||
          (!File.Exists(args[0])))
      {
        PHMessageBox.ShowWarning(PHMsgPanelResource.CannotRunManually);
        return;
      }

      // launch BP by Revit
      bool isExportMessage = false;
      // Start messge before we print by PrintHarness.exe
      string msg = string.Format(PHMsgPanelResource.MessageBeforeBPStart, Environment.NewLine);
      // If the user cancels here, the process ends without an error flag and without creating the
      // controller.
      DialogResult result = PHMessageBox.ShowInformation(msg, MessageBoxButtons.OKCancel);
      if (DialogResult.Cancel == result)
      {
        return;
      }

      try
      {
        // isExportMessage is an out parameter, so it keeps whatever value the constructor assigned
        // before throwing.
        PHController phController = new PHController(args[0], out isExportMessage);
        phController.Start();
      }
      catch (Exception)
      {
        // The flag is set before any message or trace output so it records the failure even if
        // those steps throw.
        m_isError = true;
        // we possibly raise some exception when we export trace file, then the Trace doesn't ready, and will throw exception
        // so if there is an export message, we don't show unknown error exception, 
        // that means: only when we didn't received exportfolder parameter, we will show exception
        if (!isExportMessage)
        {
          PHMessageBox.ShowError(PHMsgPanelResource.EncounteUnknownError);
        }

        Trace.WriteLine(PHMsgPanelResource.EncounteUnknownError);
        Trace.WriteLine(PrintHarnessTraceListener.EndLine);

        // Kill ends the process at once, so no later cleanup or finalizer runs, even with other
        // threads alive.
        Process.GetCurrentProcess().Kill();
      }
    }
  }
}
