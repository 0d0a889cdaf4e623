/*
 * Shared base for folder and model nodes, which inherit project and hub lookup.
 */
namespace Autodesk.Revit.DB.Collaborate.Entities
{
    public abstract class FolderContentResource : ProjectBasedResource
    {
        public FolderContentResource(CloudResource parent)
            : base(parent)
        {
        }
    }
}
