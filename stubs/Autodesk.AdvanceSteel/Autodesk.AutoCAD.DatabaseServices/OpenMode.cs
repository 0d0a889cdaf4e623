// Stand-in for the steel modelling library: Autodesk.AutoCAD.DatabaseServices.OpenMode, with the members its callers use.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class OpenMode
    {
        public static dynamic ForRead { get; set; }
    }
}
