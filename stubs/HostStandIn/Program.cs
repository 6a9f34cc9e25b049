// Stand-in for the CAD host program. Given a project file of the stand-in's own format, it opens
// it as the active document, starts the add-ins that the manifests (*.addin) beside it name, runs
// their commands and prints each command's result. Given a journal file, it replays it instead:
// a line naming an add-in's command class runs that command, a built-in command id (ID_...) runs
// the add-in binding bound to it.
namespace HostStandIn
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Xml;
    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;

    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 1 || !File.Exists(args[0]))
            {
                Console.WriteLine("Usage: HostStandIn <project file | journal file>");
                return 2;
            }

            UIApplication application = new UIApplication(new Application());
            UIControlledApplication controlledApplication = new UIControlledApplication(application);
            List<IExternalApplication> started = new List<IExternalApplication>();
            Dictionary<string, Type> commands = new Dictionary<string, Type>();
            foreach (string manifest in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.addin"))
            {
                LoadAddIns(manifest, controlledApplication, started, commands);
            }

            if (File.ReadAllText(args[0]).TrimStart().StartsWith("<"))
            {
                application.OpenAndActivateDocument(args[0]);
                foreach (Type command in commands.Values)
                {
                    RunCommand(application, command);
                }
            }
            else
            {
                foreach (string line in File.ReadAllLines(args[0]))
                {
                    Type command;
                    if (commands.TryGetValue(line.Trim(), out command))
                        RunCommand(application, command);
                    else if (line.Trim().StartsWith("ID_"))
                        application.PostCommand(RevitCommandId.LookupCommandId(line.Trim()));
                }
            }

            foreach (IExternalApplication addIn in started)
            {
                addIn.OnShutdown(controlledApplication);
            }
            return 0;
        }

        /// <summary>
        /// Starts each application that the manifest names, reporting a failed start and going
        /// on, and collects its commands.
        /// </summary>
        private static void LoadAddIns(string manifest, UIControlledApplication controlledApplication,
            List<IExternalApplication> started, Dictionary<string, Type> commands)
        {
            XmlDocument document = new XmlDocument();
            document.Load(manifest);
            foreach (XmlElement addIn in document.GetElementsByTagName("AddIn"))
            {
                string assemblyPath = Path.Combine(Path.GetDirectoryName(manifest), addIn["Assembly"].InnerText);
                Type type = Assembly.LoadFrom(assemblyPath).GetType(addIn["FullClassName"].InnerText, true);
                if (addIn.GetAttribute("Type") == "Command")
                {
                    commands.Add(type.FullName, type);
                    continue;
                }

                IExternalApplication application = (IExternalApplication)Activator.CreateInstance(type);
                try
                {
                    application.OnStartup(controlledApplication);
                    started.Add(application);
                }
                catch (Exception e)
                {
                    Console.WriteLine("The add-in " + type.FullName + " failed to start: " + e.Message);
                }
            }
        }

        private static void RunCommand(UIApplication application, Type type)
        {
            File.AppendAllText(application.Application.RecordingJournalFilename, type.FullName + Environment.NewLine);
            string message = string.Empty;
            IExternalCommand command = (IExternalCommand)Activator.CreateInstance(type);
            Result result = command.Execute(new ExternalCommandData(application), ref message, new ElementSet());
            Console.WriteLine(type.FullName + ": " + result + (string.IsNullOrEmpty(message) ? string.Empty : " - " + message));
        }
    }
}
