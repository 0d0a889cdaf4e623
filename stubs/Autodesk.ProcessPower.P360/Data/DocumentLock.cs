// Stand-in for the plant cloud data library: who has a document checked out, from which client, since when.
using System;

namespace Autodesk.ProcessPower.P360.Data
{
    public class DocumentLock
    {
        public string Client { get; set; }

        public DateTimeOffset? Date { get; set; }

        public User User { get; set; }
    }
}
