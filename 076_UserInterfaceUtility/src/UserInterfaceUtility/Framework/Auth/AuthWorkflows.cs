/*
 * Makes sure the user has a live sign-in before cloud work: true when already logged in and
 * unexpired, otherwise the login UI is shown and its result returned; false if no web service
 * instance exists.
 */
using Autodesk.Revit;

namespace UserInterfaceUtility.Framework.Auth
{
    public class AuthWorkflows
    {
        public static bool HandleSSOForCloudWorkflow()
        {
            var webServiceBase = AdWebServicesBase.GetInstance();

            if (webServiceBase == null) return false;

            if (!webServiceBase.IsLoggedIn() || webServiceBase.IsLoginExpired())
            {
                var adWebServicesBaseUi = AdWebServicesBaseUI.GetInstance();
                if (!adWebServicesBaseUi.Login()) return false;
            }

            return true;
        }
    }
}
