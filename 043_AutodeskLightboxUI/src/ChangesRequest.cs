namespace Autodesk.LightboxUI
{
    /// <summary>
    /// A request of the changes pane, queued until the host grants the modeless UI access to the model: what to do
    /// and the changes data it was made for.
    /// </summary>
    internal class ChangesRequest
    {
        public enum Type
        {
            kDisplayTempGraphics,
            kClearTempGraphics,
            kApplyRules,
            kIgnoreChanges,
        }

        public ChangesRequest(Type requestType)
        {
            RequestType = requestType;
        }

        public Type RequestType { get; }

        public ExternalModelChangesDataCollector ChangesData { get; set; }
    }
}
