// Stand-in for the cloud model versioning service's REST client library: a model version's publishing: its job, status and version.
using System;

namespace Autodesk.C4R.Versioning.Client.Entities
{
    public class ModelVersionPublishResult
    {
        public string JobId { get; set; }
        public ModelVersionPublishStatus Status { get; set; }
        public int Version { get; set; }
        public DateTime PublishedDate { get; set; }
    }
}
