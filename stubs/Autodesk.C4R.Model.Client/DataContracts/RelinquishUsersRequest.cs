// Stand-in for the cloud model service client: gives up every permission the listed users hold in a model.
using System.Collections.Generic;

namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class RelinquishUsersRequest : ModelRequest
    {
        public List<int> Users { get; set; } = new List<int>();
    }
}
