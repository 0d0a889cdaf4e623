/*
 * Hosts the Project Browser web page inside a Revit dockable pane. The constructor creates a
 * WebBrowserControl and registers one DataTransmitter in two places: as an EventDispatcher
 * observer, and as a script host object named "DataTransmitter". It then points the browser at the
 * local index.html next to the assembly and hooks initialization and load events to analytics and
 * the journal. Refresh sets isRefreshing, and the main frame's FrameLoaded event clears it, so
 * refresh requests made while a reload is still running are ignored. SetupDockablePane gives the
 * pane its initial state, and UpdateBrowserFrameBackground matches the browser background to the
 * current theme.
 */
using Autodesk.Revit.UI;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ProjectBrowser
{
	public partial class ProjectBrowserFrame : System.Windows.Controls.Page, IDockablePaneProvider
	{
		private WebBrowserControl browser;
		private bool isRefreshing = false;
		/// <summary>
		/// Constructor
		/// </summary>
		public ProjectBrowserFrame(UIControlledApplication app)
		{

			// Set up browser.
			this.browser = new WebBrowserControl() 
				{
					Name = "browser",
					Uid="BrowserView",
					AllowDrop=true,
					EnableDomElementEvents = false,
					HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
					VerticalAlignment = System.Windows.VerticalAlignment.Stretch
				};
			// This must run before m_mainPanel is used further down, because that panel is created
			// by the generated component code.
			this.InitializeComponent();

			DataTransmitter transmitter = new DataTransmitter();
			EventDispatcher.Instance.AddObserver(transmitter);
			// The transmitter is registered whenever the browser raises RegisterHostObjects, so
			// page script can reach the same object the dispatcher notifies.
			browser.RegisterHostObjects += (s, e) =>
				{
					e.RegisterHostObject("DataTransmitter", transmitter);
				};
			browser.Address = GetProjectBrowserUrl();
			browser.IsBrowserInitializedChanged += (_, e) =>
			{
				// Only the change to initialized is reported. A change back to not initialized
				// sends nothing.
				if (!e.IsBrowserInitialized) return;
				// BeginInvoke queues the analytics call on the browser's UI thread instead of
				// running it inside the event.
				browser.Dispatcher.BeginInvoke(() =>
				{
					ProjectBrowserAdpAnalytics.Instance.collectBrowserInitializationResult(e);
				});
			};
			browser.BrowserInitializationFailed += (_, e) =>
			{
				browser.Dispatcher.BeginInvoke(() =>
				{
					ProjectBrowserAdpAnalytics.Instance.collectBrowserInitializationResult(e);
				});
			};
			browser.FrameLoaded += (s, e) =>
				{
					// Sub-frame loads are ignored. The flag is cleared even on a failed load, so a
					// later Refresh is never blocked for good.
					if (!e.IsMainFrame) return;
					isRefreshing = false;
					if (!e.Success)
					{
						Application.UIApp.ControlledApplication.WriteJournalComment("ProjectBrowser FrameLoaded failed!", false);
					}
				};

			// Register event handler to deal with the resizing issue(ACAD-31056)
			if (WebBrowserControl.Implementation == BrowserImplementation.Native)
			{
				// This is only hooked for the native implementation, which is moved by
				// UpdateWindowPos on every size change.
				browser.SizeChanged += (s, e) =>
					{
						browser.UpdateWindowPos();
						e.Handled = true;
					};
			}
			
			// Set up browser background color
			UpdateBrowserFrameBackground();

			this.m_mainPanel.Children.Add(browser);

			transmitter.SetBrowser(browser);

			// EnableDevTools is static, so this setting applies to every WebBrowserControl in the
			// process.
			WebBrowserControl.EnableDevTools = Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("EnableDebugToolsInWebBrowserControl");
		}

		/// <summary>
		/// Set up dockable pane initial state.
		/// </summary>
		/// <param name="data">Dockable pane provider data.</param>
		public void SetupDockablePane(DockablePaneProviderData data)
		{
			data.FrameworkElement = this;
			data.VisibleByDefault = false;
			data.InitialState = new DockablePaneState();
			data.InitialState.DockPosition = DockPosition.Left;

			if (ProjectBrowserDataProvider.IsTabEnable())
			{
				// The 270 minimum width is applied only when tabs are enabled. Otherwise the
				// default minimum is kept.
				data.InitialState.MinimumWidth = 270;
			}
		}

		/// <summary>
		/// Get the url of the index file.
		/// </summary>
		/// <returns>The url of the index file.</returns>
		private static String GetProjectBrowserUrl()
		{
			// UriBuilder escapes characters such as spaces in the assembly path (for example "My
			// Addins" becomes "My%20Addins"), and UnescapeDataString turns them back. The file
			// name is then swapped for resource\index.html.
			string codeBasePath = Uri.UnescapeDataString(new UriBuilder(Assembly.GetExecutingAssembly().Location).Path);
			string projectBrowserAssembyPath = Path.GetDirectoryName(codeBasePath);
			return Path.Combine(projectBrowserAssembyPath, "resource\\index.html");
		}

		/// <summary>
		/// Refresh the browser
		/// </summary>
		public void Refresh()
		{
			if (isRefreshing)
			{
				return;
			}

			// The flag is set before the address changes, so a second call made before FrameLoaded
			// fires returns at the guard above.
			isRefreshing = true; 
			browser.Address = GetProjectBrowserUrl();
		}

		public void UpdateBrowserFrameBackground()
		{
			try
			{
				// If the theme lookup fails, the error is journaled and the browser keeps its
				// previous background.
				var backColour = UIThemeManager.GetCurrentFrameBackgroundColor();
				browser.Background = new System.Windows.Media.SolidColorBrush(
					System.Windows.Media.Color.FromRgb(backColour.Red, backColour.Green, backColour.Blue));
			}
			catch(Exception ex)
			{
				UIFrameworkServices.JournalService.outputComment("Failed to Update Browser Frame Background: " + ex.Message);
			}
		}
	}
}
