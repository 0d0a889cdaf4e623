// Stand-in for the host's API: the host's request to its site insert server: the file, the link type to reload or place, the load options;
// the server writes back the new link and the load result.
using System;
using Autodesk.Revit.DB.Architecture;

namespace Autodesk.Revit.DB.ExternalService
{
    public class SiteInsertServiceData
    {
        private readonly TopographyLinkLoadOption m_loadOption = new TopographyLinkLoadOption();
        private LinkLoadResult m_loadResult;

        public SiteInsertServiceData(Document document, string filePath, ImportPlacement placement, ElementId linkTypeId)
        {
            Document = document;
            FilePath = filePath;
            Placement = placement;
            LinkTypeId = linkTypeId;
        }

        public Document Document { get; }
        public string FilePath { get; }
        public ImportPlacement Placement { get; }
        public ElementId LinkTypeId { get; }
        public string SessionId { get; set; } = Guid.NewGuid().ToString();
        public bool DoReload { get; set; }
        public bool DoReloadFrom { get; set; }
        public bool IsRevitInAPIMode { get; set; }
        public bool ExportLinkAsLocalZip { get; set; }
        public ElementId LinkId { get; set; } = ElementId.InvalidElementId;

        public TopographyLinkLoadOption GetLinkLoadOption() => m_loadOption;

        public void SetLinkLoadResult(LinkLoadResult result) => m_loadResult = result;

        public LinkLoadResult GetLinkLoadResult() => m_loadResult;
    }
}
