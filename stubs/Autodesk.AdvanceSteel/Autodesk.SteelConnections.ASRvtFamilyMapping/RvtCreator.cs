// Stand-in for the steel modelling library: Autodesk.SteelConnections.ASRvtFamilyMapping.RvtCreator, with the members its callers use.
namespace Autodesk.SteelConnections.ASRvtFamilyMapping
{
    public partial class RvtCreator
    {
        public static dynamic CreateBeam(global::Autodesk.Revit.DB.Document p0, global::Autodesk.AdvanceSteel.Modelling.Beam p1) { return default; }
    }
}
