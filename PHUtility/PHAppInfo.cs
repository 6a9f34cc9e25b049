namespace Revit.PrintHarness.PHUtility
{
    using System;
    using System.IO;

    /// <summary>
    /// Names and files that the add-in and the controller share.
    /// </summary>
    public static class PHAppInfo
    {
        /// <summary>
        /// Process name of the controller; the add-in finds it as its host's parent.
        /// </summary>
        public const string ControllerName = "PHMsgPanel";
        public const string ControllerFileName = ControllerName + ".exe";

        /// <summary>
        /// Dialog rule file, beside the add-in assembly.
        /// </summary>
        public const string PopDialogRulePath = "PHPopDialogRule.xml";

        /// <summary>
        /// Journal file that the controller starts the host with, beside the controller.
        /// </summary>
        public const string InitialFileName = "PHInitial.txt";

        /// <summary>
        /// Selection history, in the user's application-data folder.
        /// </summary>
        public static string HistSelectionDataFullName
        {
            get
            {
                return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PrintHarness"), "HistSelection.dat");
            }
        }
    }

    /// <summary>
    /// Names and markers of the pipe between the add-in and the controller.
    /// </summary>
    public static class PHPipeInfo
    {
        public const string PHPipeName = "RevitPrintHarnessPipe";

        /// <summary>
        /// A reply that stands for "no value".
        /// </summary>
        public const string EmptyStringGUID = "{2f361c41-12e8-49b9-bb1c-2ea008ef3222}";

        /// <summary>
        /// Parts a notice's type from its text.
        /// </summary>
        public const string SeparatorGUID = "{6e92254a-aeb6-4625-af10-01819973de8a}";

        /// <summary>
        /// Ends a notice that the controller answers at once, before it acts on it.
        /// </summary>
        public const string NoWaitMsgBackID = "{e5c56daf-2321-482e-ae02-6c50c6d65413}";

        /// <summary>
        /// The next-view reply when no view is left to print.
        /// </summary>
        public const string InvalidViewId = "{54759d5e-a584-4263-9d38-ad13807a5f9c}";
    }

    /// <summary>
    /// Requests whose reply the add-in reads.
    /// </summary>
    public enum ReceiveMessage
    {
        PrintJobFileName,
        NextView,
        CanContinue,
    }

    /// <summary>
    /// Notices from the add-in to the controller.
    /// </summary>
    public enum PostMessage
    {
        Initialized,
        SetJobError,
        SetFatalError,
        PHExitUnexpected,
        PHLGetViewIdError,
        PHGoingToStart,
        PHComplete,
    }
}
