// Stand-in for the plant cloud data library: a checked-in revision of a document.
using System;

namespace Autodesk.ProcessPower.P360.Data
{
    public class DocumentRevision
    {
        public User User { get; set; }

        public DateTimeOffset? DateModified { get; set; }

        public DateTimeOffset? DateSubmitted { get; set; }

        public string Comments { get; set; }
    }
}
