// Stand-in for the cloud model server's client-server library: the place of a model: its server, its path there, its kind and its region.
using System;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [Serializable]
    public class ModelLocation
    {
        public ModelLocation(string centralServer, string relativePath, ModelLocationType locationType, string region)
        {
            CentralServer = centralServer;
            RelativePath = relativePath;
            LocationType = locationType;
            Region = region;
        }

        public string CentralServer { get; set; }

        public string RelativePath { get; set; }

        public ModelLocationType LocationType { get; set; }

        public string Region { get; set; }
    }
}
