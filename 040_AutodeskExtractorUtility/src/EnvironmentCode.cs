namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Code values notion of the environments of workers use for credentials lookup.
    /// </summary>
    public enum EnvironmentCode { Dev, Stg, Prod }
}
