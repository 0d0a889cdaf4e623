namespace Autodesk.CoordinationModelDB
{
    /// <summary>
    /// A row of the coordination model links dialog: the link's file, how its path is kept, its
    /// state and how many instances it has.
    /// </summary>
    public interface INavisworksLinkStatus
    {
        string LinkName { get; set; }
        string SavedPath { get; set; }
        NavisworksLinkPathType SavedPathType { get; set; }
        string AbsolutePath { get; set; }
        NavisworksLinkPositionType Positioning { get; set; }
        NavisworksLinkStatusType Status { get; set; }
        long FileSizeBytes { get; set; }
        int InstancesCount { get; set; }
    }
}
