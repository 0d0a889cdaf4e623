// Stand-in for the plant cloud data library: a project item (file) as the project manager keeps it: its storage
// object, version, check-out and check-in state.
using System;

namespace Autodesk.ProcessPower.P360.Data
{
    public class ProjectItemInfo
    {
        public string Id { get; set; }

        public string ProjectId { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public string A360Link { get; set; }

        /// <summary>The storage object key of the item's file.</summary>
        public string A360Id { get; set; }

        public string VersionId { get; set; }

        public int Length { get; set; }

        public int Sequence { get; set; }

        public bool Deleted { get; set; }

        public string CheckedOutClient { get; set; }

        public DateTimeOffset? CheckedOutAt { get; set; }

        public string CheckedOutBy { get; set; }

        public string Creator { get; set; }

        public DateTimeOffset CreatedAt { get; set; }

        public string ModifiedBy { get; set; }

        public DateTimeOffset? ModifiedAt { get; set; }

        public string CheckedInBy { get; set; }

        public DateTimeOffset? CheckedInAt { get; set; }

        public string Comments { get; set; }
    }
}
