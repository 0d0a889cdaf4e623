// Stand-in for the steel modelling library: Autodesk.AutoCAD.DatabaseServices.IdPair, with the members its callers use.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class IdPair
    {
        public dynamic Value { get; set; }
    }
}
