// Stand-in for the host's API: DynamicProfiles, with the members the steel add-ins use.
namespace Autodesk.Revit.DB
{
    public class DynamicProfiles
    {
        public static global::Autodesk.Revit.DB.StructuralElementDefinitionData GetStructuralElementDefinitionData(global::Autodesk.Revit.DB.Document p0, global::Autodesk.Revit.DB.ElementId p1) { return default; }
    }
}
