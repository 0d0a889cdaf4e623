namespace ExtractorToolkitInterop
{
    /// <summary>
    /// The kind of a message on a design tree node.
    /// </summary>
    public enum GeometryNodeMessageType
    {
        Info,
        Warning,
        Error,
        FatalError
    }

    /// <summary>
    /// Where the extraction of a view stands; written lower-case in the design tree.
    /// </summary>
    public enum GeometryNodeStatus
    {
        Initial,
        waiting,
        inprogress,
        success,
        failed,
        timeout
    }

    /// <summary>
    /// The host's kinds of views, which name the view type folders of the design tree.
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
        Walkthrough
    }

    /// <summary>
    /// Gives the text of a message code.
    /// </summary>
    public interface IMessageCodeGetter
    {
        string getMessage(string code);
    }
}
