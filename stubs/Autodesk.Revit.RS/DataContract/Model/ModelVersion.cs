// Stand-in for the cloud model server's client-server library: a model version with the history that it follows.
using System;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [Serializable]
    public class ModelVersion : IComparable<ModelVersion>
    {
        public static readonly ModelVersion MaxModelVersion = new ModelVersion(new VersionNumber(int.MaxValue, int.MaxValue), new ModelHistoryCheckInfo(EpisodeGuid.Invalid, GUIDValue.Invalid));

        public ModelVersion()
            : this(new VersionNumber(), new ModelHistoryCheckInfo(EpisodeGuid.Invalid, GUIDValue.Invalid))
        {
        }

        public ModelVersion(VersionNumber version, ModelHistoryCheckInfo historyCheckInfo)
        {
            Version = version;
            HistoryCheckInfo = historyCheckInfo;
        }

        public VersionNumber Version { get; set; }

        public ModelHistoryCheckInfo HistoryCheckInfo { get; set; }

        public int CompareTo(ModelVersion other) => other == null ? 1 : (Version ?? new VersionNumber()).CompareTo(other.Version ?? new VersionNumber());

        public override string ToString() => Version + " (" + HistoryCheckInfo?.LatestEpisodeGuid + ")";
    }
}
