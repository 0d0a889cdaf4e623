// Stand-in for the steel modelling library: Autodesk.SteelConnections.ASRvtModeler.Utilities, with the members its callers use.
namespace Autodesk.SteelConnections.ASRvtModeler
{
    public partial class Utilities
    {
        public static dynamic RegisterExternalModelerFactory(global::Autodesk.SteelConnections.ASRvtModeler.RevitModelerFactory p0) { return default; }
        public static void SetModelerType(int p0) { }
    }
}
