using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Collaborate;

namespace Autodesk.Revit.CloudWorksharing.Clients.Shared
{
    /// <summary>
    /// Provides user info on behalf of Revit Windows
    /// </summary>
    public class UserInfoProvider : Autodesk.Revit.CloudWorksharing.Shared.IUserInfoProvider
    {
        /// <summary>
        /// REVIT
        /// </summary>
        private readonly Autodesk.Revit.ApplicationServices.Application _app;

        /// <summary>
        /// REVIT
        /// </summary>
        public UserInfoProvider(Autodesk.Revit.ApplicationServices.Application app)
        {
            // Stored for GetUserName; the SSO members read ManageSSO directly and do not use it.
            _app = app;
        }
        /// <summary>
        /// Returns the SSO end user id
        /// </summary>
        public string GetSsoUserId()
        {
            // Returns whatever ManageSSO reports for the current login, with no caching here.
            return ManageSSO.getLoginUserId();
        }

        /// <summary>
        /// Returns the oauth header for the current user
        /// </summary>
        public string GetOAuth2Header()
        {
            // Read on every call, so a refreshed login is picked up without rebuilding this
            // provider.
            return ManageSSO.getOAuth2Header();
        }

        /// <summary>
        /// Returns the user name of the user the current session is acting on behalf of
        /// </summary>
        public string GetUserName()
        {
            return _app.Username;
        }

        /// <summary>
        /// Indicates if the current session is a valid login (as opposed to logging in backing off an open file)
        /// </summary>
        public bool IsLoginValid()
        {
            // Passes the ManageSSO result straight through.
            return ManageSSO.isLoginValid();
        }
    }
}
