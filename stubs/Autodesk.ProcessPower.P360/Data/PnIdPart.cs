// Stand-in for the plant cloud data library: a part on a line (valve, fitting, equipment ...) and where it is drawn.
using System.Collections.Generic;

namespace Autodesk.ProcessPower.P360.Data
{
    public class PnIdPart : Row
    {
        public ICollection<EntityLink> EntityLinks { get; set; }

        public ICollection<Row> Drawings { get; set; }
    }
}
