using System.Runtime.InteropServices;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.CloudWorksharing.DocumentManagement;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Collaborate;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using ExternalServices = Autodesk.Revit.DB.ExternalService.ExternalServices;
using DataStorageClient.Exceptions;

namespace Autodesk.Revit.CloudWorksharing.UI.Link;

/// <summary>
/// This is a managed server that responsible for displaying user messages for loading A360 resource.
/// </summary>
internal class A360ResourceUIServer : IExternalResourceUIServer
{
    private readonly ICloudWorksharingJournalLogger _logger;
    private readonly ICloudWorksharingDocumentManagementService _documentManagementService;

    public A360ResourceUIServer(ICloudWorksharingJournalLogger logger, ICloudWorksharingDocumentManagementService documentManagementService)
    {
        _logger = logger;
        _documentManagementService = documentManagementService;
    }

    /// <summary>
    /// The ID of this server.
    /// </summary>
    static internal Guid ServerId = new Guid("8B62DA07-5508-41AC-8A06-FF5CE9836F56");
    /// <summary>
    /// The ID of the ExternalDBApplicationServer that handles document operations for A360 resource.
    /// </summary>
    public Guid GetDBServerId()
    {
        return _documentManagementService.A360ResourceServerId;
    }

    /// <summary>
    /// Called after resource is browsed from server.
    /// </summary>
    /// <param name="resultType">Type indicating if there was an error while browsing.</param>
    /// <param name="browsingItemPath">The browsing path.</param>
    public void HandleBrowseResult(ExternalResourceUIBrowseResultType resultType, string browsingItemPath)
    {
        // The browse result is not inspected; any errors queued on the resource server are shown
        // regardless of resultType.
        ProcessErrors();
    }

    /// <summary>
    /// Called after resource is loaded from server.
    /// </summary>
    /// <param name="document">The host document.</param>
    /// <param name="loadData">An IList of ExternalResourceLoadData containing information about the loaded external resources.</param>
    public void HandleLoadResourceResults(Document document, IList<ExternalResourceLoadData> loadData)
    {
        // Errors are taken from the resource server's queue rather than from loadData, so each
        // queued failure gets one dialog per call.
        ProcessErrors();
    }
    
    /// <summary>
    /// Retrieves the description of this server.
    /// </summary>
    /// <returns>
    /// The description of this server.
    /// </returns>
    public string GetDescription()
    {
        return "Display user messages related to loading resources managed by A360ResourceServer";
    }

    /// <summary>
    /// Retrieves the name of this server.
    /// </summary>
    /// <returns>
    /// THe name of this server.
    /// </returns>
    public string GetName()
    {
        return "A360 Resource UI Server";
    }

    /// <summary>
    /// Retrieves this server id.
    /// </summary>
    /// <returns>
    /// The id which identifies this server.
    /// </returns>
    public Guid GetServerId()
    {
        return A360ResourceUIServer.ServerId;
    }

    /// <summary>
    /// Retrieves the service id which identifies the service which this server supports.
    /// </summary>
    /// <returns>
    /// The service id which identifies the service which this server supports.
    /// </returns>
    public ExternalServiceId GetServiceId()
    {
        return ExternalServices.BuiltInExternalServices.ExternalResourceUIService;
    }

    /// <summary>
    /// Retrieves the vendor id which identifies the vendor who provided this server.
    /// </summary>
    /// <returns>The vendor id.  Vendor id should conform to the "2 through 8 LATIN-1 characters without white-space" string
    /// form specified in guidelines available to all SDK licensees.</returns>
    public string GetVendorId()
    {
        return "JALRANIX";
    }

    private void ProcessErrors()
    {
        var a360ResourceServer = _documentManagementService.GetA360ResourceServer();
        if (a360ResourceServer == null)
            return;
        // Exceptions are cleared as they are read, so a later browse or load call does not show
        // the same error again.
        var exceptions = a360ResourceServer.GetAndClearAllExceptions();
        // A null or empty list means nothing failed and no dialog is shown.
        if (exceptions != null && exceptions.Any())
        {
            // One helper is reused for the whole batch; each exception may open its own modal
            // dialog, shown one after another in list order.
            A360ResourceUIServerExceptionUtils exceptionUtils = new A360ResourceUIServerExceptionUtils(_logger);
            foreach (var ex in exceptions)
                exceptionUtils.CommonExceptionProcessed(ex, true);

        }
    }

    /// <summary>
    /// Keeps this UI server in step with the DB server: registered while the DB server is, removed
    /// otherwise. A null Application leaves the registry unchanged.
    /// </summary>
    internal static void ManageRegistration(UIApplication uiApp, bool isDbServerRegistered)
    {
        var app = uiApp.Application;
        if (app == null)
            return;

        if (isDbServerRegistered)
            A360ResourceUIServer.Register(app);
        else
            A360ResourceUIServer.UnRegister();        
    }

    private static void Register(Application app)
    {
        ExternalService service = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.ExternalResourceUIService);

        if (service != null)
        {
            // The registration check makes repeated calls harmless, so the same server id is never
            // added twice.
            bool isRegistered = service.IsRegisteredServerId(A360ResourceUIServer.ServerId);
            if (!isRegistered)
            {
                // Built through the extended services factory so the logger and document
                // management service are supplied to the constructor.
                var uiServer = app.CreateInstanceWithExtendedApiServices<A360ResourceUIServer>();
                service.AddServer(uiServer);
            }
        }
    }

    private static void UnRegister()
    {
        ExternalService service = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.ExternalResourceUIService);

        if (service != null)
        {
            // Removal only happens when the id is registered, so unregistering twice is a no-op.
            if (service.IsRegisteredServerId(A360ResourceUIServer.ServerId))
                service.RemoveServer(A360ResourceUIServer.ServerId);
        }
    }
}
