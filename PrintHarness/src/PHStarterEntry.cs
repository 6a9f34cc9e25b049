/*
 * Runs the interactive start of the print harness. It checks, in order, that the document is a
 * project, that no controller process or other instance is running, that the project is saved,
 * that a default printer exists and that the localization is acceptable, then shows the settings
 * form modally. A failed check sets message to a resource string and returns Failed, and any
 * exception becomes the unknown-reason failure. The localized view labels built here are kept in a
 * static for use by other code.
 */
namespace Revit.PrintHarness
{
    using System;
    using System.IO;
    using System.Diagnostics;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Revit.PrintHarness.PHUtility;
    using System.Windows.Forms;

    internal class PHStarterEntry
    {
        /// <summary>
        /// Replaced on every run that gets past the printer check, and null before the first such
        /// run.
        /// </summary>
        private static PHView m_viewResString;
        public static PHView ViewResString { get { return m_viewResString; } }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                Document doc = commandData.Application.ActiveUIDocument.Document;
                if (doc.IsFamilyDocument)
                {
                    message = PHUIResources.NotSupportFamilyDocument;
                    return Result.Failed;
                }

                Process[] controllerProcesses = Process.GetProcessesByName(PHAppInfo.ControllerName);
                if (controllerProcesses.Length != 0 || PHUIInstance.IsAlreadyRunning())
                {
                    message = PHUIResources.CheckProcessAlone;
                    return Result.Failed;
                }

                // The finally block calls Release on every exit from the try, including the
                // returns made before Begin is reached.
                PHUIInstance.Begin();
                if (!this.IsProjectSaved(doc))
                {
                    message = PHUIResources.ProjectNotSaved;
                    return Result.Failed;
                }

                string defaultPrinter = PrintUtility.GetDefaultPrinterName();
                if (string.IsNullOrEmpty(defaultPrinter))
                {
                    message = PHUIResources.DefaultPrinterNotFound;
                    return Result.Failed;
                }

                m_viewResString = new PHView();
                // When the culture is unsupported, PHView keeps its built-in English labels. OK
                // goes on with them, while Cancel logs the warning and fails without setting
                // message.
                if (!m_viewResString.CultureIsSupported && DialogResult.Cancel == PHMessageBox.ShowWarning(PHUIResources.LocalizationNotSupport, MessageBoxButtons.OKCancel))
                {
                    Trace.WriteLine(PHUIResources.LocalizationNotSupport, LogCategory.Error);
                    return Result.Failed;
                }

                // If the process's current directory no longer exists, it is switched to the
                // user's Documents folder before the form opens.
                if (!Directory.Exists(Directory.GetCurrentDirectory()))
                {
                    Directory.SetCurrentDirectory(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                }

                using (PrintHarnessUIForm f = new PrintHarnessUIForm(commandData.Application, defaultPrinter))
                {
                    // Only Cancel maps to Cancelled, and any other dialog result reaches the
                    // Succeeded return.
                    if (f.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                        return Result.Cancelled;
                }
            }
            catch (Exception)
            {
                message = PHUIResources.ExitForUnknowReason;
                return Result.Failed;
            }
            finally
            {
                PHUIInstance.Release();
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// A document counts as saved only when PathName names an existing file. A never-saved
        /// document, or any exception while checking, gives false.
        /// </summary>
        private bool IsProjectSaved(Document document)
        {
            try
            {
                string fullPath = document.PathName;
                return System.IO.File.Exists(fullPath);
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
