/*
 * Declares a callback type taking an RViewNode, a bool flag and the sender.
 */
namespace Revit.PrintHarness
{
    public delegate void SelectedViewChanged(RViewNode aNode, bool addOrDelete, object sender);
}
