// Stand-in for the plant cloud data library: a pipe line group, the drawings it is on and its lines.
using System.Collections.Generic;

namespace Autodesk.ProcessPower.P360.Data
{
    public class PnIdLineGroup : Row
    {
        public ICollection<Row> Drawings { get; set; }

        public ICollection<PnIdLine> Lines { get; set; }
    }
}
