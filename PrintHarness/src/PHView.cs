/*
 * Supplies the group labels that the harness shows for Revit views. Each label starts as an
 * English literal. When the current culture is supported, the constructor replaces each label with
 * the matching string read from Revit's resources and records whether every lookup succeeded. The
 * naming methods then combine these labels with view and sheet names to build the text shown for a
 * view: a bare name, or a group-prefixed name. Sheets are always named by number and name instead
 * of by a group.
 */
namespace Revit.PrintHarness
{
    using Autodesk.Revit.DB;
    using Revit.PrintHarness.PHUtility;

    internal class PHView: LocalizationUtilities
    {
        /// <summary>
        /// Starts false and stays false when the culture is unsupported, because the constructor
        /// returns before any lookup.
        /// </summary>
        private readonly bool m_allResAreFound = false;
        public bool AllResAreFound { get { return m_allResAreFound; } }

        /// <summary>
        /// Each ID is passed to GetStringFromRevitResource together with the Revit module named in
        /// its call, and the modules differ from one lookup to another. An ID must therefore stay
        /// paired with its module.
        /// </summary>
        const int IDS_PRJBROWSER_FLOORPLANS = 10692;
        const int IDS_PRJBROWSER_CEILINGPLANS = 10693;
        const int IDS_PRJBROWSER_3DVIEWS = 10694;
        const int IDS_PRJBROWSER_ELEVATIONS = 10695;
        const int IDS_PRJBROWSER_SCHEDULES = 10696;
        const int IDS_PRJBROWSER_VIEWS = 10697;
        const int IDS_PRJBROWSER_SECTIONS = 10698;
        const int IDS_PRJBROWSER_SHEETS = 10699;

        const int IDS_VIEW_SHEET_SETS_WSNAME = 9625;
        const int IDS_PRJBROWSER_REPORTS = 10994;
        const int IDS_PRJBROWSER_SCHEDULES_QUANTITIES = 6261;
        const int IDS_PRJBROWSER_WALKTHROUGH = 12045;
        const int IDS_PRJBROWSER_DETAILVIEWS = 8464;
        const int IDS_PRJBROWSER_AREAPLANS = 8646;
        const int IDS_PRJBROWSER_PRESSURE_LOSS = 8748;
        const int IDS_PRJBROWSER_ENERGY_ANALYSIS = 8749;
        const int IDS_PRJBROWSER_PANEL_SCHEDULE = 8750;
        const int IDS_PRJBROWSER_GRAPH_SCHED_COLUMNS = 8767;
        const int IDS_PRJBROWSER_LEGENDS = 47133;
        const int IDS_DRAFTINGVIEWS = 268;

        const int IDS_DBVIEW_FAM_COSTREPORT = 42506;
        const int IDS_DRAWING_SHEETS = 7298;
        const int IDS_RENDERING_VIEW_TYPE_NAME = 6453;
        const int IDS_PrjbrowserEngineeringPlans = 6037;

        /// <summary>
        /// These English literals are kept when the culture is unsupported. The fields are
        /// readonly, so only this constructor can replace them, which it does by passing them by
        /// ref.
        /// </summary>
        public readonly string FloorPlans = "Floor Plans";
        public readonly string CeilingPlans = "Ceiling Plans";
        public readonly string ThreeDViews = "3D Views";
        public readonly string Elevations = "Elevations";
        public readonly string EngineeringPlans = "Structural Plans";
        public readonly string Schedules = "Schedules";
        public readonly string Views = "Views";
        public readonly string Sections = "Sections";
        public readonly string Sheets = "Sheets";

        public readonly string Sets = "View/Sheet Sets";
        public readonly string Reports = "Reports";
        public readonly string ScheduleQuantities = "Schedules/Quantities";
        public readonly string WalkThrough = "Walkthroughs";
        public readonly string DetailViews = "Detail Views";
        public readonly string AreaPlans = "Area Plans";
        public readonly string PressureLoss = "Pressure Loss";
        public readonly string EnergyAnalysis = "Load Reports";
        public readonly string PanelSchedule = "Panel Schedule";
        public readonly string SchedColumns = "Graphical Column Schedules";
        public readonly string Legends = "Legends";
        public readonly string DraftingViews = "Drafting Views";
        public readonly string CostReport = "Cost Report";
        public readonly string DrawingSheets = "Drawing Sheets";
        public readonly string RenderingView = "Rendering View";

