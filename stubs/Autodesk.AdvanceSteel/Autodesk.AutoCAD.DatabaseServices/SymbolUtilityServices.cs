// Stand-in for the steel modelling library: Autodesk.AutoCAD.DatabaseServices.SymbolUtilityServices, with the members its callers use.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class SymbolUtilityServices
    {
        public static global::Autodesk.AutoCAD.DatabaseServices.ObjectId GetBlockModelSpaceId(global::Autodesk.AutoCAD.DatabaseServices.Database p0) { return default; }
    }
}
