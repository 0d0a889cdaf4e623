// Stand-in for the cloud model service client: the access token of a read of a cloud model's data.
using System;

namespace Autodesk.C4R.Model.Client.DataContracts.ModelData
{
    public class DataAccessToken
    {
        public Guid AccessGuid { get; set; }
        public Guid ModelCreationEpisode { get; set; }
    }
}
