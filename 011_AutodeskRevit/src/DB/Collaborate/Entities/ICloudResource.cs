namespace Autodesk.Revit.DB.Collaborate.Entities
{
    /// <summary>
    /// A node of the cloud resource tree (hub, project, folder, model): its parent, id and name.
    /// </summary>
    public interface ICloudResource
    {
        ICloudResource Parent { get; }

        string GetId();

        string GetName();
    }
}
