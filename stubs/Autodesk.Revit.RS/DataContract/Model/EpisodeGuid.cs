// Stand-in for the cloud model server's client-server library: the id of one episode (one saved step) of a model's history.
using System;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [Serializable]
    public class EpisodeGuid : IEquatable<EpisodeGuid>
    {
        public static readonly EpisodeGuid Invalid = new EpisodeGuid(GUIDValue.Invalid);

        public EpisodeGuid(GUIDValue guidValue)
        {
            GUIDValue = guidValue;
        }

        public GUIDValue GUIDValue { get; set; }

        public bool Equals(EpisodeGuid other) => other != null && Equals(other.GUIDValue, GUIDValue);

        public override bool Equals(object obj) => Equals(obj as EpisodeGuid);

        public override int GetHashCode() => GUIDValue?.GetHashCode() ?? 0;

        public override string ToString() => GUIDValue?.ToString();
    }
}
