// Stand-in for the cloud model service client: the data parts to read at a timeline version, grouped by the version that wrote
// them, and the access token of the read.
using System.Collections.Generic;

namespace Autodesk.C4R.Model.Client.DataContracts.ModelData
{
    public class ReadDataResponse : ModelResponse
    {
        public DataAccessToken DataAccessToken { get; set; }

        public Dictionary<string, DataResources> DataResources { get; set; } = new Dictionary<string, DataResources>();
    }
}
