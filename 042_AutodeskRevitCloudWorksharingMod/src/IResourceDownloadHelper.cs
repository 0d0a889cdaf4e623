namespace Autodesk.Revit.CloudWorksharing.ModelData
{
    /// <summary>
    /// Downloads the resources of one read. CreateResourceDownloadHelper hands it out and ReadData
    /// takes it back; the implementing service works with its own helper type.
    /// </summary>
    public interface IResourceDownloadHelper
    {
    }
}
