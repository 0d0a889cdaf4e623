namespace Autodesk.CoordinationModelDB
{
    /// <summary>
    /// How a query of a cloud model's data (its versions, the changes between two of them) ended.
    /// </summary>
    public enum QueryResult
    {
        Undefined,
        Succeeded,
        Unauthorized,
        NotFound,
        Processing,
        InvalidCurrVersion,
        InvalidPrevVersion,
        UnsupportedFormat,
        NoInternet,
    }
}
