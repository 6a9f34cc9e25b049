/*
 * Serves as the Revit external command that picks one of two modes. It first switches the thread's
 * UI culture to the registry setting, if one exists, then checks that the controller executable
 * sits beside this assembly. When the current process's parent is the controller, the core entry
 * prints views; otherwise the starter entry shows the interactive setup. The thread's original UI
 * culture is put back in a finally block on every exit.
 */
namespace Revit.PrintHarness
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Resources;
    using System.Windows.Forms;
    using System.Diagnostics;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.Attributes;
    using Revit.PrintHarness.PHUtility;

    /// <summary>
    /// Declares manual transaction and regeneration modes and journaling without command data.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    [JournalingAttribute(JournalingMode.NoCommandData)]
    public class PrintHarnessAPI : IExternalCommand
    {
        public PrintHarnessAPI()
        {
        }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Result retVal = Result.Succeeded;

            System.Globalization.CultureInfo systemCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            // Null means there is no registry setting, which leaves both the thread culture and
            // the resource culture unchanged.
            System.Globalization.CultureInfo registryCulture = LocalizationUtilities.getUICulturePerRegistrySetting();
            if (registryCulture != null)
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = registryCulture;
                PHUIResources.Culture = registryCulture;
            }

            try
            {
                if (!this.AreComponentsExist())
                {
                    message = PHUIResources.CannotFindPHMsgPanelFile;
                    return Result.Failed;
                }

                // Detection has its own try, so a failure here fails the command before either
                // entry runs.
                bool isStartedByPanel = false;
                try
                {
                    isStartedByPanel = IsStartedByPanel();
                }
                catch (System.Exception)
                {
                    message = PHUIResources.ExitForUnknowReason;
                    return Result.Failed;
                }

                if (isStartedByPanel)
                {
                    PHCoreEntry phEntry = new PHCoreEntry();
                    retVal = phEntry.Execute(commandData, ref message, elements);
                }
                else
                {
                    PHStarterEntry phEntry = new PHStarterEntry();
                    retVal = phEntry.Execute(commandData, ref message, elements);
                }
            }
            catch (System.Exception)
            {
                message = PHUIResources.ExitForUnknowReason;
                retVal = Result.Failed;
            }
            finally
            {
                if (systemCulture != System.Threading.Thread.CurrentThread.CurrentUICulture)
                    System.Threading.Thread.CurrentThread.CurrentUICulture = systemCulture;
            }

            return retVal;
        }

        /// <summary>
        /// Returns true only when the parent process's name starts with the controller name. Any
        /// exception, such as the parent having already exited so that its id no longer resolves,
        /// gives false.
        /// </summary>
        public static bool IsStartedByPanel()
        {
            int currentProcessId = Process.GetCurrentProcess().Id;
            try
            {
                Process parentProcess = Process.GetProcessById(PrintUtility.GetParentProcessId(currentProcessId));
                if (parentProcess.ProcessName.StartsWith(PHAppInfo.ControllerName))
                    return true;
            }
            catch (System.Exception)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Looks for ControllerFileName in the directory that holds this assembly, joining the two
        /// with a backslash. Any exception while resolving the location gives false.
        /// </summary>
        private bool AreComponentsExist()
        {
            bool componentsExist = false;
            try
            {
                Assembly currentAssembly = Assembly.GetExecutingAssembly();
                string location = new FileInfo(currentAssembly.Location).DirectoryName;
                string controllerPath = location + "\\" + PHAppInfo.ControllerFileName;

                if (File.Exists(controllerPath))
                    componentsExist = true;
            }
            catch
            { }

            return componentsExist;
        }
    }
}
