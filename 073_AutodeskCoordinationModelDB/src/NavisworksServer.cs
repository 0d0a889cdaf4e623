using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.CoordinationModelDB
{
    /// <summary>
    /// A local coordination model link of a document as the links dialog shows it: its link type, and the dialog's row
    /// that it fills in.
    /// </summary>
    public class NavisworksServer
    {
        public NavisworksServer(Document document, ElementId linkTypeId)
        {
            Document = document;
            LinkTypeId = linkTypeId;
        }

        public Document Document { get; }
        public ElementId LinkTypeId { get; }

        /// <summary>
        /// The dialog's row of this link.
        /// </summary>
        public INavisworksLinkStatus Link { get; set; }

        public ExternalDataType Data
        {
            get { return ExternalDataTypeManager.GetExternalDataType(Document, LinkTypeId); }
        }

        public string SavedPath
        {
            get { return Data?.DataSource; }
        }

        public bool IsUnloaded
        {
            get { return !ExternalDataTypeManager.IsLinkLoaded(Document, LinkTypeId); }
        }

        /// <summary>
        /// Fills the row from the link: its name, saved and absolute path, path type, state, file size and instances.
        /// </summary>
        public void UpdateLinkStatus()
        {
            ExternalDataType data = Data;
            if (Link == null || data == null)
            {
                return;
            }
            Link.SavedPath = data.DataSource;
            Link.LinkName = Path.GetFileName(data.DataSource);
            Link.SavedPathType = PathUtilities.IsPathRooted(data.DataSource) ? NavisworksLinkPathType.Absolute : NavisworksLinkPathType.Relative;
            Link.AbsolutePath = PathUtilities.MakeAbsolutePathFromDocument(Document, data.DataSource);
            Link.InstancesCount = ExternalDataTypeManager.GetInstancesOfExternalDataType(Document, data).Count;
            bool found = !string.IsNullOrEmpty(Link.AbsolutePath) && File.Exists(Link.AbsolutePath);
            Link.FileSizeBytes = found ? new FileInfo(Link.AbsolutePath).Length : 0;
            Link.Status = !found ? NavisworksLinkStatusType.NotFound : IsUnloaded ? NavisworksLinkStatusType.Unloaded : NavisworksLinkStatusType.Loaded;
        }
    }
}
