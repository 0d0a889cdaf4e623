using ForgeUtils = Autodesk.CoordinationModelDB.ForgeUtils;
using Autodesk.CoordinationModelDB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Threading;

namespace Autodesk.CoordinationModelUI.LinksManagement
   {
   // the HTML GUI posts data by ajax, sync http, 
   // the interop and the ajax have to be synchronized.
   // onOk and onCancel are the 'cut-off'(the ajax call that return) points.
   // Until onOk/onCancel return, all interop functions can be called;
   // after onOk/onCancle return, no one should not call into interop.
   public partial class BIM360ModelBrowser : ChildWindow
      {
      public BIM360ModelBrowser()
         {
         // Name is set before InitializeComponent so the window has it while XAML loads.
         Name = "BIM360ModelBrowser";
         this.InitializeComponent();

         Title = Properties.Resources.String_ExternalDataBrowserTitle;

         // Provide dev tools if needed
         WebBrowserControl.EnableDevTools = Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("EnableDebugToolsInWebBrowserControl");
         }

      /// <summary>
      /// Blocks until the dialog closes; the page talks to the host only through the interop
      /// registered here.
      /// </summary>
      public void Show(BIM360ModelBrowserInterop interop)
         {
         //late bind registering for changes in the object
         browser.RegisterHostObjects += new EventHandler<RegisterHostObjectsEventArgs>(
            (s, e) => { e.RegisterHostObject("HostApp", interop); }
           );

         // Use the root process HWND for the dialog, don't rely on rootview but just get the current process HWND.
         SetParent(Process.GetCurrentProcess().MainWindowHandle);

         // RefreshPage only queues the address change, so it takes effect once ShowDialog starts
         // the message loop.
         RefreshPage();

         ShowDialog();
         }

      protected override void OnKeyUp(System.Windows.Input.KeyEventArgs e)
         {
         if (e.Key == System.Windows.Input.Key.Escape)
            {
            this.Close();
            }
         }

      public void RefreshPage()
         {
         // The debug mode chooses the beta page version ("v1-beta" rather than "v1").
         var bUseBeta = Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("WebUI_MVBrowser_Beta");
         // Queued on the dispatcher so it can be called from threads other than the dialog's own.
         this.Dispatcher.BeginInvoke(new Action(() =>
            {
               browser.Address = new MVBrowserWebComponent(new MVBrowserConfigurationProvider(), bUseBeta).GetUri();
            }));
         }

      }

   /// <summary>
   /// Default (empty) object that is returned to the J/S interface (on this side of the interface). 
   /// In the event of an error, the error information is available to the JS to display to the user.
   /// </summary>
   public class JSInteropObject
      {
      [Newtonsoft.Json.JsonProperty()]
      public string Error;

      /// <summary>
      /// AutoClose is never set true by NewError, so the page keeps the dialog open to show the
      /// error.
      /// </summary>
      public bool AutoClose = false;

      /// <summary>
      /// Returns the error as JSON text, e.g. {"Error":"msg","AutoClose":false}.
      /// </summary>
      public static string NewError(Exception e)
         {
         var err = new JSInteropObject();
         err.AutoClose = false;
         err.Error = e.Message;
         return Newtonsoft.Json.JsonConvert.SerializeObject(err);
         }
      }

   /// <summary>
   /// Options sent to the page as JSON; the lowercase property names are what the page reads.
   /// </summary>
   class HostAppOptions
      {
      [Newtonsoft.Json.JsonProperty(PropertyName = "debugmodes")]
      public List<string> DebugModes { get; set; }

      [Newtonsoft.Json.JsonProperty(PropertyName = "showsettingspanel")]
      public bool ShowSettingsPanel { get; set; } = true;

      /// <summary>
      /// Keys are the numeric values of NavisworksLinkPositionType, matched against
      /// ViewData.Positioning.
      /// </summary>
      [Newtonsoft.Json.JsonProperty(PropertyName = "positioningoptions")]
      public Dictionary<int, string> PositioningOptions { get; set; }
      }


   /// <summary>
   /// Use "ComVisible(true)" to make this COM visible object visible to ExecuteScript function 
   /// from the CloudDrive dialog
   /// </summary>
   [ComVisible(true)]
   [ClassInterfaceAttribute(ClassInterfaceType.None)]
   public class BIM360ModelBrowserInterop
      {
      // Store the language string so that we can pass back on instantiation
      private string m_language;

      private BIM360ModelBrowser _browser;

      // The currently selected ViewData
      public ViewData ViewData { get; set; }

      // Special properties passed to JavaScript b/c
      // calling hostApp.DataSource somehow crashes the webpage.
      public string DataSource { get; set; }

      public bool ShowSettingsPanel { get; set; } = true;

      public static Dictionary<NavisworksLinkPositionType, string> PositioningOptionsLabels =
         new Dictionary<NavisworksLinkPositionType, string>() {
               { NavisworksLinkPositionType.OriginToOrigin, Properties.Resources.String_OriginToOriginPositioningText },
               { NavisworksLinkPositionType.Shared, Properties.Resources.String_SharedPositioningText }
               };

      /// <summary>
      /// Static, so the last chosen folder carries over between dialog openings within the session.
      /// </summary>
      public static string LastPath { get; private set; } = "";
      /// <summary>
      /// Static, so the last positioning choice is offered again the next time the dialog opens.
      /// </summary>
      static int LastPositioningOptionValue { get; set; } = 0;

      private Document _document { get; set; }

      /// <summary>
      /// Throws CancelUIException when the user is not signed in and no valid token can be
      /// obtained.
      /// </summary>
      public BIM360ModelBrowserInterop(BIM360ModelBrowser browser, Document doc, string language, bool showSettingsPanel = true, string initialFolder = null)
         {
         if (!Authenticator.IsLoginValid())
            {
            if (!Authenticator.EnsureValidToken())
               {
               throw new CancelUIException();
               }
            }

         // Revit is not using the user's default Regional Settings however the CEF Web Browser,
         // running in Revit's process, does load this information from the user's system settings.
         // So - setting the culture to the default will normalize the decimal and date settings globally
         // within the MVBrowser for the Cloud Coordination Pages in Revit from within the instance.

         CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture;
         // Sets the default culture for threads created afterwards; threads that already exist
         // keep theirs.
         CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture;

         this._browser = browser;
         _document = doc;

         // Fall back to English when no language is given.
         this.m_language = !string.IsNullOrEmpty(language) ? language : "en";
         ShowSettingsPanel = showSettingsPanel;

         // A null folder keeps the previous LastPath; any other value, even an empty one, replaces
         // it.
         if (initialFolder != null)
            {
            LastPath = initialFolder;
            }
         }

      /// <summary>
      /// Return function for the onOk action in the dialog
      /// 
      /// Returns empty JSONObject, otherwise if there's an error then a special error message
      /// is returned to the caller
      /// </summary>
      /// <param name="viewDataJson">The current View Data as a JSON</param>
      /// <returns></returns>
      public string onOk(string viewDataJson)
         {
         // An empty JSON object tells the page the call succeeded.
         var result = "{}";
         // An empty payload is treated as success but selects nothing and does not close the
         // dialog.
         if (string.IsNullOrEmpty(viewDataJson))
            {
            return result;
            }

         try
            {
            // Deserialization failures are sent back to the page as an error, and the dialog stays
            // open.
            ViewData = Newtonsoft.Json.JsonConvert.DeserializeObject<ViewData>(viewDataJson);
            if (ViewData != null)
               {
               // Save this off here
               LastPath = ViewData.FolderChain;

               // If sending this back to Revit, send it.
               if (ViewData.DataSource != null)
                  {
                  // The caller uses a non-empty DataSource as the sign that a model was chosen.
                  DataSource = ViewData.DataSource;
                  }
               // Save off the POSITIONING, TYPE VALUE on close
               LastPositioningOptionValue = ViewData.Positioning;
               }
            }
         catch(Exception e)
            {
            Log(e.Message);
            result = JSInteropObject.NewError(e);
            return result;
            }

         try
            {
            // Cannot call Close synchronously here,
            // for two reasons:
            // 1. We've been called from CEF, the host.
            //    Tearing down the host synchronously will deadlock, and we don't want this function 
            //    to return until after tear-down is complete.
            //    F2 may cause some delay b/c browser disposal is asynchrounsly called from within WebBrowserControl.Dispose 
            //    and this won't exit until browser is VERIFIED DISPOSED
            //    See UNIFIED-118282
            // 2. We are on hte CEF UI thread. Invoking Close expects to be on the Revit main(UI) thread
            //    and will lock-up if we invoke from here.
            _browser.Dispatcher.BeginInvoke(new Action(() =>
               {
                  // Close runs later on the dialog's dispatcher, after this call has returned to
                  // the page.
                  _browser.Close();
               }));
            }
         catch (Exception e)
            {
            Log(e.Message);
            result = JSInteropObject.NewError(e);
            }

         return result;
         }

      private void Log(string msg)
         {
         // Journal comments are written under a fixed prefix so they can be found in the journal.
         _document.Application.WriteJournalComment("BIM360ModelBrowserUI: " + msg, true);
         }

      public string getLanguage()
         {
         return m_language;
         }

      public string getOAuth2Token()
         {
         // Hands the sign-in token to the page so it can call the cloud services itself.
         return Authenticator.GetToken();
         }

      public bool isUsingStagingServer()
         {
         return Authenticator.Instance.IsUsingStagingServer();
         }

      /// <summary>
      /// Return function for onCancel action in the dialog
      /// 
      /// Returns empty JSONObject, otherwise if there's an error then a special error message
      /// is returned to the caller
      /// </summary>
      /// <returns></returns>
      public string onCancel()
         {
         try
            {
            // Cannot call Close synchronously here,
            // for two reasons:
            // 1. We've been called from CEF, the host.
            //    Tearing down the host synchronously will deadlock, and we don't want this function 
            //    to return until after tear-down is complete.
            //    F2 may cause some delay b/c browser disposal is asynchrounsly called from within WebBrowserControl.Dispose 
            //    and this won't exit until browser is VERIFIED DISPOSED
            //    See UNIFIED-118282
            // 2. We are on hte CEF UI thread. Invoking Close expects to be on the Revit main(UI) thread
            //    and will lock-up if we invoke from here.
            _browser.Dispatcher.BeginInvoke(new Action(() =>
               {
                  _browser.Close();
               }));
            }
         catch (Exception e)
            {
            Log(e.Message);
            return JSInteropObject.NewError(e);
            }

         return "{}";
         }

      /// <summary>
      /// Debug mode names are lowercased before being sent, e.g. "showlmv2dviews".
      /// </summary>
      public string getApplicationOptions()
         {
         var HostAppOptionsJson = "{}";
         HostAppOptions options = new HostAppOptions();

         options.DebugModes = new List<string>();
         var toggle1 = "ShowLMV2dViews";
         if (Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet(toggle1))
            {
            options.DebugModes.Add(toggle1.ToLower());
            }

         var toggle2 = "ShowHistoryForLMVModelViews";
         if (Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet(toggle2))
            {
            options.DebugModes.Add(toggle2.ToLower());
            }

         options.PositioningOptions = new Dictionary<int, string>();
         foreach (var positioningOption in PositioningOptionsLabels)
            {
            options.PositioningOptions.Add((int)positioningOption.Key, positioningOption.Value);
            }

         options.ShowSettingsPanel = ShowSettingsPanel;

         try
            {
            HostAppOptionsJson = Newtonsoft.Json.JsonConvert.SerializeObject(options);
            }
         catch (Exception e)
            {
            Log(e.Message);
            return JSInteropObject.NewError(e);
            }

         return HostAppOptionsJson;
         }

      /// <summary>
      /// Bring up the contextual help for this dialog
      /// </summary>
      /// <param name="contextID">The unique ID for the context help item. 
      /// This matches the key in the Autodesk.Revit.UI.<lang>.help.xml files
      /// for the latest on-line help version of this dialog</param>
      public void launchHelp(string contextID)
         {
         ContextualHelp help = new ContextualHelp(ContextualHelpType.ChmFile, contextID);
         help.Launch();
         }



      public NavisworksLinkPositionType getNavisworksLinkPositionType()
         {
         // Defaults to origin-to-origin until the page has returned a selection through onOk.
         var result = NavisworksLinkPositionType.OriginToOrigin;
         if (ViewData != null)
            {
            result = (NavisworksLinkPositionType)ViewData.Positioning;
            }

         return result;
         }

      public string getLastPath()
         {
         return LastPath;
         }

      public int getLastPositioningOptionValue()
         {
         return LastPositioningOptionValue;
         }

      /// <summary>
      /// Reloads the page only when a network is available; errors are logged and not rethrown.
      /// </summary>
      public void handleNoInternetRetry()
         {
         try
            {
            if (NetworkInterface.GetIsNetworkAvailable())
               {
               // Refresh the page if connected
               _browser.RefreshPage();
               }
            }
         catch (Exception e)
            {
            Log(e.Message);
            }
         }
      }


   internal class BIM360ModelBrowserUIProvider : CoordinationModelDB.IBIM360ModelBrowserUIProxy
      {
      /// <summary>
      /// The language falls back to "en" when the application or its language is missing or not
      /// supported.
      /// </summary>
      public BIM360ModelBrowserUIProvider(UIControlledApplication app)
         {
         _app = app;
         _language = "en";

         if (app != null && app.ControlledApplication != null)
            {
            LanguageType language = app.ControlledApplication.Language;
            if (SupportedLanguages.ContainsKey(language))
               _language = SupportedLanguages[language];
            }
         }

      private static Dictionary<LanguageType, string> SupportedLanguages = new Dictionary<LanguageType, string>
         {
         {LanguageType.English_USA, "en"},
         {LanguageType.English_GB, "en-gb"},
         {LanguageType.German, "de"},
         {LanguageType.French, "fr"},
         {LanguageType.Polish, "pl"},
         {LanguageType.Italian, "it"},
         {LanguageType.Spanish, "es"},
         {LanguageType.Brazilian_Portuguese, "pt-br"},
         {LanguageType.Russian, "ru"},
         {LanguageType.Czech, "cs"},
         {LanguageType.Japanese, "ja"},
         {LanguageType.Chinese_Simplified, "zh-hans"},
         {LanguageType.Chinese_Traditional, "zh-hant"},
         {LanguageType.Korean, "ko"},
         {LanguageType.Dutch, "nl"},
         {LanguageType.Hungarian, "hu" }
         };

      #region IExternalDataTypeUIProvider implementation
      /// <summary>
      /// Returns null when the user cancels, the cloud browser is unavailable, or nothing is
      /// chosen; a replacement keeps the old link's initial transform.
      /// </summary>
      public ExternalDataType GetNewExternalDataType(Document doc, Guid serverId, bool localModel, ExternalDataType oldDataType)
         {
         ViewData viewData = null;

         if (localModel)
            {
            string oldDataFolder = "";
            string strChain = "";
            if (oldDataType != null)
               {
               var oldDataSource = oldDataType.DataSource;
               oldDataFolder = System.IO.Path.GetDirectoryName(oldDataSource);
               strChain = oldDataType.GetProperty(BIM360ExternalDataTypeServer.LinkProperties.PathName.ToString());
               }

            string nwOption = Properties.Resources.String_NavisworksFileFilter + " (*.nwd, *.nwc)|*.nwd;*.nwc";

            // Popup the Open File dialog and prompt the user to select files
            FileDialog openDialog = null;
            // Adding a new link uses the dialog that offers positioning; replacing an existing
            // link uses a plain file dialog.
            if (oldDataType == null)
               {
               openDialog = new AddLinkDialog(nwOption, oldDataFolder);
               }
            else
               {
               openDialog = new FileOpenDialog(nwOption, oldDataFolder);
               }
            openDialog.HelpTopic = "HDialog_LinkLocalNavis";

            if (ItemSelectionDialogResult.Confirmed == openDialog.Show())
               {
               ModelPath modelPath = openDialog.GetSelectedModelPath();
               string userVisiblePath = ModelPathUtils.ConvertModelPathToUserVisiblePath(modelPath);

               // if chain has only one item, using relative link type if revit document is saved
               // see UNIFIED-34574
               if (!string.IsNullOrWhiteSpace(strChain) && !PathUtilities.IsPathRooted(strChain))
                  {
                  userVisiblePath = PathUtilities.MakeRelativePathToDocument(doc, userVisiblePath);
                  }

               viewData = BIM360ExternalDataTypeServer.CreateViewData(doc, userVisiblePath);

               // Only the add-link dialog has positioning; a replaced link keeps the positioning
               // value CreateViewData gives it.
               if (openDialog is Autodesk.Revit.UI.AddLinkDialog)
                  {
                  viewData.Positioning = ((Autodesk.Revit.UI.AddLinkDialog)openDialog).Positioning;
                  }
               }
            }
         else
            {
               // Apply to cloud models only
               if (ForgeUtils.Utils.IsFedRamp())
               {
               // Don't support MV in Fedramp
               string hrefPlaceHolder = "#";
               // On FedRAMP, cloud links are refused with a dialog and viewData stays null.
               Autodesk.Windows.TaskDialog dialog = new Autodesk.Windows.TaskDialog()
                  {
                  WindowTitle = Properties.Resources.String_UnavailableInFedRampTitle,
                  MainInstruction = Properties.Resources.String_UnavailableInFedRampMessage,
                  ContentText = "<a href=\"" + hrefPlaceHolder + "\">" + Properties.Resources.String_UnavailableInFedRampFoot + "</a>",
                  CommonButtons = Autodesk.Windows.TaskDialogCommonButtons.Close,
                  DefaultButton = 1,
                  EnableHyperlinks = true,
                  AllowDialogCancellation = true,
                  Callback = (Autodesk.Windows.ActiveTaskDialog taskDialog, Autodesk.Windows.TaskDialogCallbackArgs args, object callbackData) => 
                     {
                     if ((args.Notification == Autodesk.Windows.TaskDialogNotification.HyperlinkClicked) && (args.Hyperlink.CompareTo(hrefPlaceHolder) == 0))
                        {
                        // Could also open a detail window with more info, but a help page should suffice
                        ContextualHelp helpPanel = new ContextualHelp(ContextualHelpType.ChmFile, "ID_FEATURES_UNAVAILABLE_IN_FEDRAMP");
                        helpPanel.Launch();
                        }
                     // Returning false lets the dialog carry on after the hyperlink is handled.
                     return false;
                     }
                  };
               dialog.Show();
               }
            else
               {
               viewData = ShowBIM360ModelBrowserDlg(doc, oldDataType);
               if (viewData != null)
                  {
                  // the Path info is stored in DataSource.
                  viewData.PathType = "Cloud";
                  }
               }
            }

         // Called with viewData null when nothing was selected.
         var externalDataType = BIM360ExternalDataTypeServer.CreateExternalDataInstanceFromDataSource(doc, serverId, viewData);
         if (externalDataType != null && oldDataType != null)
            {
            externalDataType.SetInitialTransform(oldDataType.GetInitialTransform());
            }

         return externalDataType;
         }
      #endregion

      /// <summary>
      /// Create a Browser based WPF dialog to select a model for Cloud Publishing
      /// </summary>
      /// <param name="document">The Document</param>
      /// <param name="curDataType">The currently selected item, NULL if nothing is selected</param>
      /// <returns></returns>
      private ViewData ShowBIM360ModelBrowserDlg(Document document, ExternalDataType curDataType = null)
         {
         ViewData viewData = null;
         try
            {
            BIM360ModelBrowser browserDlg = new BIM360ModelBrowser();
            bool showSettingsPanel = true;
            string initialFolder = null;

            // If we have an init path, and is from environment->Cloud, then don't show 'Location' option
            if (curDataType != null)
               {
               // When replacing an existing link the settings panel is hidden and browsing starts
               // in the old link's folder.
               showSettingsPanel = false;
               try
                  {
                  initialFolder = curDataType.GetProperty(BIM360ExternalDataTypeServer.LinkProperties.PathName.ToString());
                  if (string.IsNullOrEmpty(initialFolder))
                     {
                     initialFolder = null;
                     }
                  }
               catch (Exception)
                  {
                  initialFolder = null;
                  }
               }

            //create a web interop object and start the dialog
            var interop = new BIM360ModelBrowserInterop(browserDlg, document, _language, showSettingsPanel, initialFolder);
            // The handler must be attached before Show, because Show blocks until the dialog
            // closes.
            LogHTMLPageBuildNumber(browserDlg.browser, document.Application);
            browserDlg.Show(interop);

            // Only non-CEF browsers are disposed here; disposing the CEF browser deadlocks.
            if (WebBrowserControl.Implementation != BrowserImplementation.CefSharp)
               {
               // Dispose the WebBrowserControl
               // Note: DO NOT dispose the CEF implementation b/c
               // surprise, surprise, it will cause a dead-lock
               browserDlg.browser.CloseBrowser(true);
               }

            browserDlg.Close();

            // Only consume the result if we have a valid modelpath string
            if (!string.IsNullOrEmpty(interop.DataSource))
               {
               viewData = interop.ViewData;
               }
            }
         catch (CancelUIException)
            {
            // user cancelled, fail silently
            viewData = null;

            // In the case this was triggered because of signing in, ask to show a Help dialog
            CoordinationModelUIApplication.ShowAuthenticationErrorDialog();
            }
         catch (Exception ex)
            {
            document.Application.WriteJournalComment("BIM360ModelBrowserUI: " + ex.Message, true);
            viewData = null;
            }

         return viewData;
         }

      /// <summary>
      /// Reads the content of the page's "build" meta tag, or "-1" if it is missing or the script
      /// fails.
      /// </summary>
      async System.Threading.Tasks.Task<string> GetBuildNumber(WebBrowserControl browser)
         {
         string buildnumber = "";
         if (browser != null)
            {
            string script =
            @"(function(){
            let build = '-1';
            try{
               const metas = Array.from(
                  document.getElementsByTagName('meta'))
               .filter(x => x.getAttribute('name') === 'build')
               .map(x => x.getAttribute('content'));
               if (metas && metas.length) build = metas[0];
            }catch(err){}
            return build;
            })();";

            string buildNum = await browser.ExecuteJavascript(script);
            buildnumber = buildNum;
            }
         return buildnumber;
         }

      void LogHTMLPageBuildNumber(WebBrowserControl browser, Autodesk.Revit.ApplicationServices.Application revitApp)
         {
         if (browser == null)
            {
            return;
            }

         browser.FrameLoaded += async (object sender, FrameLoadedEventArgs args) =>
            {
            // Subframes are skipped so the build number is logged once per page load.
            if (!args.IsMainFrame)
               {
               return;
               }
            string bui = await GetBuildNumber(browser);
            string buildNumber = bui;
            if (revitApp != null)
               {
               revitApp.WriteJournalComment("Cloud coordination page build: " + buildNumber, true);
               }
            };
         }

      private UIControlledApplication _app;
      private string _language;
      }
   }
