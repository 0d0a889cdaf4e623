// Stand-in for the steel modelling library: Autodesk.AutoCAD.DatabaseServices.BlockTableRecord, with the members its callers use.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class BlockTableRecord
    {
        public static int ModelSpace { get; set; }
        public dynamic ObjectId { get; set; }
    }
}
