// Stand-in for the steel modelling library: Autodesk.SteelConnections.ASRvtModeler.ExtRevitDwgHost, with the members its callers use.
namespace Autodesk.SteelConnections.ASRvtModeler
{
    public partial class ExtRevitDwgHost
    {
        public static void StartExtRealDwg() { }
        public static void StopExtRealDWG() { }
    }
}
