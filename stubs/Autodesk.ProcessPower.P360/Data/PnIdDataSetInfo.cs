// Stand-in for the plant cloud data library: the P&ID data set, which also holds the drawing's pipe line groups.
using System.Collections.Generic;

namespace Autodesk.ProcessPower.P360.Data
{
    public class PnIdDataSetInfo : DataSetInfo
    {
        public ICollection<PnIdLineGroup> LineGroups { get; set; }
    }
}
