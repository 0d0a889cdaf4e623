namespace SiteLinker
{
    /// <summary>
    /// The kind of a surface boundary ("bndType" of the exchange XML).
    /// </summary>
    public enum BoundaryType
    {
        Unknown,
        Outer,
        Void,
    }
}
