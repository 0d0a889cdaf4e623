namespace Autodesk.CoordinationModelDB
{
    /// <summary>
    /// The state of a coordination model link's file.
    /// </summary>
    public enum NavisworksLinkStatusType
    {
        NotFound,
        Found,
        Loaded,
        Unloaded,
        ErrorOpeningFile,
        Invalid = NotFound,
        ErrorOpening = ErrorOpeningFile,
    }
}
