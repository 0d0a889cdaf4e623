// Stand-in for the steel modelling library: the project data of the current database, kept with the database.
using System.Runtime.CompilerServices;
using Autodesk.AdvanceSteel.DocumentManagement;

namespace Autodesk.AdvanceSteel.Modelling
{
    public static class ProjectDataManager
    {
        private static readonly ConditionalWeakTable<AutoCAD.DatabaseServices.Database, ProjectData> s_data = new ConditionalWeakTable<AutoCAD.DatabaseServices.Database, ProjectData>();

        /// <summary>The current database's project data, none when no database is current.</summary>
        public static ProjectData GetProjectData()
        {
            var database = DocumentManager.GetCurrentDatabase();
            return database == null ? null : s_data.GetValue(database, _ => new ProjectData());
        }
    }
}
