// Stand-in for the cloud model service client: asks for the models of a project.
using System.Collections.Generic;

namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class GetAllModelsRequest : Autodesk.Http.IRestRequest
    {
        public string ProjectId { get; set; }
        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>();
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
    }
}
