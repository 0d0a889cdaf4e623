// Stand-in for the host's API: the kinds of view.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Members are numbered by declaration order here, unlike Revit's own fixed enum values.
    /// </summary>
    public enum ViewType
    {
        Undefined,
        FloorPlan,
        CeilingPlan,
        Elevation,
        ThreeD,
        Schedule,
        DrawingSheet,
        Section,
        DraftingView,
        Legend,
        EngineeringPlan,
        AreaPlan,
        Detail,
        Rendering,
        ColumnSchedule,
        Walkthrough,
        ProjectBrowser,
        SystemBrowser,
        Report,
        CostReport,
        LoadsReport,
        PresureLossReport,
        PanelSchedule,
        Internal,
    }
}
