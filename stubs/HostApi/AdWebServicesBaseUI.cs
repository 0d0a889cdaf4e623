// Stand-in for the host's API: the host's sign-in dialog. No sign-in service runs here: the dialog signs in the user
// that the run names (the host's start option --user) with a new access token, which the stand-in services on this
// machine take; where the run names none it is answered as cancelled, and the user stays signed out.
using System;
using Autodesk.Revit.DB.Collaborate;

namespace Autodesk.Revit
{
    public class AdWebServicesBaseUI
    {
        private static readonly AdWebServicesBaseUI s_instance = new AdWebServicesBaseUI();

        public static AdWebServicesBaseUI GetInstance() => s_instance;

        /// <summary>Stand-in plumbing: the user that the run names, whom the dialog signs in; none unless a run or a test names one.</summary>
        public static string User { get; set; } = string.Empty;

        public bool Login()
        {
            var session = AdWebServicesBase.GetInstance();
            if (string.IsNullOrEmpty(User))
            {
                Console.WriteLine("[sign-in dialog] cancelled");
            }
            else if (!session.IsLoggedIn() || session.IsLoginExpired())
            {
                Console.WriteLine("[sign-in dialog] signed in " + User);
                session.UserId = session.UserName = ManageSSO.UserId = ManageSSO.UserName = User;
                session.AccessToken = ManageSSO.AccessToken = Guid.NewGuid().ToString("N");
                session.LoginExpired = false;
                session.SignIn(true);
            }
            return session.IsLoggedIn() && !session.IsLoginExpired();
        }
    }
}
