namespace AXMImporterWrapper
{
    /// <summary>
    /// What the history visit hands back for each instance to create. The native reader that fills
    /// it is not in this part, and nothing reads its members, so it holds none.
    /// </summary>
    public class InstanceDataForCreateInstance
    {
    }
}
