/*
 * Lists and cancels a printer's jobs and finds a process's parent, choosing Windows or Linux calls
 * at run time. On Windows, jobs come from the spooler through winspool. Elsewhere they come from
 * CUPS through libcups, and each record becomes a JOB_INFO_1 with only JobId and Status filled,
 * Status holding spooler bits mapped from the IPP state, so callers read one shape either way.
 * Each printer handle is opened for a single call and closed in a finally block. Failures surface
 * as exceptions: Win32Exception carrying the last Win32 error, or InvalidOperationException
 * carrying the CUPS error text.
 */
namespace Revit.PrintHarness.PHUtility
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing.Printing;
    using System.IO;
    using System.Runtime.InteropServices;

    /// <summary>
    /// JOB_STATUS_* bits of the print spooler.
    /// </summary>
    [Flags]
    public enum PrintJobStatus
    {
        /// <summary>
        /// A job's Status may hold several of these bits at once; for example, 0x18 is Spooling
        /// together with Printing.
        /// </summary>
        Paused = 0x1,
        Error = 0x2,
        Deleting = 0x4,
        Spooling = 0x8,
        Printing = 0x10,
        Offline = 0x20,
        PaperOut = 0x40,
        Printed = 0x80,
        Deleted = 0x100,
    }

    /// <summary>
    /// The spooler's JOB_INFO_1 record.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct JOB_INFO_1
    {
        /// <summary>
        /// Fields follow the native layout in order and type, since PtrToStructure copies by
        /// position. The string fields are native pointers that marshaling copies into managed
        /// strings.
        /// </summary>
        public int JobId;
        public string pPrinterName;
        public string pMachineName;
        public string pUserName;
        public string pDocument;
        public string pDatatype;
        public string pStatus;
        public int Status;
        public int Priority;
        public int Position;
        public int TotalPages;
        public int PagesPrinted;
        /// <summary>
        /// Embedded by value, as in the native record.
        /// </summary>
        public SYSTEMTIME Submitted;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SYSTEMTIME
    {
        /// <summary>
        /// Eight 16-bit fields in the native order.
        /// </summary>
        public short wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
    }

    public static class PrintUtility
    {
        /// <summary>
        /// The SetJob command code that cancels a job.
        /// </summary>
        private const int JOB_CONTROL_CANCEL = 1;
        /// <summary>
        /// Makes the snapshot hold processes only.
        /// </summary>
        private const uint TH32CS_SNAPPROCESS = 0x2;
        /// <summary>
        /// The IPP number of the pending state, the first entry of IppJobStatus.
        /// </summary>
        private const int IPP_JSTATE_PENDING = 3;

        /// <summary>
        /// The spooler bits for each IPP job state from pending on: a pending job has none, so it
        /// counts as still printing.
        /// </summary>
        private static readonly PrintJobStatus[] IppJobStatus = { 0, PrintJobStatus.Paused, PrintJobStatus.Printing, PrintJobStatus.Error, PrintJobStatus.Deleted, PrintJobStatus.Error, PrintJobStatus.Printed };

        /// <summary>
        /// Where the spooler API is missing, CUPS is the print spooler.
        /// </summary>
        private static bool HasSpoolerApi
        {
            // Only the Windows NT family counts as having the spooler; every other platform goes
            // to libcups.
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        public static string GetDefaultPrinterName()
        {
            // A new PrinterSettings starts on the system's default printer, so its PrinterName is
            // that printer's name.
            return new PrinterSettings().PrinterName;
        }

        /// <summary>
        /// Reads the parent from /proc where it exists, else from a process snapshot.
        /// </summary>
        public static int GetParentProcessId(int processId)
        {
            string statFile = "/proc/" + processId + "/stat";
            if (File.Exists(statFile))
            {
                // The name field may hold spaces, so the fields are counted after its ')'.
                string stat = File.ReadAllText(statFile);
                // Example: "1234 (my app) S 567 ..." leaves "S 567 ..." after the ") ", so
                // fields[0] is the state and fields[1] is the parent id 567.
                string[] fields = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
                return int.Parse(fields[1]);
            }

            IntPtr snapshot = CreateToolhelp32Snapshot(TH32CS_SNAPPROCESS, 0);
            try
            {
                PROCESSENTRY32 entry = new PROCESSENTRY32();
                // The API reads dwSize to know the record's size, so it is set before the first
                // call.
                entry.dwSize = (uint)Marshal.SizeOf(typeof(PROCESSENTRY32));
                // Walks the snapshot entry by entry until the id matches or no entry is left.
                for (bool found = Process32First(snapshot, ref entry); found; found = Process32Next(snapshot, ref entry))
                {
                    if (entry.th32ProcessID == processId)
                        return (int)entry.th32ParentProcessID;
                }
            }
            finally
            {
                // Runs on every path, including the early return from inside the loop.
                CloseHandle(snapshot);
            }

            // Reached when no snapshot entry has the id.
            throw new ArgumentException("No such process.", "processId");
        }

        public static List<JOB_INFO_1> EnumJobsFromPrinter(string printerName)
        {
            if (!HasSpoolerApi)
                return EnumCupsJobs(printerName);

            List<JOB_INFO_1> jobs = new List<JOB_INFO_1>();
            IntPtr printer = OpenPrinterHandle(printerName);
            try
            {
                int needed, returned;
                // This first call passes no buffer only to learn the byte count needed in needed;
                // its false return is expected and ignored.
                EnumJobs(printer, 0, int.MaxValue, 1, IntPtr.Zero, 0, out needed, out returned);
                IntPtr buffer = Marshal.AllocHGlobal(needed);
                try
                {
                    // The second call fills the buffer, and returned gives the count of records at
                    // its start.
                    if (!EnumJobs(printer, 0, int.MaxValue, 1, buffer, needed, out needed, out returned))
                        throw new Win32Exception();

                    int size = Marshal.SizeOf(typeof(JOB_INFO_1));
                    for (int i = 0; i < returned; i++)
                    {
                        // Records lie back to back, so record i starts i times the struct size
                        // past the buffer's start. PtrToStructure copies the strings out before
                        // the buffer is freed below.
                        jobs.Add((JOB_INFO_1)Marshal.PtrToStructure(new IntPtr(buffer.ToInt64() + i * size), typeof(JOB_INFO_1)));
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }
            finally
            {
                ClosePrinter(printer);
            }

            return jobs;
        }

        public static void CancelPrintJob(string printerName, int jobId)
        {
            if (!HasSpoolerApi)
            {
                // cupsCancelJob returns 0 on failure.
                if (cupsCancelJob(printerName, jobId) == 0)
                    throw CupsError();
                return;
            }

            IntPtr printer = OpenPrinterHandle(printerName);
            try
            {
                // Level 0 with no job data sends only the cancel command.
                if (!SetJob(printer, jobId, 0, IntPtr.Zero, JOB_CONTROL_CANCEL))
                    throw new Win32Exception();
            }
            finally
            {
                ClosePrinter(printer);
            }
        }

        /// <summary>
        /// The printer's jobs of all users, finished ones included.
        /// </summary>
        private static List<JOB_INFO_1> EnumCupsJobs(string printerName)
        {
            IntPtr cupsJobs;
            // A negative count is a failure; zero is simply a printer with no jobs.
            int count = cupsGetJobs(out cupsJobs, printerName, 0, -1);
            if (count < 0)
                throw CupsError();

            List<JOB_INFO_1> jobs = new List<JOB_INFO_1>();
            int size = Marshal.SizeOf(typeof(cups_job_t));
            for (int i = 0; i < count; i++)
            {
                cups_job_t cupsJob = (cups_job_t)Marshal.PtrToStructure(new IntPtr(cupsJobs.ToInt64() + i * size), typeof(cups_job_t));
                JOB_INFO_1 job = new JOB_INFO_1();
                job.JobId = cupsJob.id;
                // The IPP state minus 3 indexes the table; for example, completed (9) gives index
                // 6, Printed, and canceled (7) gives index 4, Deleted.
                job.Status = (int)IppJobStatus[cupsJob.state - IPP_JSTATE_PENDING];
                jobs.Add(job);
            }
            // Each record has been copied by now, so the CUPS array can be freed.
            cupsFreeJobs(count, cupsJobs);
            return jobs;
        }

        private static Exception CupsError()
        {
            // Reads the text of the last CUPS error as an ANSI string.
            return new InvalidOperationException(Marshal.PtrToStringAnsi(cupsLastErrorString()));
        }

        private static IntPtr OpenPrinterHandle(string printerName)
        {
            IntPtr printer;
            if (!OpenPrinter(printerName, out printer, IntPtr.Zero))
                throw new Win32Exception();
            return printer;
        }

        /// <summary>
        /// The wide-character form that matches Process32FirstW and Process32NextW; szExeFile holds
        /// up to 260 characters inline.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct PROCESSENTRY32
        {
            public uint dwSize;
            public uint cntUsage;
            public uint th32ProcessID;
            public IntPtr th32DefaultHeapID;
            public uint th32ModuleID;
            public uint cntThreads;
            public uint th32ParentProcessID;
            public int pcPriClassBase;
            public uint dwFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szExeFile;
        }

        /// <summary>
        /// The time fields are time_t, held as IntPtr so they keep pointer size on 64-bit Linux.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct cups_job_t
        {
            public int id;
            public IntPtr dest;
            public IntPtr title;
            public IntPtr user;
            public IntPtr format;
            public int state;
            public int size;
            public int priority;
            public IntPtr completed_time;
            public IntPtr creation_time;
            public IntPtr processing_time;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr CreateToolhelp32Snapshot(uint flags, uint processId);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "Process32FirstW")]
        private static extern bool Process32First(IntPtr snapshot, ref PROCESSENTRY32 entry);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "Process32NextW")]
        private static extern bool Process32Next(IntPtr snapshot, ref PROCESSENTRY32 entry);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr handle);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "OpenPrinterW")]
        private static extern bool OpenPrinter(string printerName, out IntPtr printer, IntPtr defaults);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr printer);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "EnumJobsW")]
        private static extern bool EnumJobs(IntPtr printer, int firstJob, int noJobs, int level, IntPtr jobs, int bufferSize, out int needed, out int returned);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "SetJobW")]
        private static extern bool SetJob(IntPtr printer, int jobId, int level, IntPtr job, int command);

        /// <summary>
        /// P/Invoke loads a library only at the first call into it, so on Windows these CUPS
        /// entries are never loaded.
        /// </summary>
        [DllImport("libcups.so.2")]
        private static extern int cupsGetJobs(out IntPtr jobs, string name, int myJobs, int whichJobs);

        [DllImport("libcups.so.2")]
        private static extern void cupsFreeJobs(int count, IntPtr jobs);

        [DllImport("libcups.so.2")]
        private static extern int cupsCancelJob(string name, int jobId);

        [DllImport("libcups.so.2")]
        private static extern IntPtr cupsLastErrorString();
    }
}
