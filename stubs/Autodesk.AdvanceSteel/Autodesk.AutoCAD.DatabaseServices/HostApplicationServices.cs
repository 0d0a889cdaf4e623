// Stand-in for the steel modelling library: Autodesk.AutoCAD.DatabaseServices.HostApplicationServices, with the members its callers use.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class HostApplicationServices
    {
        public static global::Autodesk.AutoCAD.DatabaseServices.Database WorkingDatabase { get; set; }
    }
}
