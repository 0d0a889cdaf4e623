// Stand-in for the steel modelling library: SteelConnectionsInterfaces.SteelConnectionExtensibleStorage, with the members its callers use.
namespace SteelConnectionsInterfaces
{
    public partial class SteelConnectionExtensibleStorage
    {
        public static dynamic ReadParameters(global::Autodesk.Revit.DB.Document p0, global::Autodesk.Revit.DB.StructuralConnectionHandler p1, object p2) { return default; }
    }
}
