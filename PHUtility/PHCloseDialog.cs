namespace Revit.PrintHarness.PHUtility
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// Finds a process's dialog windows, reads their controls and hides or closes them.
    /// </summary>
    public static class PHCloseDialog
    {
        private const string DialogClass = "#32770";
        private const string ProgressBarClass = "msctls_progress32";
        private const uint GW_OWNER = 4;
        private const int SW_HIDE = 0;
        private const int WM_CLOSE = 0x0010;
        private const int TryInterval = 200;

        /// <summary>
        /// A visible standard dialog of the process, looked for up to tries times.
        /// </summary>
        public static IntPtr FindWantedWin32Dialog(int processId, int tries)
        {
            return FindDialog(processId, tries, true);
        }

        /// <summary>
        /// A visible owned window of the process that is not a standard dialog, such as the host's
        /// task dialogs, looked for up to tries times.
        /// </summary>
        public static IntPtr FindWantedRibbonDialog(int processId, int tries)
        {
            return FindDialog(processId, tries, false);
        }

        public static void HideMessageBox(IntPtr hwnd)
        {
            WindowsNative.ShowWindow(hwnd, SW_HIDE);
        }

        public static void CloseDialogProcess(IntPtr hwnd)
        {
            WindowsNative.SendMessage(hwnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// The host shows a model upgrade with a progress bar.
        /// </summary>
        public static bool IsModelUpgradeDialog(IntPtr hwnd)
        {
            bool hasProgressBar = false;
            WindowsNative.EnumChildWindows(hwnd, delegate(IntPtr child, IntPtr lParam)
            {
                hasProgressBar |= GetClassName(child) == ProgressBarClass;
                return !hasProgressBar;
            }, IntPtr.Zero);
            return hasProgressBar;
        }

        public static string GetControlText(IntPtr hwnd, int controlId)
        {
            IntPtr control = WindowsNative.GetDlgItem(hwnd, controlId);
            if (control == IntPtr.Zero)
                return string.Empty;

            StringBuilder text = new StringBuilder(WindowsNative.GetWindowTextLength(control) + 1);
            WindowsNative.GetWindowText(control, text, text.Capacity);
            return text.ToString();
        }

        private static IntPtr FindDialog(int processId, int tries, bool standardDialog)
        {
            for (int i = 0; i < tries; i++)
            {
                List<IntPtr> found = new List<IntPtr>();
                WindowsNative.EnumWindows(delegate(IntPtr hwnd, IntPtr lParam)
                {
                    int owner;
                    WindowsNative.GetWindowThreadProcessId(hwnd, out owner);
                    if (owner == processId && WindowsNative.IsWindowVisible(hwnd) &&
                        (standardDialog ? GetClassName(hwnd) == DialogClass
                                        : GetClassName(hwnd) != DialogClass && WindowsNative.GetWindow(hwnd, GW_OWNER) != IntPtr.Zero))
                    {
                        found.Add(hwnd);
                    }
                    return found.Count == 0;
                }, IntPtr.Zero);

                if (found.Count != 0)
                    return found[0];
                Thread.Sleep(TryInterval);
            }

            return IntPtr.Zero;
        }

        private static string GetClassName(IntPtr hwnd)
        {
            StringBuilder name = new StringBuilder(256);
            WindowsNative.GetClassName(hwnd, name, name.Capacity);
            return name.ToString();
        }
    }
}
