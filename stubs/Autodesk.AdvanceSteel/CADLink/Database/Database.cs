// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.CADLink.Database.Database, the drawing database a steel model lives in.
namespace Autodesk.AdvanceSteel.CADLink.Database
{
    public class Database : global::Autodesk.AutoCAD.DatabaseServices.Database
    {
        /// <summary>A new, empty drawing database.</summary>
        public static Database CreateDatabase(bool buildDefaultDrawing, bool noDocument) => new Database();
    }
}
