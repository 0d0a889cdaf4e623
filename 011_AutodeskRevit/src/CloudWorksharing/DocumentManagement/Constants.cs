using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.ExternalService.ExternalServices;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement
{
    public class Constants
    {
        /// <summary>
        /// Keys and the default region value shared by the external service requests.
        /// </summary>
        public static readonly string ExternalServicesHubId = "hubId";
        public static readonly string ExternalServicesRegion = "region";
        public static readonly string DefaultServicesRegion = "GLOBAL";

        // DataConnectors|RevitLive all call it's oauth callback 'oauth'.
        // but we still need to support our old C360 behaviors. 
        public static readonly string[] OAuthRedirectPathComponents = { "oauth", "OAuthRedirect" };
        /// <summary>
        /// Both callback path names are accepted, so existing C360 redirects keep working beside
        /// the newer 'oauth' path.
        /// </summary>
        public static readonly string OAuthRedirect = "oauth_redirect_url";

        public static readonly string[] OxygenServerUrls = new[]
        {
            "https://accounts.example"                                     // integration/production
            , "https://accounts-staging.example"                           // staging
            , "http://accounts-dev.example"                                // dev
        };

        // Note: we maintain backwards compatible support for 'OAuth'
        // That is, if we see 'OAuth', we make the 'OAuthRefresh' and 'OAuth2Legged' requests.
        public static readonly string OAuth = "OAuth";

        // We reduce the scopes of our access token to only those required by the N/P endpoint our call
        // targets.  If we specify an invalid scope, we will get a 403.  Want to also ask for 2L access?
        // Add an x-ads-reducedpermissions header of the form: x-ads-reducedpermissions:2L
        public static readonly string ReducedPermissionsHeader = "x-ads-reducedpermissions";
    }
}
