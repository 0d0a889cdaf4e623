// Stand-in for the plant cloud data library: a document of a project (a drawing or another project file): its
// storage object, its version, its lock and revisions.
using System.Collections.Generic;

namespace Autodesk.ProcessPower.P360.Data
{
    public class Document
    {
        public string Id { get; set; }

        public string ProjectId { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public string A360Link { get; set; }

        /// <summary>The storage object key of the document's file.</summary>
        public string StorageUrn { get; set; }

        public string VersionUrn { get; set; }

        public long Length { get; set; }

        public int Sequence { get; set; }

        public bool Deleted { get; set; }

        public DocumentLock Lock { get; set; } = new DocumentLock { User = new User() };

        public List<DocumentRevision> Revisions { get; set; } = new List<DocumentRevision>();
    }
}
