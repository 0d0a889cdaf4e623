namespace Autodesk.CoordinationModelDB
{
    /// <summary>
    /// How a coordination model link keeps its file path. The first pair is the links dialog's
    /// naming, the second the link status rows' naming of the same two kinds.
    /// </summary>
    public enum NavisworksLinkPathType
    {
        Absolute,
        Relative,
        AbsolutePath = Absolute,
        RelativePath = Relative,
    }
}