        public PHView()
        {
            if (!this.CultureIsSupported)
                return;

            // Compound &= does not short-circuit, so every lookup runs even after one fails. The
            // flag ends true only if all 25 calls return true.
            m_allResAreFound = true;
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.COMMON, IDS_PRJBROWSER_FLOORPLANS, ref FloorPlans);
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.COMMON, IDS_PRJBROWSER_CEILINGPLANS, ref CeilingPlans);
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.COMMON, IDS_PRJBROWSER_3DVIEWS, ref ThreeDViews);
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.COMMON, IDS_PRJBROWSER_ELEVATIONS, ref Elevations);
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.COMMON, IDS_PRJBROWSER_SCHEDULES, ref Schedules);
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.COMMON, IDS_PRJBROWSER_VIEWS, ref Views);
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.COMMON, IDS_PRJBROWSER_SECTIONS, ref Sections);
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.COMMON, IDS_PRJBROWSER_SHEETS, ref Sheets);

            // Not all labels come from the same module: this one and several below are read from
            // UI or ARCH rather than COMMON.
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.UI, IDS_VIEW_SHEET_SETS_WSNAME, ref Sets);
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.COMMON, IDS_PRJBROWSER_REPORTS, ref Reports);
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.ARCH, IDS_PRJBROWSER_SCHEDULES_QUANTITIES, ref ScheduleQuantities);
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.COMMON, IDS_PRJBROWSER_WALKTHROUGH, ref WalkThrough);
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.UI, IDS_PRJBROWSER_DETAILVIEWS, ref DetailViews);
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.UI, IDS_PRJBROWSER_AREAPLANS, ref AreaPlans);
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.UI, IDS_PRJBROWSER_PRESSURE_LOSS, ref PressureLoss);
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.UI, IDS_PRJBROWSER_ENERGY_ANALYSIS, ref EnergyAnalysis);
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.UI, IDS_PRJBROWSER_PANEL_SCHEDULE, ref PanelSchedule);
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.UI, IDS_PRJBROWSER_GRAPH_SCHED_COLUMNS, ref SchedColumns);
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.COMMON, IDS_PRJBROWSER_LEGENDS, ref Legends);
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.COMMON, IDS_DRAFTINGVIEWS, ref DraftingViews);
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.COMMON, IDS_DBVIEW_FAM_COSTREPORT, ref CostReport);
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.UI, IDS_DRAWING_SHEETS, ref DrawingSheets);
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.ARCH, IDS_RENDERING_VIEW_TYPE_NAME, ref RenderingView);
            // The field defaults to "Structural Plans" but is filled from the engineering-plans ID
            // in the UI module.
            m_allResAreFound &= GetStringFromRevitResource(RevitModule.UI, IDS_PrjbrowserEngineeringPlans, ref EngineeringPlans);
        }

        /// <summary>
        /// Returns the project-browser-style group label for a view. Sheets are not grouped by
        /// type: each sheet gets its own label from its number and name, so a sheet numbered A101
        /// named Plan gives "A101 - Plan".
        /// </summary>
        public string ViewGroup(View view)
        {
            if (view is ViewSheet)
            {
                ViewSheet sheet = view as ViewSheet;
                return sheet.SheetNumber + " - " + sheet.Name;
            }

            switch (view.ViewType)
            {
                case ViewType.AreaPlan:
                    return AreaPlans;
                case ViewType.CeilingPlan:
                    return CeilingPlans;
                case ViewType.ColumnSchedule:
                    return SchedColumns;
                case ViewType.CostReport:
                    return CostReport;
                case ViewType.Detail:
                    return DetailViews;
                case ViewType.DraftingView:
                    return DraftingViews;
                case ViewType.DrawingSheet:
                    return DrawingSheets;
                case ViewType.Elevation:
                    return Elevations;
                case ViewType.EngineeringPlan:
                    return EngineeringPlans;
                case ViewType.FloorPlan:
                    return FloorPlans;
                // These three view types share one label taken from the harness's own resources
                // rather than from Revit.
                case ViewType.Internal:
                case ViewType.SystemBrowser:
                case ViewType.ProjectBrowser:
                    return PHUIResources.ViewGroupInternal;
                case ViewType.Legend:
                    return Legends;
                case ViewType.LoadsReport:
                    return EnergyAnalysis;
                case ViewType.PanelSchedule:
                    return PanelSchedule;
                case ViewType.PressureLossReport:
                    return PressureLoss;
                case ViewType.Rendering:
                    return RenderingView;
                case ViewType.Report:
                    return Reports;
                case ViewType.Schedule:
                    return Schedules;
                case ViewType.Section:
                    return Sections;
                case ViewType.ThreeD:
                    return ThreeDViews;
                case ViewType.Undefined:
                    return PHUIResources.ViewGroupUndefined;
                case ViewType.Walkthrough:
                    return WalkThrough;
                // Any ViewType value not listed above falls into the generic other group.
                default:
                    return PHUIResources.ViewGroupOther;
            }
        }

        /// <summary>
        /// Null gives an empty string. Otherwise the number and name are joined by " - ".
        /// </summary>
        public string SheetFullName(ViewSheet sheet)
        {
            if (sheet == null)
                return string.Empty;

            return sheet.SheetNumber + " - " + sheet.Name;
        }

        /// <summary>
        /// Sheets use their number-and-name form and other views their bare name, and null gives an
        /// empty string.
        /// </summary>
        public string ViewName(View view)
        {
            if (view == null)
                return string.Empty;

            if (view is ViewSheet)
                return SheetFullName(view as ViewSheet);
            else
                return view.Name;
        }

        /// <summary>
        /// Non-sheet views get their group as a prefix: with the English labels, a floor plan named
        /// Level 1 gives "Floor Plans - Level 1". A sheet gives the same text as SheetFullName,
        /// with no group.
        /// </summary>
        public string ViewFullName(View view)
        {
            if (view == null)
                return string.Empty;

            if (view is ViewSheet)
                return SheetFullName(view as ViewSheet);
            else
                return ViewGroup(view) + " - " + view.Name;
        }
    }
}
