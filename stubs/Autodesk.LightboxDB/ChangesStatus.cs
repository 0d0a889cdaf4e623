// Stand-in for the coordination-model change library: the changes of a referenced cloud model's objects that the
// document's associations store holds and the user has not acknowledged, by outside id.
using System.Collections.Generic;
using LightboxCore.Model;

namespace Autodesk.LightboxDB
{
    public class ChangesStatus
    {
        public int ReferenceId { get; set; }
        public Dictionary<string, ChangeInfo> ModifiedElements { get; } = new Dictionary<string, ChangeInfo>();
        public Dictionary<string, ChangeInfo> DeletedElements { get; } = new Dictionary<string, ChangeInfo>();
    }
}
