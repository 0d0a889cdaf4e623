/*
 * Relays Autodesk web-service account notifications to the shared event dispatcher as plain string
 * event names. Observers hear about sign-in, sign-out, server and token changes without depending
 * on the SSO interface. If the injected dispatcher is null, every notification is dropped.
 */
using System;
using Autodesk.Revit.SSONET;

namespace ModelBrowser
{
    public sealed class AdWebServicesObserver : IAdWebServicesObserver
    {
        private readonly IEventDispatcher eventDispatcher;
        /// <summary>
        /// Created once per instance and returned by GetId, so each observer object keeps one
        /// stable identity.
        /// </summary>
        private readonly Guid id = Guid.NewGuid();

        public AdWebServicesObserver(IEventDispatcher eventDispatcher)
        {
            this.eventDispatcher = eventDispatcher;
        }

        public Guid GetId()
        {
            return id;
        }

        public bool AboutToLogout()
        {
            return true;
        }

        public void AccountCreated()
        {

        }

        public void LoggedIn()
        {
            eventDispatcher?.DispatchEvent("LoggedIn");
        }

        public void LoggedOut()
        {
            eventDispatcher?.DispatchEvent("LoggedOut");
        }

        public void LoggingOut()
        {
            eventDispatcher?.DispatchEvent("LoggingOut");
        }

        public void ServerChanged()
        {
            eventDispatcher?.DispatchEvent("ServerChanged");
        }
        public void TokenRefreshed()
        {
            eventDispatcher?.DispatchEvent("TokenRefreshed");
        }
    }

}
