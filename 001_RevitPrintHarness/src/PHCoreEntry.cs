namespace Revit.PrintHarness
{
    using System;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Revit.PrintHarness.PHUtility;

    internal class PHCoreEntry
    {
        /// <summary>
        /// Any exception from printing is caught here, so this path always reports Succeeded.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                PrintHarnessCore phcore = new PrintHarnessCore(commandData);
                phcore.PrintViews();
            }
            catch (Exception)
            {
            }

            return Result.Succeeded;
        }
    }
}
