// Stand-in for the steel modelling library: Autodesk.AutoCAD.DatabaseServices.Handle, with the members its callers use.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Handle
    {
        public Handle() { }
        public Handle(long p0) { }
    }
}
