// Stand-in for the steel modelling library: the joint calculation tables of the steel engine. The engine's tables are not rebuilt: a table reads empty, with the columns its callers ask for.
using System.Data;

namespace Autodesk.AdvanceSteel.Modelling
{
    public class AstorJointsCalculation
    {
        public static AstorJointsCalculation Instance { get; } = new AstorJointsCalculation();

        /// <summary>The table of that name; the NSA module table has its joint column.</summary>
        public DataTable ReadTable(string tableName)
        {
            var table = new DataTable(tableName);
            table.Columns.Add("JointInternalName", typeof(string));
            return table;
        }
    }
}
