// Stand-in for the host's API: a cloud project as the host's cloud browser lists it.
using System;

namespace Autodesk.Revit.DB.ForgeDM
{
    public class CloudProject
    {
        public CloudProject(string id, string name, Guid guid) { Id = id; Name = name; Guid = guid; }

        public string Id { get; }
        public string Name { get; }
        public Guid Guid { get; }
    }
}
