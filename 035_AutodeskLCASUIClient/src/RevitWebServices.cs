namespace Autodesk.LCASUIClient
{
    /// <summary>
    /// Temporary wrapper class for AdWebServicesBaseUI class.
    /// Required because the class is not compiled with .NET 8 compatible WebView2 dlls and thus crashes if used in our plugin.
    /// Once this class is remade to be based on webview 10/11 it should be removed as long versions, 2026 and above, will all have the same dlls .
    /// </summary>
    internal class RevitWebServices
    {
        /// <summary>
        /// Indicates whether the current instance is logged in.
        /// </summary>
        public bool IsLoggedIn
        {
            // A missing service instance reads as not logged in instead of throwing.
            get => Autodesk.Revit.AdWebServicesBase.GetInstance()?.IsLoggedIn() ?? false;
        }

        /// <summary>
        /// Returns the current access token or null if not logged in.
        /// </summary>
        public string GetAccessToken()
        {
            // Returns null when no service instance exists. Callers must handle a null token.
            return Autodesk.Revit.AdWebServicesBase.GetInstance()?.GetOAuth2AccessToken();
        }

        /// <summary>
        /// Returns the current user ID or null if not logged in.
        /// </summary>
        public string GetUserId()
        {
            // Returns null when no service instance exists, the same as the token call.
            return Autodesk.Revit.AdWebServicesBase.GetInstance()?.GetUserId();
        }
    }
}
