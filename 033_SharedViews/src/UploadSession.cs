/*
 * Holds the details of one file upload, and each instance gets its own Id at creation: a new Guid
 * in N format, 32 hex digits with no hyphens.
 */
using System;

namespace SharedViews
{
    public class UploadSession
    {
        public string CollaborationFileName { get; set; }
        public string DisplayName { get; set; }
        public long FileSize { get; set; }
        public string FileFullPath { get; set; }
        public string FileDirectoryName { get; set; }
        public string Id { get; private set; } = Guid.NewGuid().ToString("N");
    }
}
