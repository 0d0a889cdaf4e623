// Stand-in for the host's API: the host-side reply listing the hubs of the cloud-collaboration service.
namespace Autodesk.Revit.Proxy.C4R
{
    public class GetBimHubsResponseProxy : BimResponseProxy
    {
        public GetBimHubsResponseProxy(int responseCode) : base(responseCode) { }
    }
}
