// Stand-in for the cloud model server's client-server library: the token that one read or write of a model's data holds from its begin to its end.
using System;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess
{
    [Serializable]
    public class ModelDataAccessToken
    {
        /// <summary>The token that a read gets when the model has no updates for it (the reserved GUID ...0001).</summary>
        public static readonly ModelDataAccessToken ModelDataAccessNoUpdateToken =
            new ModelDataAccessToken(new GUIDValue(new Guid("00000000-0000-0000-0000-000000000001")), EpisodeGuid.Invalid);

        public ModelDataAccessToken(GUIDValue accessGuid, EpisodeGuid creationDate)
        {
            AccessGuid = accessGuid;
            CreationDate = creationDate;
        }

        public GUIDValue AccessGuid { get; set; }

        public EpisodeGuid CreationDate { get; set; }

        public override bool Equals(object obj) => obj is ModelDataAccessToken token && Equals(token.AccessGuid, AccessGuid);

        public override int GetHashCode() => AccessGuid?.GetHashCode() ?? 0;

        public override string ToString() => AccessGuid?.ToString();
    }
}
