// Stand-in for the cloud gateway's REST client library: a project of a hub; Guid is its cloud-model project id.
using System;

namespace Autodesk.Gateway.Client.Entities.Generic
{
    public class Project
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public Guid Guid { get; set; }
    }
}
