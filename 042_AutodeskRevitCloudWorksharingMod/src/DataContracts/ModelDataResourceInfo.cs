/*
 * Describes a resource as it is stored centrally: id, revision, file name, timeline version and
 * episode GUID. ModelDataResourceMetadata carries its byte size, and the read service returns the
 * two as pairs. Identity is the id plus the revision; ordering, equality and hashing ignore the
 * other fields.
 */
using System;

namespace Autodesk.Revit.CloudWorksharing.ModelData.DataContracts
{
    public class ModelDataResourceInfo
    {
        public ModelDataResourceId ResourceId { get; set; }
        public uint Revision { get; set; }
        public string ResourceFileName { get; set; }
        public uint TimelineVersion { get; set; }
        public Guid VersionEpisodeGuid { get; set; }

        /// <summary>
        /// Orders by ResourceId, then Revision, so revisions of one resource sit together in
        /// ascending order. ResourceId must be set, because it is dereferenced without a check.
        /// </summary>
        virtual public int CompareTo(ModelDataResourceInfo other)
        {
            if (other == null)
                return 1;

            var cmp = ResourceId.CompareTo(other.ResourceId);

            return (cmp == 0) ? Revision.CompareTo(other.Revision) : cmp;
        }

        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, this))
                return true;

            var resInfo = obj as ModelDataResourceInfo;

            return resInfo != null && this.ResourceId.Equals(resInfo.ResourceId) && this.Revision.Equals(resInfo.Revision);
        }

        /// <summary>
        /// Hashes only ResourceId, so every revision of one resource shares a hash, which stays
        /// consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return ResourceId.GetHashCode();
        }
    }

    public class ModelDataResourceMetadata
    {
        public ulong ResourceSize { get; set; }
    }
}
