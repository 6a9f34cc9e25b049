namespace Revit.PrintHarness.PHUtility
{
    using System;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// Categories of the log's lines.
    /// </summary>
    public static class LogCategory
    {
        public const string Error = "Error";
        public const string Info = "Info";
    }

    /// <summary>
    /// Appends Trace output to the log file, each line with its time.
    /// </summary>
    public class PrintHarnessTraceListener : TextWriterTraceListener
    {
        /// <summary>
        /// Written last in a run.
        /// </summary>
        public static readonly string EndLine = new string('-', 72);

        private readonly string m_fullLogFileName;

        public string FullLogFileName
        {
            get { return m_fullLogFileName; }
        }

        public PrintHarnessTraceListener(string fullLogFileName)
            : base(new StreamWriter(fullLogFileName, true))
        {
            m_fullLogFileName = fullLogFileName;
        }

        public override void WriteLine(string message)
        {
            base.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + message);
            Flush();
        }
    }
}
