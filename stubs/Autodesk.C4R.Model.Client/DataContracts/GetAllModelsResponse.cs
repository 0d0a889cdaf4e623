// Stand-in for the cloud model service client: the models of a project.
using System.Collections.Generic;

namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class GetAllModelsResponse : ModelResponse
    {
        public IEnumerable<Model> Models { get; set; } = new List<Model>();
    }
}
