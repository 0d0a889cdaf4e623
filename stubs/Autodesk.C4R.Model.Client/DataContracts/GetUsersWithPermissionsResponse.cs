// Stand-in for the cloud model service client: the users that hold permissions in a model.
using System.Collections.Generic;

namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class GetUsersWithPermissionsResponse : ModelResponse
    {
        public List<User> Users { get; set; } = new List<User>();
    }
}
