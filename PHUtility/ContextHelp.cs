namespace Revit.PrintHarness.PHUtility
{
    using System;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// Opens the help page beside this assembly at a topic.
    /// </summary>
    public static class ContextHelp
    {
        public const string HelpFileName = "PrintHarnessHelp.html";

        public static void ShowContextualHelp(string topicId)
        {
            try
            {
                string folder = Path.GetDirectoryName(typeof(ContextHelp).Assembly.Location);
                Open(new Uri(Path.GetFullPath(Path.Combine(folder, HelpFileName))).AbsoluteUri + "#" + topicId);
            }
            catch (Exception e)
            {
                PHMessageBox.ShowError(e.Message);
            }
        }

        /// <summary>
        /// Opens a file or URL with the program the desktop gives it: the shell on Windows,
        /// xdg-open elsewhere.
        /// </summary>
        public static Process Open(string fileOrUrl)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                return Process.Start(fileOrUrl);
            return Process.Start(new ProcessStartInfo("xdg-open", "\"" + fileOrUrl + "\"") { UseShellExecute = false });
        }
    }
}
