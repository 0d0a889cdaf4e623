// Stand-in for the host's sign-in component: the interface of an observer that an add-in registers with the host's
// web-services session, told of each sign-in change.
using System;

namespace Autodesk.Revit.SSONET
{
    public interface IAdWebServicesObserver
    {
        Guid GetId();
        bool AboutToLogout();
        void AccountCreated();
        void LoggedIn();
        void LoggedOut();
        void LoggingOut();
        void ServerChanged();
        void TokenRefreshed();
    }
}
