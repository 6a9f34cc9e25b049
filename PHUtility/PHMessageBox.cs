/*
 * Shows modal message boxes titled with Caption, with an icon fixed by each method. Each call
 * blocks until the user closes the box and returns the button chosen. The one-argument overloads
 * show only an OK button.
 */
namespace Revit.PrintHarness.PHUtility
{
    using System.Windows.Forms;

    /// <summary>
    /// Message boxes with the program's caption.
    /// </summary>
    public static class PHMessageBox
    {
        public const string Caption = "Print Harness";

        public static DialogResult ShowError(string text)
        {
            return ShowError(text, MessageBoxButtons.OK);
        }

        public static DialogResult ShowError(string text, MessageBoxButtons buttons)
        {
            return MessageBox.Show(text, Caption, buttons, MessageBoxIcon.Error);
        }

        public static DialogResult ShowWarning(string text)
        {
            return ShowWarning(text, MessageBoxButtons.OK);
        }

        public static DialogResult ShowWarning(string text, MessageBoxButtons buttons)
        {
            return MessageBox.Show(text, Caption, buttons, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Information boxes have no OK-only overload, so callers always pass the buttons.
        /// </summary>
        public static DialogResult ShowInformation(string text, MessageBoxButtons buttons)
        {
            return MessageBox.Show(text, Caption, buttons, MessageBoxIcon.Information);
        }
    }
}
