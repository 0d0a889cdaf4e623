// Stand-in for the steel modelling library: Autodesk.SteelConnections.ASRvtModeler.RevitModeler, with the members its callers use.
namespace Autodesk.SteelConnections.ASRvtModeler
{
    public partial class RevitModeler
    {
        public static event global::System.Action OnModelerProcessing;
        public static int ModelerType { get; set; }
    }
}
