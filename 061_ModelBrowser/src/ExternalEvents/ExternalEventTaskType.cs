namespace ModelBrowser.ExternalEvents
{
    /// <summary>
    /// The ExternalEventTaskType enum.
    /// </summary>
    public enum ExternalEventTaskType
    {
        /// <summary>
        /// Kinds of work handed to a Revit external event.
        /// </summary>
        StartWorksharingAndCreateWorksets,
        SaveProjectToA360
    }
}
