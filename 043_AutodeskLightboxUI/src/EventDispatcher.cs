/*
 * Relays Autodesk web-services sign-in notifications to registered observers.
 * AdWebServicesObserver turns each notification into a DispatchEvent call whose single parameter
 * is the event's name. The EventDispatcher singleton passes that parameter array to each observer
 * it holds, in the order they were added.
 */
using Autodesk.Revit.SSONET;
using System;
using System.Collections.Generic;

namespace Autodesk.LightboxUI
{
    /// <summary>
    /// The AdWebServicesObserver concrete observer.
    /// </summary>
    public sealed class AdWebServicesObserver : IAdWebServicesObserver
    {
        private readonly IEventDispatcher eventDispatcher;
        /// <summary>
        /// Generated fresh for each instance, so two observers created for the same dispatcher
        /// report different ids.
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
            // Always answers true and dispatches nothing.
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

    /// <summary>
    /// The Event Dispatcher
    /// </summary>
    public sealed class EventDispatcher : IEventDispatcher
    {
        private readonly List<IEventObserver> eventObservers = new List<IEventObserver>();

        // Ensure that a new instance cannot be instantiated outside of this class
        private EventDispatcher()
        {
        }

        // Singleton
        /// <summary>
        /// The EventDispatcher singleton instance.
        /// </summary>
        public static EventDispatcher Instance { get; } = new EventDispatcher();

        public void AddObserver(IEventObserver observer)
        {
            // Observers are matched by Id rather than by reference, so a second observer with an
            // Id already present is not added.
            if (!eventObservers.Exists(item => item.Id == observer.Id))
            {
                eventObservers.Add(observer);
            }
        }

        public void RemoveObserver(IEventObserver observer)
        {
            // Removes every entry carrying the observer's Id.
            eventObservers.RemoveAll(item => item.Id == observer.Id);
        }

        public void DispatchEvent(params object[] parameters)
        {
            foreach (var item in eventObservers)
            {
                // Null entries are skipped, and each observer receives the same parameter array.
                item?.HandleEvent(parameters);
            }
        }
    }
}
