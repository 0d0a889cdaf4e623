// Stand-in for the cloud model server's client-server library: one data part that a write sends: its id, revision, name, action and the stored object that holds it.
using System;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [Serializable]
    public class ModelDataResource
    {
        public ModelDataResourceId Id { get; set; }

        public int Revision { get; set; }

        public string Name { get; set; }

        public int Version { get; set; }

        public ModelDataResourceWriteAction Operation { get; set; }

        public string ResourceObject { get; set; }

        public long Size { get; set; }
    }
}
