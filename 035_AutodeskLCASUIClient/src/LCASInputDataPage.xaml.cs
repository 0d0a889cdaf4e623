/*
 * Hosts a web-based page in a Revit window that can also act as a dockable pane. The page edits
 * load cases and load combinations. The constructor restores or centres the window through a bound
 * view model, wires a HostApp bridge object into the embedded browser, and loads the page with
 * language, theme and cloud flags in the query string. OnSourceInitialized then strips the
 * minimize and maximize boxes and the icon from the native frame. Later, callers push data and
 * status into the page by building JavaScript that writes hidden inputs, clicks a hidden button or
 * shows alerts. All injected text goes through ToJavascriptString. Dark-theme colouring happens
 * only after a frame loads and once the browser reports it is initialized.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Media;

using Autodesk.LCASUIClient.Interop;using Autodesk.LCASUIClient.Interop.Helpers;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.WebUI;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using Newtonsoft.Json;
using System.Drawing;
using Color = Autodesk.Revit.DB.Color;

namespace Autodesk.LCASUIClient
{
    /// <summary>
    /// Interaction logic for LCASInputDataPage.xaml
    /// </summary>
    public partial class LCASInputDataPage : Window, IDockablePaneProvider
    {
        /// <summary>
        /// Static fields are initialized in textual order, so this provider exists before _baseUri
        /// is computed from it on the next line.
        /// </summary>
        private static RevitWebUIConfigurationProvider revitWebUIConfigurationProvider = new RevitWebUIConfigurationProvider();
        private static string _baseUri = revitWebUIConfigurationProvider.GetBaseUri();
        private Command _parentCommand;
        private Document _revitDoc;
        private WebBrowserControl BrowserView;
        public bool _closeCalled;
        private Dictionary<string, System.Windows.Controls.Control> _dynamicControls = new Dictionary<string, System.Windows.Controls.Control>();
        private string _theme = "";
        /// <summary>
        /// The dark-theme colour comes from these three bytes, taken as red, green and blue. It is
        /// shared by the window brush and the browser background.
        /// </summary>
        private static byte[] _rgb = new byte[3] {73, 79, 97};
        private Autodesk.Revit.DB.Color _dark_theme_background_color = new Autodesk.Revit.DB.Color(_rgb[0], _rgb[1],_rgb[2]);
        private WindowViewModel _viewModel;
        private UiStateService.LcasWindowProps _windowProps;
        public const string LCAS_HELP_ID = "HDialog_StructuralAnalysis_LoadCombinationsDlg";
        /// <summary>
        /// Win32 constants for OnSourceInitialized. The GWL values are negative indices into the
        /// window's long values, and the WS and SWP values are bit flags combined with &amp; and |.
        /// </summary>
        const int GWL_STYLE = -16;
        const int GWL_EXSTYLE = -20;
        const int WS_MAXIMIZEBOX = 0x00010000;
        const int WS_MINIMIZEBOX = 0x00020000;
        const int WM_SETICON = 0x0080;
        const int SWP_NOSIZE = 0x0001;
        const int SWP_NOMOVE = 0x0002;
        const int SWP_NOZORDER = 0x0004;
        const int SWP_FRAMECHANGED = 0x0020;
        const uint WS_EX_DLGMODALFRAME = 0x0001;

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int value);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);

        public bool CloseCalled
        {
            get
            {
                return _closeCalled;
            }
            set
            {
                _closeCalled = value;
            }
        }

        /// <summary>
        /// Runs once the native window handle exists, which is the earliest point its Win32 styles
        /// can be edited.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var hwnd = (new
                 System.Windows.Interop.WindowInteropHelper(this)).Handle;
            // Clears both caption-button bits from the current style. For example, a style of
            // 0x00CF0000 becomes 0x00CC0000, with 0x00010000 and 0x00020000 removed.
            int style = GetWindowLong(hwnd, GWL_STYLE) & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX;
            SetWindowLong(hwnd, GWL_STYLE, style);
            int styleEx = GetWindowLong(hwnd, GWL_EXSTYLE);
            SetWindowLong(hwnd, GWL_EXSTYLE, styleEx | (int)WS_EX_DLGMODALFRAME);
            // Moves and sizes nothing. SWP_FRAMECHANGED only makes Windows redraw the frame so the
            // style changes above take effect.
            SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOZORDER | SWP_NOSIZE | SWP_NOMOVE | SWP_FRAMECHANGED);
            // Sending WM_SETICON with a zero icon clears the small icon (wParam 0) here and the
            // large icon (wParam 1) on the next line.
            SendMessage(hwnd, WM_SETICON, IntPtr.Zero, IntPtr.Zero);
            SendMessage(hwnd, WM_SETICON, (IntPtr)1, IntPtr.Zero);
        }

        public LCASInputDataPage(ControlledApplication app, Document revitDoc, Command parentCommand, UiStateService uiStateService)
        {
            _parentCommand = parentCommand;
            _revitDoc = revitDoc;
            // With no saved state, a default size from settings is used, and the position is set
            // to -1, -1 to mark it as unset.
            _windowProps = uiStateService.getWindowProps() ?? new UiStateService.LcasWindowProps
            { WindowSize = new UiStateService.LcasWindowSize
                { Width = Settings1.Default.LcasUiDefaultWidth, Height = Settings1.Default.LcasUiDefaultHeight },  WindowPosition = new UiStateService.LcasWindowPosition { X = -1, Y = -1 } };
            _viewModel = new WindowViewModel
            {
                Width = _windowProps.WindowSize.Width,
                Height = _windowProps.WindowSize.Height, MinWidth = Settings1.Default.LcasUiMinimalWidth,
                MinHeight = Settings1.Default.LcasUiMinimalHeight, WindowLeft = _windowProps.WindowPosition.X,
                WindowTop = _windowProps.WindowPosition.Y
            };
            // Either coordinate being -1 counts as unset, and the window is centred on the primary
            // screen. For example, a 1920x1080 screen and an 800x600 window give Left 560 and Top
            // 240.
            if (_windowProps.WindowPosition.X == -1 || _windowProps.WindowPosition.Y == -1)
            {
                double WindowWidth = System.Windows.SystemParameters.PrimaryScreenWidth;
                double WindowHeight = System.Windows.SystemParameters.PrimaryScreenHeight;
                _viewModel.WindowLeft = (WindowWidth - _viewModel.Width)/2;
                _viewModel.WindowTop = (WindowHeight - _viewModel.Height)/2;
            }
            else
            {
                _viewModel.WindowLeft = _windowProps.WindowPosition.X;
                _viewModel.WindowTop = _windowProps.WindowPosition.Y;
            }

            // The view model is assigned before InitializeComponent so that XAML bindings for size
            // and position resolve against it from the start.
            DataContext = _viewModel;
            InitializeComponent();
            BrowserView = new WebBrowserControl();
            WebBrowserControl.EnableDevTools = Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("EnableDebugToolsInWebBrowserControl");
            var hostApp = new HostApp(_revitDoc, BrowserView, this, uiStateService);
            // The page's script reaches the native side through the object registered under the
            // name "HostApp" each time the browser asks for host objects.
            BrowserView.RegisterHostObjects += (s, e) =>
            {
                e.RegisterHostObject("HostApp", hostApp);
            };
            // The theme is read once here. It feeds both the page URL and the later dark-theme
            // checks in the frame and browser event handlers.
            _theme = hostApp.getTheme();
            var disableCloud = IsCloudInDoDEnvDisabled();

            var res = RevitWebUIWebBrowserControlHelper.SetUri(BrowserView, "lcasui", "", "index.html", "?lng=" + hostApp.getLanguage() + "&theme=" + _theme, disableCloud);
            // Dark-theme colouring waits for a loaded frame, because it needs the window handle
            // and an initialized browser.
            BrowserView.FrameLoaded += BrowserView_FrameLoaded;
            m_mainPanel.Children.Add(BrowserView);
        }

        private static bool? _disableCloudInDoDEnv = null;

        /// <summary>
        /// The first call reads DoDEnvironment_DisableCloud from the Misc section of the Revit ini,
        /// and the result is cached in a static nullable. Any nonzero value means cloud is
        /// disabled, and later calls return the cached value without rereading.
        /// </summary>
        public static bool IsCloudInDoDEnvDisabled()
        {
            if (_disableCloudInDoDEnv != null)
            {
                return _disableCloudInDoDEnv.Value;
            }
            //this will set to true if DoDEnvironment_DisableCloud=1
            var val = Revit.ApplicationServices.Application.ReadRevitIniInteger("Misc", "DoDEnvironment_DisableCloud", default);
            _disableCloudInDoDEnv = val != 0;
            return _disableCloudInDoDEnv.Value;
        }

        public static void WriteJournalComment(ControlledApplication app, string comment)
        {
            // Every entry gets the same prefix so these lines can be found in the Revit journal.
            app.WriteJournalComment("LCasUI: " + comment, false);
        }

        /// <summary>
        /// Ensures the current user's add-in data folder and its LCasUI subfolder both exist,
        /// creating them when missing. On success it returns true with the subfolder path in
        /// cachePath. On any exception it writes two journal lines and returns false, leaving
        /// cachePath null.
        /// </summary>
        private static bool setupFileCacheRoot(ControlledApplication app, out string cachePath)
        {
            cachePath = null;
            string cacheLocation = app.CurrentUsersAddinsDataFolderPath;
            try
            {
                if (Directory.Exists(cacheLocation))
                {
                    DirectoryInfo dInfo = new DirectoryInfo(cacheLocation);
                    // Reading the access control of an existing folder makes a permission problem
                    // surface here as an exception, which is then handled by the catch blocks
                    // below.
                    DirectorySecurity dSecurity = dInfo.GetAccessControl();
                }
                else
                {
                    Directory.CreateDirectory(cacheLocation);
                }
                cacheLocation = Path.Combine(cacheLocation, "LCasUI");
                if (Directory.Exists(cacheLocation))
                {
                    DirectoryInfo dInfo = new DirectoryInfo(cacheLocation);
                    DirectorySecurity dSecurity = dInfo.GetAccessControl();
                }
                else
                {
                    Directory.CreateDirectory(cacheLocation);
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                string msg = ex.Message;
                // cacheLocation may still be the parent folder at this point, depending on which
                // step threw, so the logged path shows where the failure happened.
                WriteJournalComment(app, "problem with accessing FileCache root location: " + cacheLocation);
                WriteJournalComment(app, "exception message: " + msg);
                return false;
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                WriteJournalComment(app, "unexpected exception when setting up root cache location: " +
                    cacheLocation);
                WriteJournalComment(app, "exception message: " + msg);
                return false;
            }
            cachePath = cacheLocation;
            return true;
        }

        private static bool? _isDoDEnvironment_DisableCloud;

        /// <summary>
        /// Uses its own cache field, separate from IsCloudInDoDEnvDisabled, but reads the same ini
        /// key and applies the same nonzero rule.
        /// </summary>
        public static bool IsDoDEnvironment_DisableCloud()
        {
            if (_isDoDEnvironment_DisableCloud != null)
            {
                return _isDoDEnvironment_DisableCloud.Value;
            }
            //this will set to true if DoDEnvironment_DisableCloud=1
            var val = Autodesk.Revit.ApplicationServices.Application.
                ReadRevitIniInteger("Misc", "DoDEnvironment_DisableCloud", default);
            _isDoDEnvironment_DisableCloud = val != 0;
            return _isDoDEnvironment_DisableCloud.Value;
        }

        /// <summary>
        /// Refreshes the page with current document data. The flag input is set first and the data
        /// inputs next, and only then is the hidden button clicked. The page's handler reads these
        /// inputs when the click fires, so reordering these steps would send stale values.
        /// </summary>
        public void ReloadAppSources(bool isGenerateLCs = false)
        {
            if (isGenerateLCs)
            {
                BrowserView.ExecuteJavascript(@"document.getElementById(""generateLCs"").value = 'true';");
            }
            else
            {
                BrowserView.ExecuteJavascript(@"document.getElementById(""latest"").value = 'true';");
            }
            BrowserView.ExecuteJavascript(@"document.getElementById(""updatedDataSources"").value = " + ToJavascriptString(GetNewDataSources()) +
                "; document.getElementById('updateLoadCases').value = 'true'; document.getElementById('updateLoadCombinations').value = 'true'; ");
            BrowserView.ExecuteJavascript(@" document.getElementById('generateLCHiddenInput').click(); ");
            // The "values saved" alert is shown only for a plain reload, not when combinations are
            // being generated.
            if (!isGenerateLCs) { BrowserView.ExecuteJavascript("alert(" + ToJavascriptString(Autodesk.LCASUIClient.Resources.Dialogs.ValuesSaved) + ")"); }
        }

        /// <summary>
        /// Builds a JSON array of two grid payloads, one for load cases and one for load
        /// combinations. Each has an id, its rows and an empty filter list. The output looks like
        /// [{"id":"myGridLoadCases","data":...,"filters":[]},{"id":"loadCombinations",...}].
        /// </summary>
        public string GetNewDataSources()
        {
            LoadCasesInitializer loadCaseInit = new LoadCasesInitializer(_revitDoc);
            LoadCombinationsInitializer loadCombInit = new LoadCombinationsInitializer(_revitDoc);
            var loadCaseData = new { id = "myGridLoadCases", data = loadCaseInit.GetLoadCaseData(), filters = new List<string>() };
            var loadCombData = new { id = "loadCombinations", data = loadCombInit.GetLoadCombinationData(), filters = new List<string>() };
            var controlData = new object[] { loadCaseData, loadCombData };
            return JsonConvert.SerializeObject(controlData);
        }

        public void ShowAlert(string message)
        {
            BrowserView.ExecuteJavascript("alert(" + ToJavascriptString(message) + ")");
        }

        /// <summary>
        /// Generate javascript to update the user interface with a progress message.
        /// </summary>
        /// <param name="message"></param>
        public void ChangeProgressMessage(string message)
        {
            var script = "document.getElementById('lcGenerationProgressMessageDiv').style.display = 'block'; ";
            // Only the exact empty string means that generation is finished. In that case the
            // ready message replaces it and the save section is revealed. A null message goes to
            // the else branch, where concatenation yields the status text followed by a space.
            if(message == string.Empty)
            {
                message = Autodesk.LCASUIClient.Resources.Dialogs.LoadCombinationsReadyToDownload;
                script = script + " document.getElementById('lcGenerationProgressMessage').innerHTML = " + ToJavascriptString(Autodesk.LCASUIClient.Resources.Dialogs.ProgressStatus + " " + message) + ";";
                script = script + " document.getElementById('saveLoadCombinationsInRevitDiv').style.display = 'block'; ";
            }
            else
            {
                script = script + " document.getElementById('lcGenerationProgressMessage').innerHTML = " + ToJavascriptString(Autodesk.LCASUIClient.Resources.Dialogs.ProgressStatus + " " + message) + ";";
            }
            BrowserView.ExecuteJavascript(script);
        }

        /// <summary>
        /// JSON serialization produces a quoted and escaped string literal that is valid
        /// JavaScript, so quotes or line breaks in the message cannot break the injected script.
        /// Null becomes "".
        /// </summary>
        private static string ToJavascriptString(string value)
        {
            return JsonConvert.SerializeObject(value ?? string.Empty);
        }

        private void BrowserView_OnIsBrowserInitializedChanged(object sender, IsBrowerInitializedChangedEventArgs e)
        {
            if (e.IsBrowserInitialized)
            {
                // The theme comparison ignores case, so "Dark" and "DARK" also match.
                if (_theme.ToLower() == "dark")
                {
                    //      these are Revit API Colors
                    Autodesk.Revit.DB.Color bg = _dark_theme_background_color;
                    // Converts the Revit colour to a System.Drawing colour with full alpha (0xff),
                    // the type BackgroundColor takes.
                    var col = System.Drawing.Color.FromArgb(0xff, bg.Red, bg.Green, bg.Blue);
                    BrowserView.BackgroundColor = col;
                }
            }
        }

        private void BrowserView_FrameLoaded(object sender, FrameLoadedEventArgs e)
        {
            if (_theme.ToLower() == "dark")
            {
                var interop = new System.Windows.Interop.WindowInteropHelper(this);
                // The check is skipped until the window has a native handle. If it is skipped,
                // neither the brush nor the browser-initialized handler is set.
                if (interop.Handle != IntPtr.Zero)
                {
                    var hwnd = interop.EnsureHandle();
                    // This handler is attached on every qualifying frame load, and each attachment
                    // adds one more subscription.
                    BrowserView.IsBrowserInitializedChanged += BrowserView_OnIsBrowserInitializedChanged;
                    Autodesk.Revit.DB.Color color = _dark_theme_background_color;
                    // One opaque brush is shared by the window and the panel so that both match
                    // the browser background.
                    var b = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, color.Red,color.Green,color.Blue));
                    Background = b;
                    m_mainPanel.Background = b;
                }
            }
        }

        /// <summary>
        /// LoadCaseAndCombination DockablePane setup.
        /// </summary>
        /// <param name="data"></param>
        public void SetupDockablePane(DockablePaneProviderData data)
        {
            // The window itself becomes the pane's content. The pane docks left with a minimum
            // width of 300 and stays hidden until it is shown.
            data.FrameworkElement = this;
            data.InitialState = new DockablePaneState();
            data.InitialState.DockPosition = DockPosition.Left;
            data.InitialState.MinimumWidth = 300;
            data.VisibleByDefault = false;
        }

        /// <summary>
        /// Binding source for the window's size and position. Left, top, width and height raise
        /// PropertyChanged when set, so bound values follow later updates.
        /// </summary>
        public class WindowViewModel : INotifyPropertyChanged
        {
            private double _height;
            private double _width;
            private string _minHeight;
            private string _minWidth;
            private double _windowLeft;
            private double _windowTop;

            public double WindowLeft
            {
                get { return _windowLeft; }
                set
                {
                    _windowLeft = value;
                    OnPropertyChanged("WindowLeft");
                }
            }

            public double WindowTop
            {
                get { return _windowTop; }
                set
                {
                    _windowTop = value;
                    OnPropertyChanged("WindowTop");
                }
            }

            /// <summary>
            /// MinHeight and MinWidth are strings and raise no change notification. A binding picks
            /// up their values when it first reads them, but later changes are not pushed to the
            /// window.
            /// </summary>
            public string MinHeight
            {
                get { return _minHeight; }
                set { _minHeight = value; }
            }

            public string MinWidth
            {
                get { return _minWidth; }
                set { _minWidth = value; }
            }

            public double Height
            {
                get { return _height; }
                set
                {
                    _height = value;
                    OnPropertyChanged("Height");
                }
            }

            public double Width
            {
                get { return _width; }
                set
                {
                    _width = value;
                    OnPropertyChanged("Width");
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// The null-conditional call means setting a property before any binding has subscribed
            /// does nothing beyond storing the value.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
