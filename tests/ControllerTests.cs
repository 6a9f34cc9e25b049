/*
 * Tests of the print controller: its entry point, the ViewDataMgr that hands out a print list's
 * views in order and records each one's status, and the ControllerHelper routines that poll
 * print-job status and add up temporary file sizes. One test starts a real job with the lp command
 * on a queue named PDF and reads the job id from lp's output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Revit.PrintHarness.PHUtility;
using Xunit;

namespace Revit.PrintHarness.Tests
{
    public class ControllerTests
    {
        /// <summary>
        /// Unique ids of the sample project's Level 1, Level 2 and A101 sheet; PrintingTests uses
        /// them to build print lists.
        /// </summary>
        internal const string LevelOneId = "6f1c2a3e-0b4d-4e8f-9a10-000000001001";
        internal const string LevelTwoId = "6f1c2a3e-0b4d-4e8f-9a10-000000001002";
        internal const string SheetId = "6f1c2a3e-0b4d-4e8f-9a10-000000002001";

        [Fact]
        public void MainRefusesAMissingPrintList()
        {
            // Main is non-public and static, on a type that is reached only by name, so it is
            // found through the assembly by reflection.
            MethodInfo main = typeof(PHController).Assembly.GetType("Revit.PrintHarness.PrintHarness").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            List<string> shown = new List<string>();
            // Records the text of each message box and answers it with OK; a print list path that
            // does not exist leads to exactly one CannotRunManually box.
            TestSupport.AnswerDialogs<object>(() => main.Invoke(null, new object[] { new string[] { "/no/such/list.xml" } }), box =>
            {
                shown.Add(TestSupport.MessageText(box));
                TestSupport.Click(box, "OK");
            });

            Assert.Equal(new[] { PHMsgPanelResource.CannotRunManually }, shown);
        }

        [Fact]
        public void ViewDataMgrKeepsTheViewsInOrderAndTellsTheirStatus()
        {
            // The views are built out of order; NextView hands them out by their order field, so a
            // comes first, then b, then c.
            ViewDataMgr views = new ViewDataMgr(new List<ViewInfo> { new ViewInfo("B", "FloorPlan", 1, "b"), new ViewInfo("A", "FloorPlan", 0, "a"), new ViewInfo("C", "Section", 2, "c") });
            bool isError;
            // Before the first NextView there is no current view, and that counts as done.
            Assert.True(views.IsCurrentViewDone);
            Assert.Equal("a", views.NextView());
            Assert.False(views.IsCurrentViewDone);
            // Paused combined with InSpool gives StatusPaused, and this is not an error.
            views.CurrentViewStatus = ItemStatus.InSpool | ItemStatus.Paused;
            Assert.Equal(PHMsgPanelResource.StatusPaused, views.GetViewStatusMsg(0, out isError));
            Assert.False(isError);
            views.CurrentViewStatus = ItemStatus.PrintJobCompleted;

            Assert.Equal("b", views.NextView());
            views.CurrentViewStatus = ItemStatus.CanceledByPrintJobStatus;
            Assert.Equal(PHMsgPanelResource.StatusCanceledByPrintJobStatus, views.GetViewStatusMsg(1, out isError));
            Assert.True(isError);
            // Index 2 is C, which has not been handed out yet: StatusNone, and this counts as an
            // error.
            Assert.Equal(PHMsgPanelResource.StatusNone, views.GetViewStatusMsg(2, out isError));
            Assert.True(views.HasUnprinted());

            Assert.Equal("c", views.NextView());
            // An error text set on a view becomes that view's status message.
            views.SetCurrentViewError("The view was not found in the project.");
            Assert.Equal("The view was not found in the project.", views.GetViewStatusMsg(2, out isError));
            Assert.True(isError);
            // Past the last view NextView gives null, and all three count as finished.
            Assert.Null(views.NextView());
            Assert.Equal(3, views.FinishedViewCount);
            Assert.False(views.HasUnprinted());
            // B was canceled and C has an error text; only A completed.
            Assert.Equal(new[] { "B", "C" }, views.GetErrorViews().Select(view => view.m_name));
            // The list items follow the order field, not the order of construction.
            Assert.Equal(new[] { "A", "B", "C" }, views.ListViewItems.Select(item => item.Text));
        }

        [Fact]
        public void UpdatePrintJobStatusLeavesFinalStatesAndCountsAJobWithoutIdAsCompleted()
        {
            ViewDataMgr views = new ViewDataMgr(new List<ViewInfo> { new ViewInfo("A", "FloorPlan", 0, "a") });
            views.NextView();
            // With the status that NextView leaves, the helper throws instead of polling.
            Assert.Throws<InvalidOperationException>(() => ControllerHelper.UpdatePrintJobStatus("PDF", views));

            views.CurrentViewStatus = ItemStatus.CanceledByPrintJobStatus;
            // A final status is left unchanged.
            ControllerHelper.UpdatePrintJobStatus("PDF", views);
            Assert.Equal(ItemStatus.CanceledByPrintJobStatus, views.CurrentViewStatus);

            views.CurrentViewStatus = ItemStatus.InSpool;
            // A job id of -1 means there is no job to poll, so the view counts as completed.
            views.CurrentViewJobId = -1;
            ControllerHelper.UpdatePrintJobStatus("PDF", views);
            Assert.Equal(ItemStatus.PrintJobCompleted, views.CurrentViewStatus);
        }

        [Fact]
        public void UpdatePrintJobStatusReportsAHeldJobAsPausedAndACanceledOneAsDeleted()
        {
            string file = Path.Combine(TestSupport.NewFolder(), "page.txt");
            File.WriteAllText(file, "page");
            // -H hold queues the file held on the PDF printer; lp prints the request id as PDF-n,
            // which the regex picks out.
            Process lp = Process.Start(new ProcessStartInfo("lp", "-d PDF -H hold \"" + file + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            ViewDataMgr views = new ViewDataMgr(new List<ViewInfo> { new ViewInfo("A", "FloorPlan", 0, "a") });
            views.NextView();
            views.CurrentViewJobId = int.Parse(Regex.Match(lp.StandardOutput.ReadToEnd(), @"PDF-(\d+)").Groups[1].Value);
            views.CurrentViewStatus = ItemStatus.InSpool;
            // A held job reads as Paused.
            ControllerHelper.UpdatePrintJobStatus("PDF", views);
            Assert.Equal(ItemStatus.Paused, views.CurrentViewStatus);

            // After the job is canceled, the next poll reports Deleted.
            PrintUtility.CancelPrintJob("PDF", views.CurrentViewJobId);
            ControllerHelper.UpdatePrintJobStatus("PDF", views);
            Assert.Equal(ItemStatus.Deleted, views.CurrentViewStatus);
        }

        [Fact]
        public void DirectoryFilesSizeCountsTheHostsTemporaryFilesOnly()
        {
            string folder = TestSupport.NewFolder();
            File.WriteAllText(Path.Combine(folder, "revittemp_1"), "0123456789");
            File.WriteAllText(Path.Combine(folder, "revittemp_2.tmp"), "01234");
            File.WriteAllText(Path.Combine(folder, "other"), "0123456789");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "sub", "revittemp_3"), "0123456789");

            // 15 is the 10 bytes of revittemp_1 plus the 5 bytes of revittemp_2.tmp; "other" and
            // the file in the subfolder are not counted.
            Assert.Equal(15, ControllerHelper.DirectoryFilesSize(folder));
        }
    }
}
