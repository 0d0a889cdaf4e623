// Stand-in for the model server's client-server library: the id of one episode of a model's history.
using System;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model
{
    [Serializable]
    public class EpisodeGuid
    {
        public static readonly EpisodeGuid Invalid = new EpisodeGuid(Guid.Empty);

        public EpisodeGuid(Guid guid)
        {
            GUID = guid;
        }

        public Guid GUID { get; private set; }
    }
}
