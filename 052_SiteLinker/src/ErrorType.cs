namespace SiteLinker
{
    /// <summary>
    /// The kinds of link errors that ErrorHandlingUtils.ShowLinkError reports.
    /// </summary>
    public enum ErrorType
    {
        Unknown,
        DCError,
        InvalidXML,
        NoValidSurface,
        NoValidRefPoint,
        PathTooLong,
    }
}
