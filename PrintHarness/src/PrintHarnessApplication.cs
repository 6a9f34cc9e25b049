/*
 * Adds a ribbon button that runs PrintHarnessAPI. When Revit was started by the print panel, it
 * also answers Revit dialogs on its own and hooks the File Open command so that a print session
 * runs through PrintHarnessCore. OnStartup fills the shared fields (support flag, default printer,
 * driver-incompatible text, rule table) before it subscribes PopDialogDealProcess, which reads
 * them for every dialog. The rule table comes from an XML file beside the assembly and maps dialog
 * ids to the result each dialog is given. If ribbon setup fails, a task dialog is shown; if the
 * dialog or command setup fails, a fatal error is posted through a new PipeClient.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Globalization;
using System.Xml;

using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI.Events;

namespace Revit.PrintHarness
{
   /// <summary>
   /// External Application - provides a bridge to load the the external application to revit session.
   /// </summary>
   [Regeneration(RegenerationOption.Manual)]
   public class PrintHarnessApplication : IExternalApplication
   {
       /// <summary>
       /// Set from PrintHarnessAPI.IsStartedByPanel during startup; it gates both subscribing the
       /// dialog handler and removing it in OnShutdown.
       /// </summary>
       private bool m_isSupported;
       /// <summary>
       /// Maps a dialog id to the result code it is forced to return. It stays null unless the
       /// supported branch of OnStartup runs.
       /// </summary>
       private Dictionary<string, int> m_popDialogRule;
       /// <summary>
       /// Localized driver-incompatible prompt. While it is empty, PopDialogDealProcess closes
       /// every task dialog that has no id.
       /// </summary>
       private string m_driverIncompatible = string.Empty;
       /// <summary>
       /// Read once at startup. An id-less prompt is left open only if it begins with this printer
       /// name.
       /// </summary>
       private string m_defaultPrinter = string.Empty;
       private const string RibbonButtonName = "Ribbon_BP_Btn";
       private const string RibbonHelpId = "HID_BATCH_PRINT";
       /// <summary>
       /// The same path serves as the button's assembly and as the folder where the two icon files
       /// are looked up.
       /// </summary>
       private static string AssemblyLocation = typeof(PrintHarnessAPI).Assembly.Location;

       /// <summary>
       /// Revit API support to clean the add-in resources if needed.
       /// </summary>
       /// <param name="application">Revit controlled application.</param>
       /// <returns>Result code to express whether shutdown the application successfully.</returns>
       Result IExternalApplication.OnShutdown(Autodesk.Revit.UI.UIControlledApplication application)
       {
           // The handler is removed only when support was detected and the rule table holds at
           // least one entry.
           if (m_isSupported && m_popDialogRule != null && m_popDialogRule.Count != 0)
           {
               application.DialogBoxShowing -= new EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs>(PopDialogDealProcess);
           }

           return Result.Succeeded;
       }

       /// <summary>
       /// Revit API support to load the add-in resources.
       /// </summary>
       /// <param name="uiApplication">Revit controlled application.</param>
       /// <returns>Result code to express whether load the application successfully.</returns>
       Result IExternalApplication.OnStartup(Autodesk.Revit.UI.UIControlledApplication uiApplication)
       {      
            // Ribbon setup has its own try, so a failure here only shows a message and the
            // dialog-handling setup below still runs.
            try
            {
                ControlledApplication controlledApplication = uiApplication.ControlledApplication;
                //Create a new ribbon panel in revit
                RibbonPanel ribbonPanel = uiApplication.CreateRibbonPanel(PHUIResources.BPName);
                ribbonPanel.Enabled = true;
                ribbonPanel.Visible = true;

                // Add Batch Print button in the new ribbon panel
                PushButton pushButton =
                    ribbonPanel.AddItem(
                    new PushButtonData(RibbonButtonName,
                    PHUIResources.RibbonButtonText, AssemblyLocation, typeof(PrintHarnessAPI).FullName))
                    as PushButton;
                // Both icons must sit in the assembly's folder; a failure creating either image is
                // caught below like any other ribbon error.
                Uri ribbonImage = new Uri(Path.GetDirectoryName(AssemblyLocation) + Path.DirectorySeparatorChar + "BatchPrint.ico");
                Uri ribbonLargeImage = new Uri(Path.GetDirectoryName(AssemblyLocation) + Path.DirectorySeparatorChar + "BatchPrint_32.ico");
                pushButton.Image = new System.Windows.Media.Imaging.BitmapImage(ribbonImage);
                pushButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(ribbonLargeImage);
                pushButton.Enabled = true;
                pushButton.Visible = true;
                pushButton.ToolTip = PHUIResources.RibbonButtonTip;
                // associate help context with the button
                ContextualHelp contextHelp = new ContextualHelp(ContextualHelpType.ChmFile, RibbonHelpId);
                pushButton.SetContextualHelp(contextHelp);
            }
            catch
            {
               TaskDialog.Show(PHUIResources.RibbonButtonText, PHUIResources.RibbonCreationFailureMsg);
            }

            // dispose pop-up window when revit starts to process
            try
            {
                // In an ordinary session this is false, and the add-in only contributes the ribbon
                // button.
                m_isSupported = PrintHarnessAPI.IsStartedByPanel();

                if (m_isSupported)
                {
                    Revit.PrintHarness.PHUtility.LocalizationUtilities localization = new Revit.PrintHarness.PHUtility.LocalizationUtilities();
                    if (localization != null)
                    {
                        m_driverIncompatible = localization.DriverIncompatible;
                    }
                    m_defaultPrinter = Revit.PrintHarness.PHUtility.PrintUtility.GetDefaultPrinterName();

                    string dirPath = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName;
                    // The rule file name from PHAppInfo is joined to this assembly's folder, so
                    // the working directory plays no part.
                    string rulePath = dirPath + Path.DirectorySeparatorChar + Revit.PrintHarness.PHUtility.PHAppInfo.PopDialogRulePath;
                    // Must be filled before the handler is attached, because PopDialogDealProcess
                    // indexes this table without a null check.
                    m_popDialogRule = GetPopDialogRule(rulePath);
                    uiApplication.DialogBoxShowing +=
                        new EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs>(PopDialogDealProcess);

                    // Invoking Revit's File Open command then runs binding_Executed, which opens
                    // the panel's assigned project and prints it.
                    RevitCommandId commandId = RevitCommandId.LookupCommandId("ID_REVIT_FILE_OPEN");
                    AddInCommandBinding binding = uiApplication.CreateAddInCommandBinding(commandId);
                    binding.Executed += new EventHandler<ExecutedEventArgs>(binding_Executed);
                }
            }
            catch (Exception)
            {
                // Without the dialog handling and the binding the controller cannot print, so it
                // is told to stop.
                new PipeClient().PostFatalErrorInfor(PHUIResources.FatalError);
            }

            // Success is reported even when either try failed, so Revit keeps the add-in loaded.
            return Result.Succeeded;
        }

        private void binding_Executed(object sender, ExecutedEventArgs e)
        {
            // The registry culture is applied to this thread and to the resource class before
            // PrintHarnessCore is built, so resource strings read afterwards use that language.
            CultureInfo cultureInfo = Revit.PrintHarness.PHUtility.LocalizationUtilities.getUICulturePerRegistrySetting();
            if (cultureInfo != null)
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
                PHUIResources.Culture = cultureInfo;
            }

            // If the sender is not a UIApplication, the command does nothing.
            UIApplication uiApplication = sender as UIApplication;
            if (uiApplication != null)
            {
                // The constructor opens the project; PrintViews then prints the assigned views one
                // by one until the controller ends the session.
                PrintHarnessCore uiControl = new PrintHarnessCore(uiApplication);
                uiControl.PrintViews();
            }
        }

        /// <summary>
        /// A missing file yields an empty table, so no dialog is matched by id. Any read error
        /// propagates to OnStartup, whose catch posts a fatal error.
        /// </summary>
        private static Dictionary<string, int> GetPopDialogRule(string ruleFilePath)
        {
            Dictionary<string, int> popRule = new Dictionary<string, int>();
            if (!File.Exists(ruleFilePath))
            {
                return popRule;
            }

            XmlDocument xmldoc = new XmlDocument();
            using(XmlTextReader reader = new XmlTextReader(ruleFilePath))
            {
                // With the resolver cleared, the reader does not fetch external DTDs or entities
                // while loading.
                reader.XmlResolver = null;
                xmldoc.Load(reader);
                XmlElement root = xmldoc.DocumentElement;
            
                // A fixed culture makes the numbers parse the same way under any user locale.
                CultureInfo culture = new CultureInfo("en-US");
                foreach (XmlNode node in root.ChildNodes)
                {
                    // Example: a child with Name "A" and text "1001" adds A -> 1001. A child
                    // without a Name attribute, a non-integer text or a repeated Name throws.
                    popRule.Add(node.Attributes["Name"].Value, Int32.Parse(node.InnerText, culture));
                }
            }
            return popRule;
        }

        private void PopDialogDealProcess(object sender, Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs args)
        {
            // Only task dialogs are handled; all other dialog kinds are left to Revit.
            Autodesk.Revit.UI.Events.TaskDialogShowingEventArgs e = args as Autodesk.Revit.UI.Events.TaskDialogShowingEventArgs;

            if (e != null)
            {
                // A listed id is answered with the result from the rule file.
                if (m_popDialogRule.ContainsKey(e.DialogId))
                {
                    e.OverrideResult(m_popDialogRule[e.DialogId]);
                }
                else  if (string.IsNullOrEmpty(e.DialogId))
                {
                    string promptText = e.Message;
                    if (string.IsNullOrEmpty(promptText) ||
                        string.IsNullOrEmpty(m_defaultPrinter) ||
                        string.IsNullOrEmpty(m_driverIncompatible) ||
                        !promptText.StartsWith(m_defaultPrinter) ||
                        !Revit.PrintHarness.PHUtility.LocalizationUtilities.Compare(m_driverIncompatible, promptText))
                    {
                        // Task dialogs whose id is neither listed nor empty are not touched here.
                        e.OverrideResult((int)TaskDialogResult.Close);
                    }
                }
            }
        }
    }
}
