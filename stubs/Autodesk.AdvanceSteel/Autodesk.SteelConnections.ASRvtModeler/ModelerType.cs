// Stand-in for the steel modelling library: Autodesk.SteelConnections.ASRvtModeler.ModelerType, with the members its callers use.
namespace Autodesk.SteelConnections.ASRvtModeler
{
    public partial class ModelerType
    {
        public static object RevitExt { get; set; }
    }
}
