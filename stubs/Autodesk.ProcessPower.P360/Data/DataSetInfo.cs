// Stand-in for the plant cloud data library: a data set of a project (e.g. "PnID") and its tables.
using System.Collections.Generic;

namespace Autodesk.ProcessPower.P360.Data
{
    public class DataSetInfo
    {
        public string Id { get; set; }

        public ICollection<Table> Tables { get; set; }
    }
}
