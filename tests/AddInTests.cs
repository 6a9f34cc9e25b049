/*
 * Tests of the add-in's external command and its selection dialog, run against a sample project
 * opened through TestSupport.OpenProject. RunDialog runs PrintHarnessAPI.Execute, passes the
 * dialog once it shows to a callback, and then closes it. Inside the callback a test finds
 * controls by name or type and simulates keys by calling Control's protected key handlers through
 * reflection. It stores what it sees in locals and asserts on them after the command returns.
 * Outline positions are used throughout: Nodes[0] is Views, Nodes[1] is Sheets and Nodes[2] is
 * View/Sheet Sets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using View = Autodesk.Revit.DB.View;
using Autodesk.Revit.UI;
using Revit.PrintHarness.PHUtility;
using Xunit;
using TriStateTree = Revit.PrintHarness.TriStateMultiSelTreeView.TriStateMultiSelTreeView;

namespace Revit.PrintHarness.Tests
{
    public class AddInTests
    {
        /// <summary>
        /// Texts the order list shows for the sample project's two floor plans and two sheets: a
        /// view reads as group - name and a sheet as number - name, as the PHView test below
        /// checks.
        /// </summary>
        private const string LevelOne = "Floor Plans - Level 1";
        private const string LevelTwo = "Floor Plans - Level 2";
        private const string SheetA101 = "A101 - Floor Plans";
        private const string SheetA201 = "A201 - Elevations";

        [Fact]
        public void CommandRefusesAFamilyDocumentAndAnUnsavedProject()
        {
            string folder = TestSupport.NewFolder();
            string family = Path.Combine(folder, "family.xml");
            // A project file whose root carries family="true" opens as a family document, which
            // the command refuses with Failed.
            File.WriteAllText(family, "<Project family=\"true\" />");
            string message;
            Assert.Equal(Result.Failed, Run(TestSupport.OpenProject(family), out message));
            Assert.Equal(PHUIResources.NotSupportFamilyDocument, message);

            string unsaved = Path.Combine(folder, "unsaved.xml");
            // The copy is opened and then its file is deleted, so the active document has no file
            // on disk and the command reports it as not saved.
            File.Copy(TestSupport.SampleProject, unsaved);
            UIApplication application = TestSupport.OpenProject(unsaved);
            File.Delete(unsaved);
            Assert.Equal(Result.Failed, Run(application, out message));
            Assert.Equal(PHUIResources.ProjectNotSaved, message);
        }

        [Fact]
        public void DialogShowsTheViewsByGroupTheSheetsAndTheSets()
        {
            string[] tree = null;
            // Describe flattens the tree depth first with one leading space per level, so the
            // expected array below reads as an outline; the callback only reads and changes
            // nothing.
            Result result = RunDialog(TestSupport.OpenProject(TestSupport.SampleProject), form => tree = Describe(Tree(form).Nodes, string.Empty));

            // RunDialog closes the form without confirming it, and the command gives Cancelled for
            // that.
            Assert.Equal(Result.Cancelled, result);
            Assert.Equal(new[]
            {
                "Views", " Floor Plans", "  Level 1", "  Level 2", " Ceiling Plans", "  Level 1", " Elevations", "  South",
                " Sections", "  Section 1", " 3D Views", "  {3D}", " Schedules", "  Door Schedule",
                "Sheets", " " + SheetA101, " " + SheetA201,
                "View/Sheet Sets", " Plans", "  Level 1", "  Level 2", "  " + SheetA101,
            }, tree);
        }

        [Fact]
        public void CheckingAGroupAddsItsViewsToTheOrderAndUncheckingRemovesThem()
        {
            string[] checkedViews = null, uncheckedViews = null;
            int parentState = -1;
            RunDialog(TestSupport.OpenProject(TestSupport.SampleProject), form =>
            {
                // Nodes[0].Nodes[0] is the Floor Plans group under Views; checking it adds both of
                // its plans to the order list.
                TreeNode floorPlans = Tree(form).Nodes[0].Nodes[0];
                Toggle(form, floorPlans);
                checkedViews = Names(form);
                // ImageIndex holds a node's check state; Views has only one of its groups checked,
                // so it shows GreyChecked.
                parentState = floorPlans.Parent.ImageIndex;
                Toggle(form, floorPlans);
                uncheckedViews = Names(form);
            });

            Assert.Equal(new[] { LevelOne, LevelTwo }, checkedViews);
            Assert.Equal((int)TriStateMultiSelTreeView.CheckState.GreyChecked, parentState);
            Assert.Empty(uncheckedViews);
        }

        [Fact]
        public void OrderListMovesDeletesAndSortsTheItems()
        {
            List<string[]> steps = new List<string[]>();
            int sheetState = -1;
            RunDialog(TestSupport.OpenProject(TestSupport.SampleProject), form =>
            {
                // Checks the whole Sheets branch and then Floor Plans, giving the order A101,
                // A201, Level 1, Level 2.
                Toggle(form, Tree(form).Nodes[1]);
                Toggle(form, Tree(form).Nodes[0].Nodes[0]);
                Get<TabControl>(form, "tabControl").SelectedIndex = 1;
                ListBox order = Get<ListBox>(form, "listBoxOrder");

                // ClearSelected comes before each SelectedIndex so that the item about to move is
                // the only one selected.
                order.ClearSelected();
                order.SelectedIndex = 3;
                Get<Button>(form, "btnUp").PerformClick();
                steps.Add(Names(form));
                order.ClearSelected();
                order.SelectedIndex = 0;
                Get<Button>(form, "btnDown").PerformClick();
                steps.Add(Names(form));
                // Sorting by text gives A101, A201, Level 1, Level 2; the selection stays on A101,
                // which moves from index 1 to index 0.
                Get<Button>(form, "btnSort").PerformClick();
                steps.Add(Names(form));
                // Delete removes A101, the item still selected after the sort, which shows that
                // the selection follows the item and not the index.
                Get<Button>(form, "btnDelete").PerformClick();
                steps.Add(Names(form));
                // Removing an item from the order list unchecks its node in the tree;
                // Nodes[1].Nodes[0] is the A101 sheet.
                sheetState = Tree(form).Nodes[1].Nodes[0].ImageIndex;
                // The keys go to the form itself rather than to the list: Ctrl+A selects every
                // item, and Delete then empties the list.
                KeyUp(form, Keys.Control | Keys.A);
                KeyUp(form, Keys.Delete);
                steps.Add(Names(form));
            });

            Assert.Equal(new[] { SheetA101, SheetA201, LevelTwo, LevelOne }, steps[0]);
            Assert.Equal(new[] { SheetA201, SheetA101, LevelTwo, LevelOne }, steps[1]);
            Assert.Equal(new[] { SheetA101, SheetA201, LevelOne, LevelTwo }, steps[2]);
            Assert.Equal(new[] { SheetA201, LevelOne, LevelTwo }, steps[3]);
            Assert.Equal((int)TriStateMultiSelTreeView.CheckState.Unchecked, sheetState);
            Assert.Empty(steps[4]);
        }

        [Fact]
        public void PrintListHoldsTheViewsInTheOrderListsOrder()
        {
            UIApplication application = TestSupport.OpenProject(TestSupport.SampleProject);
            Storage printList = null;
            RunDialog(application, form =>
            {
                // Checking the Plans set adds its members in set order: Level 1, Level 2, A101.
                Toggle(form, Tree(form).Nodes[2].Nodes[0]);
                Get<TabControl>(form, "tabControl").SelectedIndex = 1;
                Get<ListBox>(form, "listBoxOrder").ClearSelected();
                // Index 2 is A101, and two moves up bring it to the top.
                Get<ListBox>(form, "listBoxOrder").SelectedIndex = 2;
                Get<Button>(form, "btnUp").PerformClick();
                Get<Button>(form, "btnUp").PerformClick();
                // CreatePHL saves the current order list as a print list and returns the Storage
                // it wrote.
                printList = Find<RViewOrderList>(form).CreatePHL(application);
            });

            // The list is read back from disk, so the asserts check what was written rather than
            // the object in memory.
            PrintHarnessList read = Storage.Load(printList.XMLFilePath).PrintHarnessList;
            Assert.Equal(Path.GetTempPath(), Path.GetDirectoryName(printList.XMLFilePath) + Path.DirectorySeparatorChar);
            // A second Storage.New in the same temp folder gets a different path, so two print
            // lists do not share a file.
            Assert.NotEqual(printList.XMLFilePath, Storage.New(Path.GetTempPath(), read).XMLFilePath);
            Assert.Equal(TestSupport.SampleProject, read.RevitSourcePath);
            // FileVersion holds the path of the running process's executable.
            Assert.Equal(Process.GetCurrentProcess().MainModule.FileName, read.FileVersion);
            // Order is the zero-based position after the moves: A101 is at 0, Level 1 at 1 and
            // Level 2 at 2.
            Assert.Equal(new[] { SheetA101 + ":0", LevelOne + ":1", LevelTwo + ":2" }, read.Views.Select(view => view.Name + ":" + view.Order));
            Assert.Equal("6f1c2a3e-0b4d-4e8f-9a10-000000002001", read.Views[0].UniqueId);
        }

        [Fact]
        public void ResetRestoresTheSelectionSavedWhenTheDialogLastClosed()
        {
            string project = Path.Combine(TestSupport.NewFolder(), "project.xml");
            File.Copy(TestSupport.SampleProject, project);
            // First run: checks A201 and then the Plans set, so the order list is A201, Level 1,
            // Level 2, A101 when the dialog closes.
            RunDialog(TestSupport.OpenProject(project), form =>
            {
                Toggle(form, Tree(form).Nodes[1].Nodes[1]);
                Toggle(form, Tree(form).Nodes[2].Nodes[0]);
            });

            string[] restored = null;
            RunDialog(TestSupport.OpenProject(project), form =>
            {
                // The second run first changes the selection by checking Elevations, so the
                // restored list shows that Reset discarded this change.
                Toggle(form, Tree(form).Nodes[0].Nodes[2]);
                Get<Button>(form, "btnResetSelection").PerformClick();
                restored = Names(form);
            });

            // The restored list is the first run's order, not a re-sort and not the second run's
            // selection.
            Assert.Equal(new[] { SheetA201, LevelOne, LevelTwo, SheetA101 }, restored);
        }

        [Fact]
        public void PHViewLabelsViewsByGroupAndSheetsByNumberAndName()
        {
            Document document = TestSupport.OpenProject(TestSupport.SampleProject).ActiveUIDocument.Document;
            PHView names = new PHView();
            // Builds the element's unique id from the shared prefix and the given suffix, and
            // casts the element to a view.
            Func<string, View> view = id => (View)document.GetElement("6f1c2a3e-0b4d-4e8f-9a10-00000000" + id);

            Assert.Equal(LevelOne, names.ViewFullName(view("1001")));
            Assert.Equal("Ceiling Plans", names.ViewGroup(view("1003")));
            Assert.Equal("3D Views - {3D}", names.ViewFullName(view("1006")));
            Assert.Equal(PHUIResources.ViewGroupInternal, names.ViewGroup(view("1008")));
            // For a sheet, ViewGroup and ViewFullName both give number - name.
            Assert.Equal(SheetA101, names.ViewGroup(view("2001")));
            Assert.Equal(SheetA101, names.ViewFullName(view("2001")));
            Assert.Equal("Level 1", names.ViewName(view("1001")));
            // A null view gives an empty name rather than an exception.
            Assert.Equal(string.Empty, names.ViewFullName(null));
        }

        private static Result Run(UIApplication application, out string message)
        {
            // Execute takes the message by ref; on failure it holds the text that the first test
            // compares with resource strings.
            message = string.Empty;
            return new PrintHarnessAPI().Execute(new ExternalCommandData(application), ref message, new ElementSet());
        }

        /// <summary>
        /// Runs the command on the project; once the selection dialog shows, act works in it and
        /// the dialog is closed.
        /// </summary>
        private static Result RunDialog(UIApplication application, Action<Form> act)
        {
            string message;
            return TestSupport.AnswerDialogs(() => Run(application, out message), form =>
            {
                act(form);
                // act runs first and Close follows, so the command's result is what it returns for
                // a dialog closed without OK.
                form.Close();
            });
        }

        private static TriStateTree Tree(Form form)
        {
            return Get<TriStateTree>(form, "treeViewPH");
        }

        private static T Get<T>(Form form, string name) where T : Control
        {
            // Searches every descendant because the flag is true; Single throws when the name is
            // missing or matches more than one control.
            return (T)form.Controls.Find(name, true).Single();
        }

        private static T Find<T>(Form form) where T : Control
        {
            // Looks the control up by type instead of name; Single expects exactly one such
            // control on the form.
            return TestSupport.Find<T>(form).Single();
        }

        private static string[] Names(Form form)
        {
            // Item texts of the order list, in display order.
            return Find<RViewOrderList>(form).Items.Select(node => node.ToString()).ToArray();
        }

        private static string[] Describe(TreeNodeCollection nodes, string indent)
        {
            // Each node comes before its children, and the children get one more space of indent.
            return nodes.Cast<TreeNode>().SelectMany(node => new[] { indent + node.Text }.Concat(Describe(node.Nodes, indent + " "))).ToArray();
        }

        /// <summary>
        /// Selects the node and presses Space, as a user checks or unchecks it.
        /// </summary>
        private static void Toggle(Form form, TreeNode node)
        {
            Tree(form).SelectedNode = node;
            // Space on the selected node toggles its check state, as a user's keystroke does.
            Press(Tree(form), "OnKeyDown", Keys.Space);
        }

        private static void KeyUp(Form form, Keys keys)
        {
            // Sends the keys to the form's own OnKeyUp, not to a focused child control.
            Press(form, "OnKeyUp", keys);
        }

        private static void Press(Control control, string handler, Keys keys)
        {
            // The handlers are protected, so they are found and called through reflection; Invoke
            // dispatches virtually, so an override in the tree view or the form runs too.
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new KeyEventArgs(keys) });
        }
    }
}
