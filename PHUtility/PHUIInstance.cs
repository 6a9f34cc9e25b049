namespace Revit.PrintHarness.PHUtility
{
    using System.Threading;

    /// <summary>
    /// Lets one selection dialog run at a time: a named mutex exists while one is open.
    /// </summary>
    public static class PHUIInstance
    {
        private const string MutexName = "Revit.PrintHarness.PHUIInstance";
        private static Mutex m_instance;

        public static bool IsAlreadyRunning()
        {
            Mutex other;
            if (!Mutex.TryOpenExisting(MutexName, out other))
                return false;

            other.Dispose();
            return true;
        }

        public static void Begin()
        {
            m_instance = new Mutex(false, MutexName);
        }

        public static void Release()
        {
            if (m_instance != null)
            {
                m_instance.Dispose();
                m_instance = null;
            }
        }
    }
}
