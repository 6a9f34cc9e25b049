/*
 * Tests of the shared utilities: the pipe client against a server thread built with PipeHelper,
 * the selection history's cap and order, template matching of dialog texts, and contextual help
 * opened through xdg-open. Each test works on its own temporary files or on the configuration
 * folder set up by TestSupport.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Revit.PrintHarness.HistoricalSelection;
using Revit.PrintHarness.PHUtility;
using Xunit;

namespace Revit.PrintHarness.Tests
{
    public class PHUtilityTests
    {
        [Fact]
        public void PipeClientExchangesOneMessageAndOneReplyAConnection()
        {
            List<string> received = new List<string>();
            // One reply for each message the client sends; the server loop ends once all four
            // replies are used.
            Queue<string> replies = new Queue<string>(new[] { "/projects/tower.xml", PHPipeInfo.EmptyStringGUID, "ok", "ok" });
            IntPtr server = PipeHelper.CreateServer(PHPipeInfo.PHPipeName);
            // Each pass accepts one connection, reads one message, writes one reply and
            // disconnects, so every client call opens a new connection.
            Thread serving = new Thread(delegate()
            {
                while (replies.Count > 0)
                {
                    PipeHelper.WaitForClient(server);
                    received.Add(PipeHelper.ReadData(server));
                    PipeHelper.WriteData(server, replies.Dequeue());
                    PipeHelper.Disconnect(server);
                }
            });
            serving.Start();
            try
            {
                PipeClient client = new PipeClient();
                Assert.Equal("/projects/tower.xml", client.GetRevitProjectFileFromPHL());
                // The reply EmptyStringGUID means there is no next view, so the client gives null.
                Assert.Null(client.GetNextViewFromPHL());
                client.PostJobError("line 1" + Environment.NewLine + "line 2");
                client.PostFatalErrorInfor("fatal");
                // Joining within ten seconds shows that the server took all four messages.
                Assert.True(serving.Join(10000));
            }
            finally
            {
                // The server handle is closed even when an assert above fails.
                PipeHelper.CloseServer(server);
            }

            // A request is a command word; job and fatal errors add SeparatorGUID and then the
            // text with its line breaks kept, and the fatal error also ends with NoWaitMsgBackID.
            Assert.Equal(new[]
            {
                "PrintJobFileName",
                "NextView",
                "SetJobError" + PHPipeInfo.SeparatorGUID + "line 1" + Environment.NewLine + "line 2",
                "SetFatalError" + PHPipeInfo.SeparatorGUID + "fatal" + PHPipeInfo.NoWaitMsgBackID,
            }, received);
        }

        [Fact]
        public void SelectionHistoryKeepsTheHundredMostRecentDocumentsFirst()
        {
            HistoricalSelectionInfo history = HistoricalSelectionInfo.GetHistoricalSelection();
            // 102 inserts, then doc50 again: doc0 and doc1 drop off the end, and doc50 moves to
            // the front instead of appearing twice, which leaves doc50, then doc101 down to doc2.
            for (int i = 0; i < 102; i++)
            {
                history.InsertFront(new DocSelectionInfo("doc" + i, new List<SelectedViewInfo> { new SelectedViewInfo("view" + i, null) }));
            }
            history.InsertFront(new DocSelectionInfo("doc50", new List<SelectedViewInfo> { new SelectedViewInfo("again", "Floor Plans") }));
            Assert.True(history.Save());

            List<DocSelectionInfo> read = HistoricalSelectionInfo.GetHistoricalSelection().HistoricalDocuments;
            Assert.Equal(100, read.Count);
            Assert.Equal(new[] { "doc50", "doc101", "doc100" }, read.Take(3).Select(doc => doc.DocProjectInfoId));
            Assert.Equal("doc2", read.Last().DocProjectInfoId);
            // Inserting a document again also replaces its stored views and their tag.
            Assert.Equal("again", read[0].SelectedViews.Single().ViewId);
            Assert.Equal("Floor Plans", read[0].SelectedViews.Single().Tag);
        }

        [Fact]
        public void CompareMatchesADialogTextWithATemplateWhosePlaceholdersStandForAnyText()
        {
            string driverIncompatible = new LocalizationUtilities().DriverIncompatible;
            Assert.True(LocalizationUtilities.Compare(driverIncompatible, "PDF: The printer driver is incompatible with the current print settings."));
            // {0}, %1 and %s each stand for any text.
            Assert.True(LocalizationUtilities.Compare("Sheet {0} of %1 (%s)", "Sheet 2 of 7 (A1)"));
            Assert.False(LocalizationUtilities.Compare(driverIncompatible, "PDF: The print job was cancelled."));
            // Text outside the placeholders must match exactly, so '.' against '!' fails.
            Assert.False(LocalizationUtilities.Compare("Sheet %d.", "Sheet 2!"));
        }

        [Fact]
        public void HelpOpensTheHelpPageAtItsTopicWithXdgOpen()
        {
            string folder = TestSupport.NewFolder();
            string received = Path.Combine(folder, "received");
            // A stub xdg-open that is found first on PATH writes its arguments to a temporary file
            // and renames it, so the poll below never reads a half-written file.
            File.WriteAllText(Path.Combine(folder, "xdg-open"), "#!/bin/sh\necho \"$@\" > \"$0.tmp\" && mv \"$0.tmp\" \"" + received + "\"\n");
            Process.Start("chmod", "+x \"" + Path.Combine(folder, "xdg-open") + "\"").WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            string error = null;
            Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + path);
            try
            {
                // Any message box shown counts as an error, and its text is kept.
                TestSupport.AnswerDialogs(() => { ContextHelp.ShowContextualHelp("HID_BP_SELECT"); return 0; }, box => { error = TestSupport.MessageText(box); TestSupport.Click(box, "OK"); });
                // The stub may finish after ShowContextualHelp returns, so the test polls for up
                // to ten seconds, 100 times at 100 ms.
                for (int i = 0; i < 100 && !File.Exists(received); i++)
                    Thread.Sleep(100);
            }
            finally
            {
                // PATH is restored even if help throws.
                Environment.SetEnvironmentVariable("PATH", path);
            }

            Assert.Null(error);
            // The help page opens as a file URL with the topic as its fragment.
            Assert.StartsWith("file:///", File.ReadAllText(received));
            Assert.EndsWith("PrintHarnessHelp.html#HID_BP_SELECT", File.ReadAllText(received).TrimEnd());
        }
    }
}
