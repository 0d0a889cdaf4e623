// Stand-in for the render service's client contracts: a job that the service made of a render request, one a camera.
namespace Autodesk.RaaS.API
{
    public class ResponseJob
    {
        public string JobId { get; set; }
        public string RenderCameraName { get; set; }
    }
}
