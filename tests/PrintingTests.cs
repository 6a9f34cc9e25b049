/*
 * Runs the host's printing against a controller in the same process. PrintWithController writes a
 * print list and starts the controller's pipe server. PrintHarnessCore.PrintViews then fetches
 * each view over the pipe and prints it, and the controller's log is returned. The tests check
 * that log: completed views, an unknown id reported as ViewNotFound, and a view that cannot print,
 * which ends the run.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.Revit.UI;
using Revit.PrintHarness.PHUtility;
using Xunit;

namespace Revit.PrintHarness.Tests
{
    /// <summary>
    /// The host's side of unattended printing against the controller's pipe end; the views print
    /// to the default printer.
    /// </summary>
    public class PrintingTests
    {
        [Fact]
        public void PrintViewsPrintsTheHandedOutViewsInOrderAndReportsAnUnknownView()
        {
            // "Gone" has an id the project lacks; it is reported, and printing goes on with Level
            // 1.
            string log = PrintWithController(
                "Floor Plans - Level 2", ControllerTests.LevelTwoId,
                "A101 - Floor Plans", ControllerTests.SheetId,
                "Gone", "no-such-view",
                "Floor Plans - Level 1", ControllerTests.LevelOneId);

            // Only completed views match the pattern, and they appear in the order they were
            // handed out.
            Assert.Equal(new[] { "Floor Plans - Level 2", "A101 - Floor Plans", "Floor Plans - Level 1" },
                Regex.Matches(log, "Info: (.*): " + PHMsgPanelResource.StatusPrintJobCompleted).Cast<Match>().Select(match => match.Groups[1].Value));
            Assert.Contains("Error: Gone: " + PHUIResources.ViewNotFound, log);
            Assert.Contains(PHMsgPanelResource.PrintFinishedWithError, log);
        }

        [Fact]
        public void CannotPrintDialogReachesTheControllerAsAFatalError()
        {
            // The view after Level 1 cannot print: the run stops with PrintCannotStart, that view
            // is marked failed and the sheet after it is left NotPrinted.
            string log = PrintWithController(
                "Floor Plans - Level 1", ControllerTests.LevelOneId,
                "Project Browser", "6f1c2a3e-0b4d-4e8f-9a10-000000001008",
                "A101 - Floor Plans", ControllerTests.SheetId);

            Assert.Contains("Floor Plans - Level 1: " + PHMsgPanelResource.StatusPrintJobCompleted, log);
            Assert.Contains("Error: " + PHUIResources.PrintCannotStart, log);
            Assert.Contains("Project Browser: " + PHMsgPanelResource.ViewPrintFailed, log);
            Assert.Contains("A101 - Floor Plans: " + PHMsgPanelResource.NotPrinted, log);
        }

        /// <summary>
        /// Prints the print list's views as a host started by the controller does, and gives the
        /// controller's log.
        /// </summary>
        private static string PrintWithController(params string[] namesAndIds)
        {
            bool isExportMessage;
            // Builds a controller over a new print list; StartPipeServer must come before the host
            // prints, since the host fetches its views through the pipe.
            PHController controller = new PHController(TestSupport.NewPrintList(namesAndIds), out isExportMessage);
            controller.StartPipeServer();
            try
            {
                UIApplication host = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
                new PrintHarnessCore(new ExternalCommandData(host)).PrintViews();
                // Answered only once the notices sent before it have been acted on.
                new PipeClient().SendMessage(ReceiveMessage.CanContinue);
            }
            finally
            {
                controller.Close(false);
            }
            return File.ReadAllText(controller.Logger.FullLogFileName);
        }
    }
}
