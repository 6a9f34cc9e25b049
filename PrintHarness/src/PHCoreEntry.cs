namespace Revit.PrintHarness
{
    using System;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Revit.PrintHarness.PHUtility;

    internal class PHCoreEntry
    {
        /// <summary>
        /// An exception from printing ends the command as failed, for an unknown reason.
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
                message = PHUIResources.ExitForUnknowReason;
                return Result.Failed;
            }

            return Result.Succeeded;
        }
    }
}
