// Stand-in for the host's API: the server of the host's site linker UI service: the dialog that picks the topography file to link.
namespace Autodesk.Revit.DB.ExternalService
{
    public interface ISiteLinkerUIServer : IExternalServer
    {
        /// <summary>The id of the site insert server that links what this dialog picks.</summary>
        System.Guid GetDBServerId();

        bool ShowLinkDlg(Document document, bool popSignin, SiteLinkerUIData data);
    }
}
