// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Geometry.Extents, with the members its callers use.
namespace Autodesk.AdvanceSteel.Geometry
{
    public partial class Extents
    {
        public bool IsValid { get; set; }
    }
}
