// Stand-in for the cloud model server's client-server library: one data part of a model at one revision, and the file that holds it.
using System;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [Serializable]
    public class ModelDataResourceInfo : IComparable<ModelDataResourceInfo>
    {
        public ModelDataResourceInfo()
        {
        }

        public ModelDataResourceInfo(ModelDataResourceId resourceId, uint revision)
        {
            ResourceId = resourceId;
            Revision = revision;
        }

        public ModelDataResourceId ResourceId { get; set; }

        public uint Revision { get; set; }

        public string ResourceFileName { get; set; }

        public uint TimelineVersion { get; set; }

        public int CompareTo(ModelDataResourceInfo other)
        {
            if (other == null)
                return 1;
            int cmp = ResourceId.CompareTo(other.ResourceId);
            return cmp == 0 ? Revision.CompareTo(other.Revision) : cmp;
        }

        public override bool Equals(object obj) => obj is ModelDataResourceInfo info && Equals(info.ResourceId, ResourceId) && info.Revision == Revision;

        public override int GetHashCode() => ResourceId?.GetHashCode() ?? 0;

        public override string ToString() => ResourceId + "@" + Revision;
    }
}
