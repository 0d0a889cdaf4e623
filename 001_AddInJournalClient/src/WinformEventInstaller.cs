using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace AddInJournalClient
{
    /// <summary>
    /// This class enables developer to install event handler
    /// current event handler will be the first, and then be invoked the previous installed event handlers.
    /// </summary>
    public sealed class WinformEventInstaller
    {
        /// <summary>
        /// Puts a new handler at the front of an event's invocation list. It does this by removing
        /// the existing handlers, adding the new one, and re-adding the rest.
        /// </summary>
        private object m_sender;    // The object whose events are hooked

        private void Initialize()
        {
            Type type = m_sender.GetType();

            //***************************************
            // Event info
            // Use Public instance flag due to:
            //   1) event is different from Delegate
            //   2) event is always public
            EventInfo[] eventArray = type.GetEvents();
            m_events.AddRange(eventArray);

            //******************************************
            // Find all EventHandlerList or EventHandler field in current type and its parents.
            //
            // FieldInfo set parameter can accept private or public fields.
            // So just get fields with Instance.

            while (!type.Equals(typeof(object)))
            {
                // The walk covers base types because controls keep their handler storage in
                // private fields of ancestor classes. GetFields with Instance does not return a
                // base class's private fields.
                FieldInfo[] fieldArray = type.GetFields(BindingFlags.Instance
                                                            | BindingFlags.Public
                                                            | BindingFlags.NonPublic);
                foreach (FieldInfo field in fieldArray)
                {
                    // Both EventHandlerList storage and plain delegate fields are collected as
                    // places where an event's handlers may live.
                    if (field.FieldType.Equals(typeof(EventHandlerList)) ||
                        typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        m_delegateFields.Add(field);
                    }
                }
                type = type.BaseType;
            }
        }

        private EventInfo FindEventInfo(string eventText)
        {
            // A name that is not found returns null, and callers then throw
            // NullReferenceException.
            return m_events.Find(delegate (EventInfo info) { return info.Name.Equals(eventText); });
        }

        /// <summary>
        /// The handler is added first, so that the search below can find the storage that now holds
        /// it.
        /// </summary>
        private void InstallEvent(EventInfo eventInfo, Delegate eventHandler)
        {
            // Never fail
            eventInfo.AddEventHandler(m_sender, eventHandler);

            // containing event deleate which will be searched.
            Delegate handlerContainer = null;

            foreach (FieldInfo field in m_delegateFields)
            {

                //****************************************
                // Find all event handlers in field.
                // Return when matched event handler is founded.

                if (field.FieldType.Equals(typeof(EventHandlerList)))
                {
                    handlerContainer = FindContainerInEventHandlerList(eventHandler, field);
                }
                else
                {
                    // Field.FieldType should be of type EventInfo.EventHandlerType 
                    // such as type PropertyChangedEventHandler, ValidatingEventHandler, etc
                    if (field.FieldType.Equals(eventInfo.EventHandlerType))
                    {
                        handlerContainer = FindContainerInEventHandler(eventHandler, field);
                    }
                }
                // Jump out of the loop when find event handler container.
                if (null != handlerContainer)
                {
                    break;
                }
            }

            // If no storage holding the handler was found, handlerContainer is null and
            // InsertInFirst throws.
            InsertInFirst(eventInfo, eventHandler, handlerContainer);
            // Dictionary.Add throws if this event is already installed on this instance, so each
            // event can be hooked only once per installer.
            m_installedEventMap.Add(eventInfo, eventHandler);
        }

        private void InsertInFirst(EventInfo eventInfo, Delegate handler, Delegate handlerContainer)
        {
            // Remove all previously installed event handler
            Delegate[] arrayHandler = handlerContainer.GetInvocationList();
            // The snapshot is taken before removal, so it still lists every handler, the new one
            // included.
            foreach (var eachHander in arrayHandler)
            {
                eventInfo.RemoveEventHandler(m_sender, eachHander);

            }

            // Insert event handler 
            eventInfo.AddEventHandler(m_sender, handler);

            // Re-add the existed previous event handlers.
            foreach (var eachHander in arrayHandler)
            {
                // The new handler is already first, so it is skipped to avoid adding it twice.
                if (eachHander.Equals(handler))
                    continue;
                eventInfo.AddEventHandler(m_sender, eachHander);
            }
        }

        private static bool Exist(Delegate handlerContainer, Delegate handler)
        {
            if (null != handlerContainer)
            {
                Delegate[] arrayHandler = handlerContainer.GetInvocationList();
                return !(-1 == Array.IndexOf(arrayHandler, handler));
            }
            return false;
        }

        private Delegate FindContainerInEventHandler(Delegate handler, FieldInfo containerField)
        {
            Delegate container = null;
            Delegate anEvent = (Delegate)containerField.GetValue(m_sender);
            if (Exist(anEvent, handler))
            {
                container = anEvent;
            }
            return container;
        }

        private Delegate FindContainerInEventHandlerList(Delegate handler, FieldInfo handlerListField)
        {
            // This relies on EventHandlerList's private _head, _handler and _next fields being a
            // linked list. If those names change, this throws.
            EventHandlerList events = (EventHandlerList)handlerListField.GetValue(m_sender);

            object head = ReflectionUtil.GetProperty(events, "_head");
            while (null != head)
            {
                Delegate anEvent = (Delegate)ReflectionUtil.GetProperty(head, "_handler");

                if (Exist(anEvent, handler))
                {
                    return anEvent;
                }
                head = ReflectionUtil.GetProperty(head, "_next");
            }
            return null;
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="sender">
        /// The event to install
        /// </param>
        public WinformEventInstaller(object sender)
        {
            m_sender = sender;
            Initialize();
        }

        /// <summary>
        /// Multicast delegate should be insert in the first, and where it is in the chain is unknown.
        /// </summary>
        /// <param name="eventName">
        /// Registered event
        /// </param>
        /// <param name="target">
        /// The target of eventHandler
        /// </param>
        /// <param name="method">
        /// The Hander name
        /// </param>
        public void AddEventHandler(string eventName, object target, string method)
        {
            // The event is looked up by its exact, case-sensitive public name.
            EventInfo eventInfo = FindEventInfo(eventName);

            // Event type inherited from MulticastDelegate. CreateDelegate is ok.
            Delegate eventHandler = Delegate.CreateDelegate(eventInfo.EventHandlerType, target, method);
            InstallEvent(eventInfo, eventHandler);
        }

        /// <summary>
        /// The method can be static or instance method.
        /// </summary>
        /// <param name="eventName">
        /// Registered event
        /// </param>
        /// <param name="method">
        /// Static method or instance method
        /// </param>
        public void AddEventHandler(string eventName, MethodInfo method)
        {
            // Get the EventInfo represents specified registered event
            EventInfo eventInfo = FindEventInfo(eventName);
            Delegate eventHandler = Delegate.CreateDelegate(eventInfo.EventHandlerType, method);
            InstallEvent(eventInfo, eventHandler);
        }

        /// <summary>
        /// Remove all installed event handlers
        /// </summary>
        public void RemoveAllEventHandlers()
        {
            // Only handlers added through this installer are removed. Handlers that were there
            // before stay, in their reordered positions.
            foreach (var eachPair in m_installedEventMap)
            {
                eachPair.Key.RemoveEventHandler(m_sender, eachPair.Value);
            }
            m_installedEventMap.Clear();
        }

        /// <summary>
        /// Remove specified event handler
        /// </summary>
        /// <param name="eventName">
        /// The event name
        /// </param>
        public void RemoveEventHandler(string eventName)
        {
            EventInfo eventInfo = FindEventInfo(eventName);
            Delegate eventHandler = null;
            if (m_installedEventMap.TryGetValue(eventInfo, out eventHandler))
            {
                eventInfo.RemoveEventHandler(m_sender, eventHandler);
                m_installedEventMap.Remove(eventInfo);
            }
        }

        private List<FieldInfo> m_delegateFields = new List<FieldInfo>();     // Containing event handler filed
        private List<EventInfo> m_events = new List<EventInfo>();           // Registered event list
        private Dictionary<EventInfo, Delegate> m_installedEventMap = new Dictionary<EventInfo, Delegate>();    // Installed event map.
    }
}
