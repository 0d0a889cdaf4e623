// Stand-in for the steel modelling library: the drawing database the steel model lives in.
namespace Autodesk.AdvanceSteel.CADLink.Database
{
    public class Database : AutoCAD.DatabaseServices.Database
    {
        /// <summary>A new, empty drawing database.</summary>
        public static Database CreateDatabase(bool buildDefaultDrawing, bool noDocument) => new Database();
    }
}
