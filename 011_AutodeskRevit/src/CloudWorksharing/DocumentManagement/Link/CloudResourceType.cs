namespace Autodesk.Revit.CloudWorksharing.DocumentManagement.Link
{
    /// <summary>
    /// What a browse path names: the server's root (its projects), a project (its top folders) or a folder.
    /// </summary>
    internal enum CloudResourceType
    {
        Root,
        Project,
        Folder,
    }
}
