// Stand-in for the cloud model server's client-server library: what the server tells of a data part besides its id: its size.
using System;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [Serializable]
    public class ModelDataResourceMetadata
    {
        public ModelDataResourceMetadata()
        {
        }

        public ModelDataResourceMetadata(ulong resourceSize)
        {
            ResourceSize = resourceSize;
        }

        public ulong ResourceSize { get; set; }
    }
}
