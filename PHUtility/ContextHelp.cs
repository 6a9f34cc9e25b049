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
                Process.Start(new Uri(Path.GetFullPath(Path.Combine(folder, HelpFileName))).AbsoluteUri + "#" + topicId);
            }
            catch (Exception e)
            {
                PHMessageBox.ShowError(e.Message);
            }
        }
    }
}
