// Stand-in for the host's API: the base of a way to resolve a failure, held by its proxy.
namespace Autodesk.Revit.DB
{
    public class FailureResolution
    {
        private readonly object m_proxy;

        protected FailureResolution(object proxy)
        {
            m_proxy = proxy;
        }

        protected object getProxy() => m_proxy;
    }
}
