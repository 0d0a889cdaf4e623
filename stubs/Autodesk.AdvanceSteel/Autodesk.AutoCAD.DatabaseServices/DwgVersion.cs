// Stand-in for the steel modelling library: Autodesk.AutoCAD.DatabaseServices.DwgVersion, with the members its callers use.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class DwgVersion
    {
        public static dynamic AC1032 { get; set; }
    }
}
