// Stand-in for the plant cloud data library: a line of a line group: a part of the group (where it is drawn) with its
// start, inline and end parts.
using System.Collections.Generic;

namespace Autodesk.ProcessPower.P360.Data
{
    public class PnIdLine : PnIdPart
    {
        public ICollection<PnIdPart> StartParts { get; set; }

        public ICollection<PnIdPart> InlineParts { get; set; }

        public ICollection<PnIdPart> EndParts { get; set; }
    }
}
