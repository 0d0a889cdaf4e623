// Stand-in for the steel modelling library: Autodesk.AutoCAD.DatabaseServices.BlockTable, with the members its callers use.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class BlockTable
    {
        public object this[int p0] { get => default; set { } }
    }
}
