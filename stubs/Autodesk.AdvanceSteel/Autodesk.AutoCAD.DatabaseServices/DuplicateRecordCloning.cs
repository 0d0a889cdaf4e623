// Stand-in for the steel modelling library: Autodesk.AutoCAD.DatabaseServices.DuplicateRecordCloning, with the members its callers use.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class DuplicateRecordCloning
    {
        public static dynamic Replace { get; set; }
    }
}
