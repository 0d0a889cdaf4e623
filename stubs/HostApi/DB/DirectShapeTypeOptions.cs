// Stand-in for the host's API: options of a new direct shape type.
namespace Autodesk.Revit.DB
{
    public class DirectShapeTypeOptions
    {
        public bool AllowDuplicateNames { get; set; } = true;
    }
}
