// Stand-in for the maker's plant cloud client libraries: a file to download from a project's storage, and where to save it.
namespace Autodesk.Plant.Common.Entities
{
    public class DownloadFileRequest
    {
        /// <summary>The project's storage namespace.</summary>
        public string AcmNamespace { get; set; }

        /// <summary>The local file the download is saved to.</summary>
        public string FileName { get; set; }

        public string BucketKey { get; set; }

        public string ObjectKey { get; set; }
    }
}
