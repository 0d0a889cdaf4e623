// Stand-in for the host's API: what the load of a linked model hands back: the local file the host links.
namespace Autodesk.Revit.DB
{
    public class LinkLoadContent : ExternalResourceLoadContent
    {
        private ModelPath m_linkDataPath;

        public void SetLinkDataPath(ModelPath path) => m_linkDataPath = path;

        public ModelPath GetLinkDataPath() => m_linkDataPath;
    }
}
