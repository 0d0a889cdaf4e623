using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using AddInJournalEngine;
using System.Reflection;

namespace AddInJournalClient
{
    /// <summary>
    /// WPF Control's Journal
    /// </summary>
    public abstract class WPFJournalControl
    {
        /// <summary>
        /// One thunk exists per journal type and handler name. Class handlers fire for every
        /// instance of the owner type, so the journal object for the actual sender is resolved when
        /// the event arrives.
        /// </summary>
        private class RoutedEventHandlerThunk
        {
            private Type m_wpfJournalControlType;

            private string m_handlerName;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="wpfJournalControlType">WPF journal control type</param>
            /// <param name="handlerName">Name of journal handler</param>
            internal RoutedEventHandlerThunk(Type wpfJournalControlType, string handlerName)
            {
                m_wpfJournalControlType = wpfJournalControlType;
                m_handlerName = handlerName;
            }

            /// <summary>
            /// Card Events invoke
            /// </summary>
            /// <param name="sender">RoutedEvent WithMessage that immutable caller</param>
            /// <param name="routedEventArgs">Provides a container for arguments that is extensible such that any number of arguments can be added.</param>
            internal void InvokeHandler(Object sender, RoutedEventArgs routedEventArgs)
            {
                Control control = sender as Control;

                // Handle event only for rma window (see CORE-1384).
                HwndSource hwndSource = PresentationSource.FromDependencyObject(control) as HwndSource;
                // Elements without an HwndSource are ignored.
                if (null == hwndSource)
                {
                    return;
                }

                // A Tag of "skipJournaling" opts a control out of recording.
                if (control != null && control.Tag != null && control.Tag.ToString() == "skipJournaling")
                {
                    return;
                }

                bool isRmaWindow = false;
                // A JournalableHwndSource always qualifies, without the root-window checks below.
                if (hwndSource is JournalableHwndSource)
                {
                    isRmaWindow = true;
                }
                else 
                {
                    var rootWindow = hwndSource.RootVisual as Window;
                    bool skipMainWindowCheck = control.Tag != null && control.Tag.ToString() == "skipMainWindowCheck";
                    bool isMainWindow = rootWindow != null && rootWindow.GetType().Name.Equals("MainWindow");
                    bool isPopup = "System.Windows.Controls.Primitives.PopupRoot" == hwndSource.RootVisual.ToString();

                    isRmaWindow = isPopup ||
                                  WPFNamingHelper.IsWindowValid(rootWindow) ||
                                  WindowUtil.IsWPFOnDockablePane(hwndSource.Handle);
                    
                    // Windows whose type is named MainWindow are excluded, popups included, unless
                    // the control's Tag is "skipMainWindowCheck".
                    isRmaWindow &= (skipMainWindowCheck || !isMainWindow);
                }
                if (isRmaWindow)
                {
                    WPFJournalControl wpfJournalControl = WPFJournalManager.GetOrCreateJournalControl(control);
                    // A control can reach thunks registered by several journal types. Only the
                    // thunk whose type equals the journal object actually created acts, so each
                    // event is recorded once.
                    if (wpfJournalControl != null && wpfJournalControl.GetType() == m_wpfJournalControlType)
                    {
                        // The name given to AddEventHandler must match a handler method on the
                        // journal type, since it is invoked by name.
                        ReflectionUtil.Invoke(wpfJournalControl, m_handlerName, sender, routedEventArgs);
                    }
                }
            }
        }

        /// <summary>
        /// Weak reference to an control.
        /// </summary>
        private WeakReference m_wrControl;

        /// <summary>
        /// Add Event Handlers
        /// </summary>
        public abstract void AddEventHandlers();


        /// <summary>
        /// Add an EventHandler for the control type.
        /// </summary>
        /// <param name="routedEvent">Indicates which routing algorithm is used to invoke handlers</param>
        /// <param name="methodName">Handler of name</param>
        protected void AddEventHandler(RoutedEvent routedEvent, string methodName)
        {
            // Subclasses must carry JournalControlAttribute. Without it the attribute is null and
            // the next line throws.
            JournalControlAttribute journalControlAttribute = Attribute.GetCustomAttribute(GetType(), typeof(JournalControlAttribute)) as JournalControlAttribute;

            // API holder
            Type ownerType = journalControlAttribute.ControlType;
            // call holder
            RoutedEventHandlerThunk routedEventHandlerHolder = new RoutedEventHandlerThunk(GetType(), methodName);

            // custom control checking
            // InvokeHandler
            Delegate dele = Delegate.CreateDelegate(typeof(RoutedEventHandler), routedEventHandlerHolder, "InvokeHandler");

            // According call holder real execute the wpf control event
            WPFEventInstaller.RegisterClassHandler(ownerType, routedEvent, dele);
        }

