namespace Autodesk.Revit.CloudWorksharing.DocumentManagement.GatewayClientWrappers
{
    /// <summary>
    /// The client that this add-in registers with the host's cloud collaboration session at start and
    /// unregisters at shutdown. It is created with the extended API services; the host's session
    /// calls none of its members here.
    /// </summary>
    public class SkyscraperClientHost
    {
    }
}
