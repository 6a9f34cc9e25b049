namespace Revit.PrintHarness.PHUtility
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Text.RegularExpressions;
    using Microsoft.Win32;

    /// <summary>
    /// Resource modules of the host that localized strings are read from.
    /// </summary>
    public enum RevitModule
    {
        COMMON,
        UI,
        ARCH,
    }

    /// <summary>
    /// The UI culture and the host's localized texts that the add-in and the controller compare
    /// dialogs with.
    /// </summary>
    public class LocalizationUtilities
    {
        /// <summary>
        /// Registry value that names the UI culture, under HKEY_CURRENT_USER.
        /// </summary>
        private const string CultureKey = @"Software\PrintHarness";
        private const string CultureValue = "Language";
        private const uint LOAD_LIBRARY_AS_DATAFILE = 0x2;

        /// <summary>
        /// This program has resources in English only.
        /// </summary>
        public bool CultureIsSupported
        {
            get { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "en"; }
        }

        /// <summary>
        /// The host's message when the default printer's driver cannot take the print settings;
        /// the message starts with the printer name.
        /// </summary>
        public string DriverIncompatible
        {
            get { return "%s: The printer driver is incompatible with the current print settings."; }
        }

        /// <summary>
        /// How the host's error dialogs begin.
        /// </summary>
        public string ErrorDescription
        {
            get { return "Error"; }
        }

        /// <summary>
        /// How the host's warning dialogs begin.
        /// </summary>
        public string WarningDescription
        {
            get { return "Warning"; }
        }

        /// <summary>
        /// True when the text matches the template, each placeholder (%s, %1, {0}) standing for
        /// any text.
        /// </summary>
        public static bool Compare(string template, string text)
        {
            string pattern = Regex.Replace(Regex.Escape(template), @"%\d+|%[a-z]|\\\{\d+}", ".*");
            return Regex.IsMatch(text, "^" + pattern + "$", RegexOptions.Singleline);
        }

        /// <summary>
        /// The culture that the registry setting names, or null when none is set.
        /// </summary>
        public static CultureInfo getUICulturePerRegistrySetting()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(CultureKey))
                {
                    string name = key == null ? null : key.GetValue(CultureValue) as string;
                    return string.IsNullOrEmpty(name) ? null : new CultureInfo(name);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads a string by id from the host's resource module for the UI culture, found in the
        /// culture's folder beside the host program. Returns false and leaves the value as it was
        /// when it cannot.
        /// </summary>
        protected bool GetStringFromRevitResource(RevitModule module, int id, ref string value)
        {
            try
            {
                string hostFolder = Path.GetDirectoryName(Path.GetFullPath(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName));
                string modulePath = Path.Combine(Path.Combine(hostFolder, CultureInfo.CurrentUICulture.Name), module + ".dll");
                IntPtr library = LoadLibraryEx(modulePath, IntPtr.Zero, LOAD_LIBRARY_AS_DATAFILE);
                if (library == IntPtr.Zero)
                    return false;

                try
                {
                    StringBuilder text = new StringBuilder(1024);
                    if (LoadString(library, (uint)id, text, text.Capacity) <= 0)
                        return false;
                    value = text.ToString();
                    return true;
                }
                finally
                {
                    FreeLibrary(library);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibraryEx(string fileName, IntPtr file, uint flags);

        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr module);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int LoadString(IntPtr instance, uint id, StringBuilder buffer, int bufferMax);
    }
}
