// Stand-in for the render service's client contracts: the states of a rendering job, as the service names them.
namespace Autodesk.RaaS.API
{
    public enum RenderingStatus
    {
        QUEUED,
        RUNNING,
        COMPLETED,
        FAILED,
        CANCELLED,
    }
}
