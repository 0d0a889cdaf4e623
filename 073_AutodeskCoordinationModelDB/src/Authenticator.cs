using NavisworksDrawing;
using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.CoordinationModelDB
{
    /// <summary>
    /// Handle token and login state queries
    /// </summary>
    public class Authenticator
    {
        public static AdWebServicesBase Instance => AdWebServicesBase.GetInstance();
        public static AdWebServicesBaseUI InstanceUI => AdWebServicesBaseUI.GetInstance();

        /// <summary>
        /// Returns a fresh object each time; all state lives in static members.
        /// </summary>
        public static Authenticator GetInstance ()
        {
            return new Authenticator();
        }

        public static string GetToken ()
        {
            return Instance.GetOAuth2AccessToken();
        }

        public static string GetUserId ()
        {
            return Instance.GetLoginUserName();
        }

        public static bool IsLoginValid ()
        {
            // A session counts as valid only when the user is logged in and the login has not
            // expired.
            if (Instance.IsLoggedIn() == false || Instance.IsLoginExpired() == true)
                return false;

            return true;
        }

        public static bool ShowLoginUI { get; set; } = true;

        public static bool EnsureValidToken ()
        {
            if (!IsLoginValid())
            {
                // Collaborate depends on login and make sure there
                // is a non-null token.
                if (ShowLoginUI)
                {
                    if (!InstanceUI.Login())
                        return false;
                }
                // Checked again after the prompt because a successful Login call alone does not
                // prove the session is valid and unexpired.
                if (!IsLoginValid())
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Provide sign-in details for Collaborate
    /// </summary>
    /// <remarks>The API already implements Application and Control
    /// Access states etc which allows Navisworks clients such as
    /// Worksite and Document Manager to automatically sign-in - but
    /// not Collaborate.  Authorisation for Collaborate can however
    /// be provided implement the AuthenticationProvider interface</remarks>
    public class AuthenticationProviderImpl : AuthenticationProvider
    {
        /// <summary>
        /// Registers a new provider instance each call; call once so the viewer pulls tokens from
        /// Authenticator.
        /// </summary>
        public static void Initialize ()
        {
            AuthenticationProvider.SetInstance(new AuthenticationProviderImpl());
        }
        public override string GetToken()
        {
            if (Authenticator.IsLoginValid ())
                return Authenticator.GetToken();
            Application.PostInHouseDbgInfo(
                "Failed to obtain a valid token for Navisworks",
                "Alex Example",
                "2023/06/21",
                96,
                "F:\\Ship26.4\\2026_px64\\RevitAdditions\\Source\\Addins\\CoordinationModel\\CoordinationModelDB\\Authenticator.cs");
            // Returns an empty string rather than null when no valid session exists, so the
            // viewer's authentication hook always receives a string.
            return string.Empty;
        }
    }
}
