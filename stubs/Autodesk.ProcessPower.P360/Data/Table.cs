// Stand-in for the plant cloud data library: a table of a data set (a P&ID class: its rows, and the table it derives from).
using System.Collections.Generic;

namespace Autodesk.ProcessPower.P360.Data
{
    public class Table
    {
        public string Id { get; set; }

        public string DisplayName { get; set; }

        /// <summary>The id of the table this one derives from; null at the root.</summary>
        public string BaseTable { get; set; }

        public ICollection<Row> Rows { get; set; }
    }
}
