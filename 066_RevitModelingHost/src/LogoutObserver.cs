using System;
using Autodesk.Revit.SSONET;
using PnIDModeler;
using PnIDModeler.Models;

namespace RevitModelingHost
{
    /// <summary>
    /// Watches the host's sign-in: a sign-in or out asks for the entitlement again; signing out or changing servers drops
    /// the projects the modeler loaded and sends the pane back to its welcome page.
    /// </summary>
    public class LogoutObserver : IAdWebServicesObserver
    {
        private static LogoutObserver s_instance;
        private static readonly Guid s_id = new Guid("3B8E3D55-9A52-4F1C-8C1E-066000000021");

        public static LogoutObserver GetInstance() => s_instance ?? (s_instance = new LogoutObserver());

        public Guid GetId() => s_id;

        public bool AboutToLogout() => true;

        public void AccountCreated()
        {
        }

        public void LoggedIn()
        {
            ClientApp.HostApp?.ResetEntitlement();
        }

        public void LoggedOut()
        {
            ClientApp.HostApp?.ResetEntitlement();
            PnIdModelerContext.clearAllPnIDModelerContext();
            if (ClientApp.ModelerViewModel != null)
            {
                // Page 2 is the welcome page, which asks the user to sign in.
                ClientApp.ModelerViewModel.SetCurrentPageByIndex(2);
                ClientApp.InvalidateView();
            }
        }

        public void LoggingOut()
        {
        }

        public void ServerChanged() => LoggedOut();

        public void TokenRefreshed()
        {
        }
    }
}
