// Stand-in for the CAD host's application services (Autodesk.Revit.ApplicationServices).
namespace Autodesk.Revit.ApplicationServices
{
    using System.Diagnostics;
    using System.IO;
    using Autodesk.Revit.DB;

    public class Application
    {
        /// <summary>
        /// The host records the commands it runs in a journal in the temporary folder.
        /// </summary>
        public Application()
        {
            RecordingJournalFilename = Path.Combine(Path.GetTempPath(), "journal." + Process.GetCurrentProcess().Id + ".txt");
        }

        public string VersionName
        {
            get { return "Host Stand-in"; }
        }

        public string VersionNumber
        {
            get { return "1"; }
        }

        public string VersionBuild
        {
            get { return typeof(Application).Assembly.GetName().Version.ToString(); }
        }

        public string RecordingJournalFilename { get; private set; }

        public Document OpenDocumentFile(string fileName)
        {
            return new Document(fileName);
        }
    }

    public class ControlledApplication
    {
    }
}
