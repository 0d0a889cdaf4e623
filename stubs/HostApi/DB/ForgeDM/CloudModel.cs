// Stand-in for the host's API: a cloud model as the host's cloud browser lists it.
using System;

namespace Autodesk.Revit.DB.ForgeDM
{
    public class CloudModel
    {
        public CloudModel(string id, string name, Guid modelGuid) { Id = id; Name = name; ModelGuid = modelGuid; }

        public string Id { get; }
        public string Name { get; }
        public Guid ModelGuid { get; }
    }
}
