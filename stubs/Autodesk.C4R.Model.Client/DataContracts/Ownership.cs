// Stand-in for the cloud model service client: the elements and worksets that users own.
using System.Collections.Generic;

namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class Ownership
    {
        public List<OwnedElement> OwnedElements { get; set; } = new List<OwnedElement>();
        public List<OwnedWorkset> OwnedWorksets { get; set; } = new List<OwnedWorkset>();
    }
}
