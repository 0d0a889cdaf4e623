// Stand-in for the host's API: creates the application-wide objects (category sets, parameter bindings).
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        public CategorySet NewCategorySet() => new CategorySet();
        public TypeBinding NewTypeBinding(CategorySet categorySet) => new TypeBinding(categorySet);
        public InstanceBinding NewInstanceBinding(CategorySet categorySet) => new InstanceBinding(categorySet);
        public ProjectPosition NewProjectPosition(double eastWest, double northSouth, double elevation, double angle) => new ProjectPosition(eastWest, northSouth, elevation, angle);
    }
}
