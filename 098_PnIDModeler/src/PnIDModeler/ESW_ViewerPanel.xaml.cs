/*
 * Hosts the web browser that shows the viewer HTML page and lays out the list panel beside or
 * below it. For the WebView implementation only, the static constructor builds a script that
 * watches the DOM until the viewer canvas has a cursor style, then calls back into the host
 * object. The constructor registers the current view model's JavaScript interactor as that host
 * object and injects the script once the browser is initialized. loadBrowserView picks the page
 * address from the authentication server and runs when the browser is both initialized and loaded.
 * Size changes switch between side-by-side and stacked layouts.
 */
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using PnIDModeler.ViewModels;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UIFrameworkServices;
using PnIDModeler.Web;

namespace PnIDModeler
{
    public partial class ESW_ViewerPanel
    {
        /// <summary>
        /// One browser control shared by every panel instance through the static WebBrowser
        /// property.
        /// </summary>
        static WebBrowserControl s_browserView;
        public static FrameworkElement WebBrowser
        {
            get => s_browserView;
            set
            {
                // The previous control is closed before it is replaced, so at most one browser
                // stays open. Assigning anything that is not a WebBrowserControl leaves the field
                // null.
                s_browserView?.CloseBrowser(true);

                s_browserView = value as WebBrowserControl;
            }
        }

        /// <summary>
        /// Stays null unless the implementation is WebView, and the initialization handler then
        /// injects nothing.
        /// </summary>
        private static readonly string wrapHostObjectScript;
        static ESW_ViewerPanel()
        {
            if (WebBrowserControl.Implementation != BrowserImplementation.WebView) return;
            var functionDecl = new System.Text.StringBuilder();

            // The observer watches the whole document subtree. It fires once: as soon as the first
            // child of the first 'canvas-wrap' element has a non-empty cursor style, it
            // disconnects and calls notifyLMVPageLoaded on the host object.
            functionDecl.Append("let observer = new MutationObserver(function() {");
            functionDecl.Append("   if (document.getElementsByClassName('canvas-wrap')[0]) {");
            functionDecl.Append("      let cursor = document.getElementsByClassName('canvas-wrap')[0].firstElementChild?.style?.cursor;");
            functionDecl.Append("      if (cursor && cursor.length && cursor.length > 0) {");
            functionDecl.Append("          observer.disconnect();");
            functionDecl.Append("          window.winformObj.notifyLMVPageLoaded();");
            functionDecl.Append("      }");
            functionDecl.Append("   }");
            functionDecl.Append("});");
         
            functionDecl.Append("observer.observe(document, {attributes: false, childList: true, characterData: false, subtree:true});");
           
            wrapHostObjectScript =  functionDecl.ToString();
        }

        public ESW_ViewerPanel()
        {
            InitializeComponent();

            InitializeBrowser();
        }

        private void InitializeBrowser()
        {
            try
            {
                // Only a ViewerPanelViewModel page supplies the interactor; on any other page the
                // browser gets no host object and no script.
                if (!(ClientApp.ModelerViewModel.CurrentPage is ViewerPanelViewModel vm))
                    return;

                var jsInteractor = vm.JavaScriptInteractor;
                jsInteractor.SetBrowserControl(BrowserView);
                WebBrowserControl.EnableDevTools = DebugModeService.isDebugModeEnabled("EnableDebugToolsInWebBrowserControl");
                BrowserView.RegisterHostObjects += (s, e) =>
                {
                    // The name must match "window.winformObj" in the injected script, or the load
                    // notification cannot reach the interactor.
                    e.RegisterHostObject("winformObj", jsInteractor);
                };

                BrowserView.IsBrowserInitializedChanged += (s, e) =>
                {
                    if (!e.IsBrowserInitialized)
                        return;

                    // The script is queued only after the browser reports it is initialized, and
                    // it applies to documents created from then on.
                    if (!String.IsNullOrEmpty(wrapHostObjectScript))
                    {
                        BrowserView.AddScriptToExecuteOnDocumentCreated(wrapHostObjectScript);                       
                    }

                };

                //embeed browserview to page
                WebBrowser = BrowserView;
             }
            catch (Exception)
            {
            }

        }

        private void loadBrowserView()
        {
            var curPath = System.IO.Directory.GetParent(Assembly.GetExecutingAssembly().Location);

            // The viewer page is LMVViewer.html under the plugin path.
            string htmlFilename = Utils.GetPluginPath("LMVViewer.html");

            if (File.Exists(htmlFilename))
            {

                // Production loads the file as it is. Staging appends "?environment=staging". Any
                // other server shows a message and leaves Address unchanged.
                if (AdWebServices.AuthenticationServer == Server.ProductionServer)
                {
                    BrowserView.Address = htmlFilename;
                }
                else
                if (AdWebServices.AuthenticationServer == Server.StagingServer)
                {
                    BrowserView.Address = htmlFilename + "?environment=staging";
                }
                else
                {
                    MessageBox.Show("Unsupported environment, production or staging?");
                }

            }
            else
            {
                MessageBox.Show("Unable to load viewer file from " + htmlFilename, "Error!");
            }
        }

