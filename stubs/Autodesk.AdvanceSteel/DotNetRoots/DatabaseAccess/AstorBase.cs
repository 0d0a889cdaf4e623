// Stand-in for the steel modelling library: the steel engine's base tables (weld types and the like). No database server runs here:
// a table is a file in the engine's data folder, Databases/AstorBase/<table>.csv, its first line the column names, a row a line,
// values separated by ";"; a table with no file has no rows.
using System.Data;
using System.IO;
using Autodesk.AdvanceSteel.ASSettings;

namespace Autodesk.AdvanceSteel.DotNetRoots.DatabaseAccess
{
    public class AstorBase
    {
        public static AstorBase Instance { get; } = new AstorBase();

        /// <summary>The rows of the table; the stand-in reads all its columns, whatever the query selects.</summary>
        public DataTable ReadTable(string tableName, string query)
        {
            var table = new DataTable(tableName);
            string path = Path.Combine(ASSettingsHandler.Instance.GetValue(ASSettingsUtils.ASSettingsPath_MachineEnvironment, "DataPath", "").ToString(),
                "Databases", "AstorBase", tableName + ".csv");
            if (!File.Exists(path))
                return table;
            string[] lines = File.ReadAllLines(path);
            foreach (string column in lines[0].Split(';'))
                table.Columns.Add(column.Trim());
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length > 0)
                    table.Rows.Add(lines[i].Split(';'));
            }
            return table;
        }
    }
}
