// Stand-in for the host's API: StructuralAssetClass, with the members the steel add-ins use.
namespace Autodesk.Revit.DB
{
    public class StructuralAssetClass
    {
        public static dynamic Metal { get; set; }
    }
}
