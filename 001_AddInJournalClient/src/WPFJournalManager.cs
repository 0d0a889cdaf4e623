/*
 * Records and replays user actions on WPF controls as lines of journal text. WPFJournalManager
 * keeps a static map from WPF control types to journal wrapper types, filled by Initialize and
 * Register. It also caches one wrapper per live control. Record attaches a window wrapper to the
 * WPF window behind a native handle, after hooking the other registered wrapper types once.
 * Playback parses a journal line, resolves its host-and-control path through
 * WPFNamingHelper.ControlFromPathName, gets or creates the wrapper, and invokes the named method
 * on it by reflection. WPFNamingHelper builds those paths from live controls in
 * PathNameFromControl and resolves them back, so the writer and the reader must agree on the path
 * format.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.UI.Windows.WebOnDesktop.Controls;

using System.Collections.Generic;
using AddInJournalEngine;
namespace AddInJournalClient
{
    class WPFJournalManager
    {
        /// <summary>
        /// Maps a WPF control type to the journal wrapper type that records and replays it. Lookups
        /// in GetOrCreateJournalControl also try base types, so a subclass of a registered control
        /// uses the wrapper of its nearest registered ancestor.
        /// </summary>
        static IDictionary<Type, Type> JournalControlTypesMap = new Dictionary<Type, Type>();
        public static void Initialize()
        {         
            Register(typeof(Button), typeof(WPFJournalButton));
            Register(typeof(CheckBox), typeof(WPFJournalCheckBox));
            Register(typeof(ComboBox), typeof(WPFJournalComboBox));
            Register(typeof(RadioButton), typeof(WPFJournalRadioButton));
            Register(typeof(TabControl), typeof(WPFJournalTabControl));
            Register(typeof(TextBox), typeof(WPFJournalTextBox));
            Register(typeof(Label), typeof(WPFJournalLabel));
            Register(typeof(TreeView), typeof(WPFJournalTreeView));
            // TreeView and TreeViewItem share one wrapper type, so an item resolved on its own
            // gets the same recording and playback methods as the tree.
            Register(typeof(TreeViewItem), typeof(WPFJournalTreeView));
            Register(typeof(ListBox), typeof(WPFJournalListBox));
            // Window is registered for lookup, but the one-time hook in AddEventHandlers skips
            // window types; windows are hooked one at a time through Record.
            Register(typeof(Window), typeof(WPFJournalWindow));
            Register(typeof(DataGrid), typeof(WPFJournalDataGrid));
            Register(typeof(DataGridCell), typeof(WPFJournalDataGridCell));
            Register(typeof(Expander), typeof(WPFJournalExpander));
            Register(typeof(WebBrowserControl), typeof(WPFWebBrowserControl));
            Register(typeof(MenuItem), typeof(WPFJournalMenuItem));
            
        }
        /// <summary>
        /// Registering a control type again replaces its wrapper, so the last call for a type wins
        /// and a caller can override the defaults set by Initialize.
        /// </summary>
        public static void Register(Type control, Type journalControl)
        {
            if (JournalControlTypesMap.ContainsKey(control))
                JournalControlTypesMap[control] = journalControl;
            else
                JournalControlTypesMap.Add(control, journalControl);
        }
        /// <summary>
        /// Compares weak references by their targets, so a fresh WeakReference to a control finds
        /// the entry cached earlier for that control. A dead reference equals only itself and
        /// hashes to 0.
        /// </summary>
        class WeakReferenceComparer : IEqualityComparer<WeakReference>
        {

            public bool Equals(WeakReference x, WeakReference y)
            {
                if (x == y)
                    return true;
                if (!x.IsAlive || !y.IsAlive)
                    return false;
                return x.Target == y.Target;
            }

            public int GetHashCode(WeakReference obj)
            {
                if (obj.IsAlive)
                    return obj.Target.GetHashCode();
                return 0;
            }
        }
        /// <summary>
        /// Holds one wrapper per control, keyed weakly so the map itself does not keep the controls
        /// alive.
        /// </summary>
        static IDictionary<WeakReference, WPFJournalControl> JournalControlsMap = new Dictionary<WeakReference, WPFJournalControl>(new WeakReferenceComparer());

        /// <summary>
        /// Static, so the per-type hooks below run once per process, and types registered after the
        /// first Record are not hooked by it.
        /// </summary>
        static bool s_alreadyHooked = false;
        static void AddEventHandlers()
        {
            if (s_alreadyHooked)
                return;
            s_alreadyHooked = true;

            foreach (var control in JournalControlTypesMap)
            {

                if (!typeof(Window).IsAssignableFrom(control.Key))
                {
                    // The instance is created only to call its AddEventHandlers; it is not kept
                    // and is given no control.
                    WPFJournalControl journalControl = (WPFJournalControl)Activator.CreateInstance(control.Value);
                    journalControl.AddEventHandlers();
                }
            }
        }
        /// <summary>
        /// Returns false when the handle has no HwndSource, meaning it holds no WPF content, or
        /// when its root visual is not a Window. Otherwise a new window wrapper is attached to that
        /// window.
        /// </summary>
        public static bool Record(IntPtr hwnd)
        {
            AddEventHandlers();
            HwndSource hwndSource = HwndSource.FromHwnd(hwnd);
            if (hwndSource == null)
                return false;

            Window window = hwndSource.RootVisual as Window;
            if (window == null)
                return false;
            WPFJournalWindow journalWindow = new WPFJournalWindow();
            journalWindow.WPFControl = window;
            journalWindow.AddEventHandlers();
            return true;
        }
        static public WPFJournalControl GetOrCreateJournalControl(Control control)
        {
            // A new weak reference serves as the lookup key, and the comparer matches it to an
            // existing key by target. For example, a second call for the same button returns the
            // wrapper created by the first call.
            WeakReference weakControl = new WeakReference(control);
            if (JournalControlsMap.ContainsKey(weakControl))
            {
                return JournalControlsMap[weakControl];
            }
            else
            {
                Type wpfControlType = null;
                Type type = control.GetType();
                // Walks from the control's own type up the base chain and stops before Control
                // itself. For example, a class derived from CheckBox maps to WPFJournalCheckBox;
                // when no type on the chain is registered, null is returned.
                while (!type.Equals(typeof(Control)))
                {
                    if (JournalControlTypesMap.ContainsKey(type))
                    {
                        wpfControlType = JournalControlTypesMap[type];
                        break;
                    }
                    type = type.BaseType;
                }
                if (null == wpfControlType)
                    return null;
                foreach (var item in JournalControlsMap.Keys)
                {
                    if (!item.IsAlive)
                        JournalControlsMap.Remove(item);
                }
                // The wrapper is cached before WPFControl is set, and later calls for the same
                // control return this instance.
                WPFJournalControl journalControl = (WPFJournalControl)Activator.CreateInstance(wpfControlType);
                JournalControlsMap.Add(weakControl, journalControl);
                journalControl.WPFControl = control;
                return journalControl;
            }
        }

        /// <summary>
        /// Returns false only when the first part of the line is not one of the four WPF host
        /// kinds, which leaves the line to other handlers. For a WPF line it returns true even when
        /// the control or method can't be found or the call throws; each of those problems is
        /// written as a fatal journal error.
        /// </summary>
        public static bool Playback(string journal)
        {
            IList<string> parts = JournalParser.SplitWithDot(journal);
            string className = JournalParser.GetMethodName(parts[0]);
            if (!(className.Equals("WpfWindow") || className.Equals("WpfContentInNativeWindow") || className.Equals("ApiDockablePane") || className.Equals("WpfPopup")))
                return false;
            // The parts before the last one name the host and the control; the last part holds the
            // method name and its parameters.
            string controlName = JournalParser.CombineWithDot(parts, 0, parts.Count - 2);

            Control control = WPFNamingHelper.ControlFromPathName(controlName);
            if (null == control)
            {
                JournalWriter.WriteFatalError("Can't find the control with name: {0}", controlName);
                return true;
            }
            WPFJournalControl journalControl = WPFJournalManager.GetOrCreateJournalControl(control);
            if (journalControl == null)
            {
                JournalWriter.WriteFatalError("Can't find the Journal Control with name: {0}", controlName);
                return true;
            }
            string methodName = JournalParser.GetMethodName(parts[parts.Count - 1]);
            IList<string> parameters = JournalParser.GetMethodParameters(parts[parts.Count - 1]);
            try
            {
                journalControl.WaitForPlaybackReady();
                journalControl.WPFControl.Focus();
                // A single empty parameter means the journal call had no arguments, so the method
                // is invoked with none. Otherwise every parameter is passed as a string, and the
                // target method parses it itself.
                if (1 == parameters.Count && string.IsNullOrEmpty(parameters[0]))
                    ReflectionUtil.Invoke(journalControl, methodName);
                else
                {
                    string[] args = new string[parameters.Count];
                    parameters.CopyTo(args, 0);
                    ReflectionUtil.Invoke(journalControl, methodName, args);
                }
            }
            catch (Exception e)
            {
                JournalWriter.WriteFatalError("{0}", e.ToString());
            }
            return true;
        }
    }

    class WPFNamingHelper
    {

        /// <summary>
        /// Produces the class names written into journal paths. The first assignable type in this
        /// chain wins, so the order of tests matters. Any type not listed gets "Wpf" plus its own
        /// type name; for example, an Expander gives WpfExpander.
        /// </summary>
        public static string GetControlClass(Type wpfControlType)
        {

            string name = wpfControlType.Name;
            if (typeof(Window).IsAssignableFrom(wpfControlType))
                name = "WpfWindow";
            else if (typeof(Button).IsAssignableFrom(wpfControlType))
                name = "WpfButton";
            else if (typeof(ComboBox).IsAssignableFrom(wpfControlType))
                name = "WpfComboBox";
            else if (typeof(RadioButton).IsAssignableFrom(wpfControlType))
                name = "WpfRadioButton";
            else if (typeof(TextBox).IsAssignableFrom(wpfControlType))
                name = "WpfTextBox";
            else if (typeof(CheckBox).IsAssignableFrom(wpfControlType))
                name = "WpfCheckBox";
            else if (typeof(TreeView).IsAssignableFrom(wpfControlType))
                name = "WpfTreeView";
            else if (typeof(ListBox).IsAssignableFrom(wpfControlType))
                name = "WpfListBox";
            else if (typeof(ListView).IsAssignableFrom(wpfControlType))
                name = "WpfListView";
            else if (typeof(Menu).IsAssignableFrom(wpfControlType))
                name = "WpfMenu";
            else if (typeof(ToolBar).IsAssignableFrom(wpfControlType))
                name = "WpfToolBar";
            else if (typeof(TabControl).IsAssignableFrom(wpfControlType))
                name = "WpfTabControl";
            else if (typeof(JournalableHwndSource).IsAssignableFrom(wpfControlType))
                name = "WpfContentInNativeWindow";
            else
                name = "Wpf" + name;
            return name;
        }

        /// <summary>
        /// Tries the automation id first and falls back to the element's Name. An element with
        /// neither gets an empty id, which FindControl can match against any control whose id is
        /// also empty.
        /// </summary>
        public static string GetControlJournalingId(FrameworkElement control)
        {
            string journalingId  = System.Windows.Automation.AutomationProperties.GetAutomationId(control);
            if (string.IsNullOrEmpty(journalingId))
                journalingId = control.Name;
            return journalingId;
        }

        public static bool IsWindowValid(Window window)
        {
            return window != null && window.IsVisible;
        }
        /// <summary>
        /// Builds the path that Playback later resolves, in the form Class(host
        /// arguments).Class(0,id). For example, a button with automation id OK in a visible window
        /// named Main gives WpfWindow(Main,encoded title).WpfButton(0,encoded OK). An empty result
        /// means the control is not journaled.
        /// </summary>
        public static string PathNameFromControl(Control control)
        {
            HwndSource hwndSource = PresentationSource.FromVisual(control) as HwndSource;

            Window wpfWindow = hwndSource.RootVisual as Window;
            FrameworkElement wpfHost = hwndSource.RootVisual as FrameworkElement;
            bool isWindowValid = IsWindowValid(wpfWindow);
            if (isWindowValid)
            {
                // A visible window with neither a name nor a title can't be found again by
                // ControlFromPathName, so no path is produced for it. When the control is the
                // window itself, the path has no child part.
                if (string.IsNullOrEmpty(wpfWindow.Name) && string.IsNullOrEmpty(wpfWindow.Title))
                    return string.Empty;
                else if(control != wpfWindow)
                    return string.Format("{0}({1},{2}).{3}({4},{5})", GetControlClass(wpfWindow.GetType()), wpfWindow.Name, JournalParser.Encode(wpfWindow.Title), GetControlClass(control.GetType()), 0, JournalParser.Encode(GetControlJournalingId(control)));
                else
                    return string.Format("{0}({1},{2})", GetControlClass(wpfWindow.GetType()), wpfWindow.Name, JournalParser.Encode(wpfWindow.Title));
            }

            // When the control is not in a visible Window, the code tries a dockable-pane host,
            // then a journalable native host, then a popup, in that order.
            string name = null;
            // The pane's name comes back through the out parameter. The path also carries the root
            // visual's type name, but ControlFromPathName looks up the pane by name only.
            IntPtr hostWindow = WindowUtil.GetWPFDockablePane(hwndSource.Handle, out name);
            if (IntPtr.Zero != hostWindow)
            {
                return string.Format("{0}({1},{2}).{3}({4},{5})", "ApiDockablePane", JournalParser.Encode(name), JournalParser.Encode(hwndSource.RootVisual.GetType().FullName), GetControlClass(control.GetType()), 0, JournalParser.Encode(GetControlJournalingId(control)));
            }
            if (hwndSource is JournalableHwndSource)
            {
                JournalableHwndSource wpfHostOnUnknownHwnd = hwndSource as JournalableHwndSource;
                return string.Format("{0}({1}).{2}({3},{4})", GetControlClass(wpfHostOnUnknownHwnd.GetType()), wpfHostOnUnknownHwnd.Name, GetControlClass(control.GetType()), 0, JournalParser.Encode(GetControlJournalingId(control)));
            }
            // Popups whose type name starts with the private prefix, and controls whose data
            // context text starts with the docking library prefix, are left out of the journal by
            // returning an empty path.
            if (wpfHost != null && wpfHost.Parent is System.Windows.Controls.Primitives.Popup)
            {
                System.Windows.Controls.Primitives.Popup popup = wpfHost.Parent as System.Windows.Controls.Primitives.Popup;
                string popupClassName = popup.GetType().FullName;
                if (popupClassName != null && popupClassName.StartsWith("Autodesk.Private"))
                {
                    return string.Empty;
                }
                if (control.DataContext != null && control.DataContext.ToString().StartsWith("Xceed.Wpf.AvalonDock"))
                {
                    return string.Empty;
                }
                return string.Format("{0}({1}).{2}({3},{4})", "WpfPopup", JournalParser.Encode(GetControlJournalingId(popup)), GetControlClass(control.GetType()), 0, JournalParser.Encode(GetControlJournalingId(control)));

            }
            // Reached only when none of the host kinds above applies.
            JournalWriter.WriteFatalError("Method PathNameFromControl: the control is neither hosted on Window nor APIDockablePane.");
            return string.Empty;
        }
        /// <summary>
        /// Searches depth-first for the first Control whose journaling id equals id. At each node
        /// it goes through the logical children and then the visual children. The history set holds
        /// hash codes of nodes already searched, so a node reached through both trees is searched
        /// only once.
        /// </summary>
        static DependencyObject FindControl(Object parent, string id, HashSet<int> history)
        {
            if ((parent is Control))
            {
                Control match = (Control)parent;
                if (string.Equals(GetControlJournalingId(match), id))
                {
                    return match;
                }
            }
            if ((parent is DependencyObject))
            {
                // A node already searched returns null here, which also skips its visual children.
                if (history.Contains(parent.GetHashCode()))
                    return null;
                history.Add(parent.GetHashCode());
                foreach (System.Object child in LogicalTreeHelper.GetChildren((DependencyObject)parent))
                {
                    DependencyObject match = FindControl(child, id, history);
                    if (match != null)
                    {
                        return match;
                    }
                }
            }
            //Because the Pane Of AvalonDock is not Child of LogicalTreeHelper, but it is VisualTreeHelper , 
            //So we have to find control in VisualTree.
            if ((parent is System.Windows.Media.Visual) || (parent is System.Windows.Media.Media3D.Visual3D))
            {
                Int32 count = VisualTreeHelper.GetChildrenCount((DependencyObject)parent);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject match = FindControl(VisualTreeHelper.GetChild((DependencyObject)parent, i), id, history);
                    if (match != null)
                    {
                        return match;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Reverses PathNameFromControl. The first part picks the host by kind and name, and a
        /// second part, if present, picks a control under that host by journaling id. Any failure,
        /// including an exception, is logged as a fatal error and returns null.
        /// </summary>
        public static Control ControlFromPathName(string pathName)
        {
            try
            {
                IList<string> parts = JournalParser.SplitWithDot(pathName);
                string hostType = JournalParser.GetMethodName(parts[0]);
                IList<string> parameters = JournalParser.GetMethodParameters(parts[0]);
                string name = parameters[0];
                name = JournalParser.Decode(name);
                IntPtr wpfHostWindowHwnd = IntPtr.Zero;
                ThreadWindows threadWindow = new ThreadWindows();
                if (hostType.Equals("WpfWindow"))
                {
                    // A window is found by its name when the path has one, otherwise by its
                    // decoded title.
                    if (!string.IsNullOrEmpty(name))
                        wpfHostWindowHwnd = threadWindow.FindWPFWindowByName(name);
                    else
                    {
                        string title = parameters[1];
                        title = JournalParser.Decode(title);
                        wpfHostWindowHwnd = threadWindow.FindWPFWindowByTitle(title);
                    }
                }
                else if (hostType.Equals("WpfPopup"))
                {
                    wpfHostWindowHwnd = threadWindow.FindWPFPopupWindow(name);
                }
                else if (hostType.Equals("WpfContentInNativeWindow"))
                {
                    wpfHostWindowHwnd = (JournalableHwndSource.Find(name) as HwndSource).Handle;
                }
                else if (hostType.Equals("ApiDockablePane"))
                {
                    wpfHostWindowHwnd = threadWindow.FindWPFHostOnApiDockablePane(name);
                }
                if (IntPtr.Zero == wpfHostWindowHwnd)
                {
                    JournalWriter.WriteFatalError("Can't find WPF Host (Hwnd) with name:" + name);
                    return null;
                }
                HwndSource hostOnWPF = HwndSource.FromHwnd(wpfHostWindowHwnd);
                if (null == hostOnWPF)
                {
                    JournalWriter.WriteFatalError("Can't find WPF Host (HwndSource) with name:" + name);
                    return null;
                }
                var rootElement = hostOnWPF.RootVisual;
                // Only a two-part path names a child. A path with just a host resolves to the
                // host's root visual if it is a Window, and to null otherwise.
                if (parts.Count == 2)
                {
                    IList<string> childPart = JournalParser.GetMethodParameters(parts[1]);
                    // The first child parameter is the constant 0 that PathNameFromControl writes;
                    // the id is the second parameter.
                    string childName = childPart[0];
                    string childId = childPart[1];

                    DependencyObject control = WPFNamingHelper.FindControl(rootElement, childId, new HashSet<int>());
                    if (null == control)
                    {
                        JournalWriter.WriteFatalError("Can't find WPF Control with id:" + childId);
                        return null;
                    }
                    string controlType = JournalParser.GetMethodName(parts[1]);
                    // When the match is a TreeViewItem whose Header is itself a Control, the
                    // header is returned instead of the item.
                    Control newControl = (control as TreeViewItem)?.Header as Control;
                    if (newControl != null)
                        control = newControl;
                    string expectedControlType = GetControlClass(control.GetType());
                    // A type mismatch is only logged as a note; the control found by its id is
                    // still returned.
                    if (!controlType.Equals(expectedControlType))
                        JournalWriter.WriteFYI("Get a control with mismatched type:" + expectedControlType);
                    return (Control)control;
                }
                else
                    return rootElement as Window;


            }
            catch (Exception e)
            {
                JournalWriter.WriteFatalError(e.ToString());
            }
            return null;
        }
    }
}
