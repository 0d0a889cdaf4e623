using Autodesk.Revit.DB.ExternalService;

namespace ModelBrowser
{
    /// <summary>
    /// The model browser's side of the host's cloud model UI: registered with the host's entitlement service at start.
    /// </summary>
    public class CloudModelUIServer : ICloudModelUIServer
    {
    }
}
