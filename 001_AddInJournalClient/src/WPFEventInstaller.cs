/*
 * Registers a routed-event class handler that also fires for already-handled events, then moves it
 * to the front of the class's listener list. It does this by reaching through reflection into
 * PresentationCore's internal GlobalEventManager and rewriting the private Handlers array it
 * returns. If any lookup fails, the method returns quietly and the handler stays registered in its
 * default position. The PresentationCore assembly is cached in a static field once it has been
 * found.
 */
using System;
using System.Reflection;
using System.Windows;


namespace AddInJournalClient
{
    /// <summary>
    /// A helper class to hook up events
    /// </summary>
    public static class WPFEventInstaller
    {
        /// <summary>
        /// Stores the loaded PresentationCore assembly.
        /// </summary>
        private static Assembly PresentationCoreAssembly;

        /// <summary>
        /// Returns the loaded PresentationCore assembly (or null if 
        /// it is not loaded).
        /// </summary>
        /// <returns></returns>
        private static Assembly GetPresentationCore()
        {
            // If PresentationCore is not loaded yet, the field stays null and the assembly list is
            // searched again on the next call.
            if (PresentationCoreAssembly == null)
            {
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                foreach (Assembly a in assemblies)
                {
                    // Matching is on the simple assembly name only, so any version or key is
                    // accepted.
                    if (a.GetName().Name.Equals("PresentationCore"))
                    {
                        PresentationCoreAssembly = a;
                        break;
                    }
                }
            }
            return PresentationCoreAssembly;
        }

        /// <summary>
        /// Registers an event handler on the specified type.
        /// </summary>
        /// <param name="classType">Specified type.</param>
        /// <param name="routedEvent"></param>
        /// <param name="handler"></param>
        public static void RegisterClassHandler(Type classType,
            RoutedEvent routedEvent,
            Delegate handler)
        {
            // The final true is handledEventsToo, so the handler runs even after an earlier
            // handler marks the event handled. Registration comes first so that each early return
            // below still leaves the handler installed.
            EventManager.RegisterClassHandler(classType, routedEvent,
                handler, true);

            Assembly presentationCore = GetPresentationCore();
            if (null == presentationCore)
            {
                return;
            }

            // Use reflection to access PresentationCore because 
            // that way our code will not break when a new version 
            // of Framework replaces 3.0
            Type globalEventManagerType =
                presentationCore.GetType("System.Windows.GlobalEventManager");
            if (null == globalEventManagerType)
            {
                return;
            }

            // The internal listener lookup is keyed by DependencyObjectType rather than
            // System.Type.
            DependencyObjectType dType =
            DependencyObjectType.FromSystemType(classType);
            // Passing the exact parameter types selects the non-public static overload that takes
            // (DependencyObjectType, RoutedEvent).
            MethodInfo metInfo =
                globalEventManagerType.GetMethod("GetDTypedClassListeners",
                BindingFlags.NonPublic | BindingFlags.Static, null,
                new Type[] { typeof(DependencyObjectType), typeof(RoutedEvent) },
                null);

            if (null == metInfo)
            {
                return;
            }
            // The method is static, so the invoke target is null.
            Object result = metInfo.Invoke(null, new object[] { dType, routedEvent });
            if (result == null)
            {
                return;
            }

            FieldInfo fieldInfo = result.GetType().GetField("Handlers",
                BindingFlags.NonPublic | BindingFlags.Instance);

            if (null == fieldInfo)
            {
                return;
            }

            RoutedEventHandlerInfo[] handlers =
                fieldInfo.GetValue(result) as RoutedEventHandlerInfo[];
            if (handlers == null)
            {
                return;
            }
            // A list with zero or one entry has nothing to reorder.
            if (handlers.Length > 1)
            {
                RoutedEventHandlerInfo[] newHandlers =
                    new RoutedEventHandlerInfo[handlers.Length];

                // Slot 0 is kept for the handler that was just registered. For example, [A, B, H]
                // where H equals handler becomes [H, A, B], and the other entries keep their
                // relative order.
                int position = 1;

                for (int i = 0; i < handlers.Length; i++)
                {
                    if (!handlers[i].Handler.Equals(handler))
                    {
                        newHandlers[position++] = handlers[i];
                    }
                    else
                    {
                        newHandlers[0] = handlers[i];
                    }
                }

                // The array is written back into the live listener list, so later routing of this
                // event on this class calls the handler first.
                fieldInfo.SetValue(result, newHandlers);
            }
        }
    }

}
