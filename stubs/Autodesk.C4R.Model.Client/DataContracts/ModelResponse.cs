// Stand-in for the cloud model service client: the status and headers of a response.
using System.Collections.Generic;

namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class ModelResponse : ModelRestResponse
    {
        public IDictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();
    }
}
