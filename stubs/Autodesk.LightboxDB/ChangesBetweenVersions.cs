// Stand-in for the coordination-model change library: the objects' changes between two versions of a model.
using System.Collections.Generic;
using LightboxCore.Model;

namespace Autodesk.LightboxDB
{
    public class ChangesBetweenVersions
    {
        public int CurrentVersion { get; set; }
        public int PreviousVersion { get; set; }
        public List<ChangeInfo> ElementChanges { get; set; } = new List<ChangeInfo>();
    }
}
