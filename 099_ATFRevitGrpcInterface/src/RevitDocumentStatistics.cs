/*
 * Plain data classes with public fields that describe a Revit document, a 3D view and file links.
 * Link references and view categories are carried as arrays, and file-level problems are reported
 * through an error message string instead of an exception.
 */
namespace ATFRevitGrpcInterface
{
    public class IdWithName
    {
        public long Id;
        public string Name;
    }

    public class RevitDocumentStatistics
    {
        /// <summary>
        /// Bytes
        /// </summary>
        public long FileSize;
        public int MajorVersion;
        public int Language;
        public int ViewsCount;
        public long ElementsCount;

        public bool IsRvtZip;

        public int FilesCount;
    }

    public class Revit3DViewStatistics
    {
        public long ElementsCount;
        public IdWithName[] Categories;
    }

    public class RevitFileStatistics
    {
        public string ErrorMessage;

        public RevitLinkReference[] LinkReferences;
    }

    public class RevitLinkReference
    {
        public long ElementId;
        public string Path;
        public string AbsolutePath;
        public string PathType;

        public string LinkedType;
        public string LinkedFileStatus;
    }
}
