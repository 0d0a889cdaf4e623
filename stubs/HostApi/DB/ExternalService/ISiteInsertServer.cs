// Stand-in for the host's API: the server of the host's site insert service, which links topography files.
namespace Autodesk.Revit.DB.ExternalService
{
    public interface ISiteInsertServer : IExternalServer
    {
        bool Insert(SiteInsertServiceData data);
        bool UpdateSiteData(SiteInsertServiceData data);
        bool ShowLinkTopoAccuracyUpgradeTaskDlg();
    }
}
