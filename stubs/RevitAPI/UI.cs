// Stand-in for the CAD host's user-interface API (Autodesk.Revit.UI and .UI.Events), written from
// the add-in's calls. Task dialogs are written to the console.
namespace Autodesk.Revit.UI
{
    using System;
    using System.Collections.Generic;
    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI.Events;

    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1,
    }

    public enum TaskDialogResult
    {
        None = 0,
        Close = 8,
    }

    public enum ContextualHelpType
    {
        ChmFile,
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application)
        {
            Application = application;
        }

        public UIApplication Application { get; private set; }
    }

    public class UIDocument
    {
        internal UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; private set; }
    }

    /// <summary>
    /// The host session: its active document, dialog events and command bindings.
    /// </summary>
    public class UIApplication
    {
        internal static UIApplication Current;
        internal readonly Dictionary<string, AddInCommandBinding> Bindings = new Dictionary<string, AddInCommandBinding>();

        public UIApplication(Application application)
        {
            Application = application;
            Current = this;
        }

        public Application Application { get; private set; }
        public UIDocument ActiveUIDocument { get; private set; }

        public event EventHandler<DialogBoxShowingEventArgs> DialogBoxShowing;

        public UIDocument OpenAndActivateDocument(string fileName)
        {
            ActiveUIDocument = new UIDocument(Application.OpenDocumentFile(fileName));
            return ActiveUIDocument;
        }

        /// <summary>
        /// Runs a built-in command: here only its add-in binding, where one is bound.
        /// </summary>
        public void PostCommand(RevitCommandId commandId)
        {
            AddInCommandBinding binding;
            // The binding runs at once here; the host only queues the command and runs it after
            // the current API call returns.
            if (Bindings.TryGetValue(commandId.Name, out binding))
                binding.RaiseExecuted(this);
            else
                Console.WriteLine("No handler is bound to " + commandId.Name + ".");
        }

        internal void RaiseDialogBoxShowing(DialogBoxShowingEventArgs e)
        {
            if (DialogBoxShowing != null)
                DialogBoxShowing(this, e);
        }
    }

    public class UIControlledApplication
    {
        private readonly UIApplication m_application;

        public UIControlledApplication(UIApplication application)
        {
            m_application = application;
            ControlledApplication = new ControlledApplication();
        }

        public ControlledApplication ControlledApplication { get; private set; }

        public event EventHandler<DialogBoxShowingEventArgs> DialogBoxShowing
        {
            add { m_application.DialogBoxShowing += value; }
            remove { m_application.DialogBoxShowing -= value; }
        }

        public RibbonPanel CreateRibbonPanel(string panelName)
        {
            // The panel name is ignored here, so a repeated name gives no error, while the host
            // throws for a panel name already in use.
            return new RibbonPanel();
        }

        public AddInCommandBinding CreateAddInCommandBinding(RevitCommandId commandId)
        {
            AddInCommandBinding binding = new AddInCommandBinding();
            m_application.Bindings.Add(commandId.Name, binding);
            return binding;
        }
    }

    public class RevitCommandId
    {
        private RevitCommandId(string name)
        {
            Name = name;
        }

        internal string Name { get; private set; }

        public static RevitCommandId LookupCommandId(string name)
        {
            return new RevitCommandId(name);
        }
    }

    public class AddInCommandBinding
    {
        public event EventHandler<ExecutedEventArgs> Executed;

        internal void RaiseExecuted(UIApplication application)
        {
            if (Executed != null)
                Executed(application, new ExecutedEventArgs());
        }
    }

    public class RibbonPanel
    {
        public bool Enabled { get; set; }
        public bool Visible { get; set; }

        public RibbonItem AddItem(PushButtonData itemData)
        {
            // Every call returns a new PushButton and drops the data here; the host builds the
            // item from the data and throws for a name already in the panel.
            return new PushButton();
        }
    }

    public class PushButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
        }
    }

    public class RibbonItem
    {
        public bool Enabled { get; set; }
        public bool Visible { get; set; }
        public string ToolTip { get; set; }

        public void SetContextualHelp(ContextualHelp contextualHelp)
        {
        }
    }

    /// <summary>
    /// The images are the host's image sources; the stand-in keeps them as they come.
    /// </summary>
    public class PushButton : RibbonItem
    {
        public object Image { get; set; }
        public object LargeImage { get; set; }
    }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
        }
    }

    public static class TaskDialog
    {
        internal const string CannotPrintId = "TaskDialog_Cannot_Print";

        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            return Show(string.Empty, title, mainInstruction);
        }

        /// <summary>
        /// Raises DialogBoxShowing first; an overridden result answers the dialog unshown.
        /// </summary>
        internal static TaskDialogResult Show(string dialogId, string title, string mainInstruction)
        {
            TaskDialogShowingEventArgs e = new TaskDialogShowingEventArgs(dialogId, mainInstruction);
            if (UIApplication.Current != null)
                UIApplication.Current.RaiseDialogBoxShowing(e);
            if (e.Result.HasValue)
                return (TaskDialogResult)e.Result.Value;

            // Writes to the console and answers Close here, where the host shows a modal dialog
            // and returns the button the user chose.
            Console.WriteLine("[" + title + "] " + mainInstruction);
            return TaskDialogResult.Close;
        }
    }
}

namespace Autodesk.Revit.UI.Events
{
    using System;

    public class DialogBoxShowingEventArgs : EventArgs
    {
        internal DialogBoxShowingEventArgs(string dialogId)
        {
            DialogId = dialogId;
        }

        public string DialogId { get; private set; }
        internal int? Result { get; private set; }

        public void OverrideResult(int resultCode)
        {
            Result = resultCode;
        }
    }

    public class TaskDialogShowingEventArgs : DialogBoxShowingEventArgs
    {
        internal TaskDialogShowingEventArgs(string dialogId, string message) : base(dialogId)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    public class ExecutedEventArgs : EventArgs
    {
    }
}
