/*
 * Groups one permission update result: workset and element information keyed by id, the users and
 * editing requests, the version reached for element snapshots, and an ETag value.
 */
using Autodesk.C4R.Model.Client.DataContracts;
using System.Collections.Generic;
using  Autodesk.C4R.Model.Client;

namespace Autodesk.Revit.CloudWorksharing.ModelEditingPermissions.DataContracts
{
    public class ExtPermissionUpdates 
    {
        public IDictionary<int, CombinedWorksetInfo> WorksetInformation { get; set; }
        public IDictionary<long, CombinedElementInfo> ElementInformation { get; set; }
        public IEnumerable<User> Users { get; set; }
        public IEnumerable<EditingRequest> EditingRequests { get; set; }

        public int LatestVersionForAeSnapshots { get; set; }

        public string ETag { get; set; }

    }
}