        private void BrowserView_IsBrowserInitializedChanged(object sender, EventArgs e)
        {
            // This handler and ViewPanel_DataContextChanged share the same guard, so either event
            // can reload the page, but only once both flags are true.
            if (this.BrowserView.IsInitialized && this.BrowserView.IsLoaded)
            {
                loadBrowserView();
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // While Alt is held, WPF reports the pressed key in SystemKey rather than Key, so
            // Alt+Left is detected here.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.Left)
            {
                if (!(ClientApp.ModelerViewModel.CurrentPage is ViewerPanelViewModel vm))
                    return;

                // Alt+Left goes from line selection to home and from the parts list to the lines
                // screen. Other panels leave the event unhandled.
                if (vm.CurrentPanel is LineSelectionViewModel)
                {
                    vm.MoveToHomeScreen(null);
                }
                else if (vm.CurrentPanel is PartsListViewModel)
                {
                    vm.CurrentPanel.MoveToLinesScreen(null);
                }
                else
                    return;

                e.Handled = true;
            }
        }

        private void ViewPanel_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.BrowserView.IsInitialized && this.BrowserView.IsLoaded)
            {
                loadBrowserView();
            }
        }

        private void ViewPanelLoaded(object sender, RoutedEventArgs e)
        {
            Focus();
        }

        private void ViewPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only implementations other than WebView are closed on unload. A WebView browser
            // stays open.
            if (WebBrowserControl.Implementation != BrowserImplementation.WebView)
            {
                this.BrowserView.CloseBrowser(true);
            }
        }

        private void setViewPanelOrientation(bool bHorizontal)
        {
            // Horizontal layout gives column 2 a width of 2*, and vertical layout gives it 0
            // pixels, so a positive value means the panel is already horizontal.
            var isHorizontalViewport = Grid_Top.ColumnDefinitions[2].Width.Value > 0;

            // Returning early keeps the grid sizes untouched, including any splitter position,
            // while the orientation stays the same.
            if(bHorizontal == isHorizontalViewport)
            {
                return;
            }
          
            // The splitter size becomes column 1's width in horizontal layout, or row 1's height
            // in vertical layout.
            var splitterWidth = 4;

            //set up designated grid panel visible
            if (bHorizontal)
            {
                //Show horizontal panels
                //Show left list panel and right LVM panel at 1:2 ratio distribution
                Grid_Top.RowDefinitions[0].MinHeight = 10;
                // Horizontal layout puts everything in row 0. The list column is 300 px (minimum
                // 200), then the splitter, then the viewer at 2* (minimum 250).
                Grid_Top.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                Grid_Top.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Pixel);
                Grid_Top.RowDefinitions[2].MinHeight = 0;
                Grid_Top.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Pixel);

                Grid_Top.ColumnDefinitions[0].MinWidth = 200;
                Grid_Top.ColumnDefinitions[0].Width = new GridLength(300, GridUnitType.Pixel);
                Grid_Top.ColumnDefinitions[1].Width = new GridLength(splitterWidth, GridUnitType.Pixel);
                Grid_Top.ColumnDefinitions[2].MinWidth = 250;
                Grid_Top.ColumnDefinitions[2].Width = new GridLength(2, GridUnitType.Star);

                Grid_LVM.SetValue(Grid.RowProperty, 0);
                GridSplitter_1.SetValue(Grid.RowProperty, 0);
                ContentControl_ListView.SetValue(Grid.RowProperty, 0);

                Grid_LVM.SetValue(Grid.ColumnProperty, 2);
                GridSplitter_1.SetValue(Grid.ColumnProperty, 1);
                ContentControl_ListView.SetValue(Grid.ColumnProperty, 0);
            }
            else
            {
                //Show vertical panels
                //Put LVM panel on top and list panel on bottom at 1:2 ratio  
                Grid_Top.RowDefinitions[0].MinHeight = 10;
                // Vertical layout uses only column 0 at 1*. The viewer goes in row 0, the splitter
                // in row 1 and the list in row 2 (minimum 200).
                Grid_Top.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                Grid_Top.RowDefinitions[1].Height = new GridLength(splitterWidth, GridUnitType.Pixel);
                Grid_Top.RowDefinitions[2].MinHeight = 200;
                Grid_Top.RowDefinitions[2].Height = new GridLength(2, GridUnitType.Star);

                Grid_Top.ColumnDefinitions[0].MinWidth = 0;
                Grid_Top.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                Grid_Top.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Pixel);
                Grid_Top.ColumnDefinitions[2].MinWidth = 0;
                Grid_Top.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Pixel);

                Grid_LVM.SetValue(Grid.RowProperty, 0);
                GridSplitter_1.SetValue(Grid.RowProperty, 1);
                ContentControl_ListView.SetValue(Grid.RowProperty, 2);

                Grid_LVM.SetValue(Grid.ColumnProperty, 0);
                GridSplitter_1.SetValue(Grid.ColumnProperty, 0);
                ContentControl_ListView.SetValue(Grid.ColumnProperty, 0);
            }
        }

        private void OnViewPanelSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only a Border sender changes the layout; any other sender is ignored.
            if(sender is Border panel)
            {
                // Horizontal while the height is below 1.2 times the width. For a width of 1000, a
                // height of 1100 stays horizontal (1100 < 1200), while 1300 switches to vertical.
                if (panel.ActualHeight < panel.ActualWidth * 1.2)
                {
                    setViewPanelOrientation(true);
                }
                else
                {
                    setViewPanelOrientation(false);
                }
            }
        }
    }
}
