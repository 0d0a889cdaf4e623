// Stand-in for the cloud model service client: the data parts that one timeline version wrote.
using System;
using System.Collections.Generic;

namespace Autodesk.C4R.Model.Client.DataContracts.ModelData
{
    public class DataResources
    {
        public uint TimelineVersion { get; set; }
        public Guid EpisodeGuid { get; set; }
        public List<DataResource> Resources { get; set; } = new List<DataResource>();
    }
}
