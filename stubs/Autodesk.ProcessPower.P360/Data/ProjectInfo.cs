// Stand-in for the plant cloud data library: a cloud plant project (its storage bucket and namespace, check-in state,
// its data sets and documents).
using System;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.P360.Data
{
    public class ProjectInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>The project's storage namespace.</summary>
        public string Namespace { get; set; }

        /// <summary>The storage bucket that holds the project's files.</summary>
        public string Bucket { get; set; }

        public string BackupId { get; set; }

        public A360Link A360_Link { get; set; }

        public string CheckedInBy { get; set; }

        public DateTimeOffset? CheckedInAt { get; set; }

        public string CheckedOutBy { get; set; }

        public string Comments { get; set; }

        public DateTimeOffset? ModifiedAt { get; set; }

        public ICollection<DataSetInfo> DataSets { get; set; }

        public ICollection<Document> Documents { get; set; }
    }
}
