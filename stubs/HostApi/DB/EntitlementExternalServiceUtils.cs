// Stand-in for the host's API: the host's entitlement service, which keeps one entitlement server and validates
// the signed-in user (the sign-in session stand-in: signed out unless a test signs in).
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.ExternalService.ExternalServices;

namespace Autodesk.Revit.DB
{
    public static class EntitlementExternalServiceUtils
    {
        private static SingleServerService Service =>
            (SingleServerService)ExternalServiceRegistry.GetService(BuiltInExternalServices.EntitlementExternalService);

        public static void RegisterEntitlementExternalServer(IEntitlementExternalServer server)
        {
            Service.AddServer(server);
            Service.SetActiveServer(server.GetServerId());
        }

        public static IEntitlementExternalServer GetEntitlementExternalServer() =>
            Service.GetServer(Service.GetActiveServerId()) as IEntitlementExternalServer;

        /// <summary>Stand-in plumbing: the cloud model UI server an add-in registered.</summary>
        public static ICloudModelUIServer CloudModelUIServer { get; private set; }

        public static void RegisterCloudModelUIServer(ICloudModelUIServer server) => CloudModelUIServer = server;

        /// <summary>True while a user is signed in and the sign-in has not expired.</summary>
        public static bool ValidateUser() =>
            AdWebServicesBase.GetInstance().IsLoggedIn() && !AdWebServicesBase.GetInstance().IsLoginExpired();
    }
}
