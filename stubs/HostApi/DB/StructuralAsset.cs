// Stand-in for the host's API: StructuralAsset, with the members the steel add-ins use.
namespace Autodesk.Revit.DB
{
    public class StructuralAsset
    {
        public dynamic StructuralAssetClass { get; set; }
        public double MinimumTensileStrength { get; set; }
        public double MinimumYieldStress { get; set; }
        public dynamic YoungModulus { get; set; }
        public double Density { get; set; }
    }
}
