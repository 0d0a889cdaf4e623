// Stand-in for the cloud model server's client-server library: what a client knows of a model's history: its latest episode and its own local model.
using System;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [Serializable]
    public class ModelHistoryCheckInfo
    {
        public ModelHistoryCheckInfo(EpisodeGuid latestEpisodeGuid, GUIDValue clientModelGuid)
        {
            LatestEpisodeGuid = latestEpisodeGuid;
            ClientModelGuid = clientModelGuid;
        }

        public EpisodeGuid LatestEpisodeGuid { get; set; }

        public GUIDValue ClientModelGuid { get; set; }
    }
}