        /// <summary>
        /// Add an EventHandler for both the control and its owner types.
        /// </summary>
        /// <param name="ownerType">Indicates which type is the owner of the event, used as the first argument for RegisterClassHandler</param>
        /// <param name="routedEvent">Indicates which routing algorithm is used to invoke handlers</param>
        /// <param name="methodName">Handler of name</param>
        protected void AddEventHandler(Type ownerType, RoutedEvent routedEvent, string methodName)
        {
            // call holder
            RoutedEventHandlerThunk routedEventHandlerHolder = new RoutedEventHandlerThunk(GetType(), methodName);

            // custom control checking
            // InvokeHandler
            Delegate dele = Delegate.CreateDelegate(typeof(RoutedEventHandler), routedEventHandlerHolder, "InvokeHandler");

            // According call holder real execute the wpf control event
            WPFEventInstaller.RegisterClassHandler(ownerType, routedEvent, dele);
        }

        /// <summary>
        /// The WPF control which the current instance is dealing with.
        /// </summary>
        public System.Windows.Controls.Control WPFControl
        {
            get
            {
                // Held weakly so the journal does not keep the control alive. After collection
                // this returns null, and Get and IsControlFocused dereference it without a check.
                if (null == m_wrControl || !m_wrControl.IsAlive)
                {
                    JournalWriter.WriteFatalError("WPFControl is null and might be garbage collected.");
                    return null;
                }
                return m_wrControl.Target as Control;
            }
            internal set
            {
                m_wrControl = new WeakReference(value);
            }
        }

        /// <summary>
        /// Control transformation
        /// </summary>
        /// <typeparam name="T">The target type</typeparam>
        /// <returns>Target type</returns>
        public T Get<T>() where T : Control
        {
            return (T)WPFControl;
        }

        /// <summary>
        /// Check if a WPF control is focused.
        /// </summary>
        /// <param name="includeChildren">Whether to include the children controls.</param>
        /// <returns>true if the WPF control is focused</returns>
        public bool IsControlFocused(bool includeChildren = false)
        {
            if (includeChildren)
            {
                return WPFControl.IsFocused
                    || WPFControl.IsKeyboardFocused
                    || WPFControl.IsKeyboardFocusWithin
                    || WPFControl.IsMouseCaptured
                    || WPFControl.IsMouseCaptureWithin
                    || WPFControl.IsMouseDirectlyOver
                    || WPFControl.IsMouseOver;
            }
            else
            {
                return WPFControl.IsFocused
                    || WPFControl.IsKeyboardFocused
                    || WPFControl.IsMouseCaptured
                    || WPFControl.IsMouseDirectlyOver;
            }
        }

        /// <summary>
        /// Record one WPF control's ramp
        /// Dealing with the WPF control (own instance of the WPF control)
        /// </summary>
        /// <param name="method">The control ramp commands</param>
        /// <param name="args">A variety of parameters for method of variant</param>
        protected void Record(string method, params object[] args)
        {
            Record(WPFControl, method, args);
        }

        /// <summary>
        /// Record one WPF control's ramp Dealing with the target WPF control.
        /// </summary>
        /// <param name="target">Control may to dealing</param>
        /// <param name="method">The control ramp commands</param>
        /// <param name="args">A variety of parameters for method of variant</param>
        protected void Record(Control target, string method, params object[] args)
        {
            // Get Id
            string id = WPFNamingHelper.GetControlJournalingId(target);

            // if no id, must be not customized
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            String pathName = WPFNamingHelper.PathNameFromControl(target);
            if (String.IsNullOrEmpty(pathName))
            {
                return;
            }

            // Arguments are joined with commas and null ones leave an empty slot. ("a", null, 3)
            // gives Encode("a") + ",," + Encode("3"). With no arguments the value stays null and
            // the line is written as "path.method()".
            String paraname = null;
            if (args != null && args.Length > 0)
            {
                for (int i = 0; i < args.Length - 1; i++)
                {
                    if (args[i] != null)
                    {
                        paraname += JournalParser.Encode(args[i].ToString());
                    }
                    paraname += ",";
                }

                if (args[args.Length - 1] != null)
                {
                    paraname += JournalParser.Encode(args[args.Length - 1].ToString());
                }
            }

            // record the control ramp of methodname
            JournalWriter.WriteAddInEvent("{0}.{1}({2})", false, pathName, method, paraname);

            // The event is also reported to JournalManager with the same encoded argument string.
            JournalManager.ReportWPFEvent(target, method, paraname);
        }

        internal void WaitForPlaybackReady()
        {
            // Polls up to 100 times with 20 ms sleeps, about 2 s plus message pumping.
            // InvalidateRequerySuggested lets command-bound controls re-evaluate CanExecute so
            // IsEnabled can change.
            for (int i = 0; i < 100 && (!WPFControl.IsVisible || !WPFControl.IsEnabled); i++)
            {
                CommandManager.InvalidateRequerySuggested();
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }

            // After the timeout the failure is only logged. The caller still goes on to focus and
            // invoke the control.
            if (!WPFControl.IsVisible || !WPFControl.IsEnabled)
            {
                JournalWriter.WriteFatalError("WPF control:{0} is invisible or disable.", WPFControl.Name);
            }
        }
    }
}
