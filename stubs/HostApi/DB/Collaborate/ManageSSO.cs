// Stand-in for the host's API: the host's single sign-on session as collaboration code reads it. The user is
// signed in only while the sign-in session (AdWebServicesBase) is; signing in opens the host's sign-in dialog,
// which signs in the user that the run names, else is answered as cancelled.
using Autodesk.Revit.DB.ExceptionHelper;

namespace Autodesk.Revit.DB.Collaborate
{
    public static class ManageSSO
    {
        /// <summary>Stand-in plumbing: the signed-in user's id and tokens, set by the sign-in dialog or a test that signs in.</summary>
        public static string UserId { get; set; } = string.Empty;
        public static string AccessToken { get; set; } = string.Empty;
        public static string IdToken { get; set; } = string.Empty;

        public static bool isLoginValid() => AdWebServicesBase.GetInstance().IsLoggedIn() && !AdWebServicesBase.GetInstance().IsLoginExpired();

        public static string getLoginUserId() => isLoginValid() ? UserId : string.Empty;

        /// <summary>Stand-in plumbing: the signed-in user's name, set by the sign-in dialog or a test that signs in.</summary>
        public static string UserName { get; set; } = string.Empty;

        public static string getLoginUserName() => isLoginValid() ? UserName : string.Empty;

        /// <summary>"Bearer" and the access token; empty while signed out.</summary>
        public static string getOAuth2Header() => isLoginValid() && !string.IsNullOrEmpty(AccessToken) ? "Bearer " + AccessToken : string.Empty;

        public static string getIdToken() => isLoginValid() ? IdToken : string.Empty;

        /// <summary>Opens the sign-in dialog; a sign-in that fails raises the host's unauthenticated-user exception through the helper.</summary>
        public static void logIntoA360(ref string id, NativeExceptionHelper exceptionHelper)
        {
            if (!AdWebServicesBaseUI.GetInstance().Login())
            {
                exceptionHelper.Raise("RevitServerUnauthenticatedUserNativeException");
            }
            id = getLoginUserId();
        }
    }
}
