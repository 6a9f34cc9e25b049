using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Revit.PrintHarness.PHUtility;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Revit.PrintHarness.Tests
{
    internal static class TestSupport
    {
        public static readonly string SampleProject = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleProject.xml");

        /// <summary>
        /// Runs before the first test: the selection history is kept in an application-data
        /// folder of the test run's own, so the user's is never touched.
        /// </summary>
        [ModuleInitializer]
        internal static void UseOwnApplicationData()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", NewFolder());
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "PrintHarnessTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A print list of the sample project, as the add-in saves it: name and unique id of each
        /// view in turn.
        /// </summary>
        public static string NewPrintList(params string[] namesAndIds)
        {
            List<ViewInfo> views = new List<ViewInfo>();
            for (int i = 0; i < namesAndIds.Length; i += 2)
                views.Add(new ViewInfo(namesAndIds[i], "FloorPlan", i / 2, namesAndIds[i + 1]));
            Storage list = Storage.New(NewFolder(), new PrintHarnessList("", "HostStandIn.exe", SampleProject, "", "", "", "", views, 35011));
            list.Save();
            return list.XMLFilePath;
        }

        /// <summary>
        /// A host session with the project active, as the host stand-in opens it.
        /// </summary>
        public static UIApplication OpenProject(string path)
        {
            UIApplication application = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            application.OpenAndActivateDocument(path);
            return application;
        }

        /// <summary>
        /// Runs code that shows modal dialogs; each dialog, once shown, goes to answer, which
        /// closes it.
        /// </summary>
        public static T AnswerDialogs<T>(Func<T> run, Action<Form> answer)
        {
            using (Timer timer = new Timer())
            {
                timer.Interval = 300;
                timer.Tick += delegate
                {
                    Form shown = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Visible);
                    if (shown == null)
                        return;
                    timer.Stop();
                    answer(shown);
                    timer.Start();
                };
                timer.Start();
                return run();
            }
        }

        /// <summary>
        /// Answers a dialog or message box with the button of that text.
        /// </summary>
        public static void Click(Form dialog, string buttonText)
        {
            Find<Button>(dialog).First(button => button.Text.Replace("&", string.Empty) == buttonText).PerformClick();
        }

        /// <summary>
        /// The text of a message box, as the runtime's message box keeps it.
        /// </summary>
        public static string MessageText(Form box)
        {
            return (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
        }

        public static IEnumerable<T> Find<T>(Control root) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                if (child is T)
                    yield return (T)child;
                foreach (T found in Find<T>(child))
                    yield return found;
            }
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Marks a method the runtime calls when the test assembly is loaded.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
