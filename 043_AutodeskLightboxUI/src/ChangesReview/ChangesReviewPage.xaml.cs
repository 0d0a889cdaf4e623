/*
 * Defines the JSON shapes exchanged with the Changes Review web page, and the WPF page that hosts
 * that web page inside a Revit dockable pane. The page's constructor points the embedded browser
 * at the web component's address, picks the UI language and theme, and exposes a
 * ChangesReviewBrowserInterop object to page script under the name HostApp. That same object is
 * also registered as an event observer. Data updates, theme changes, loading state, journaling and
 * analytics that arrive from other code are queued onto the page's dispatcher before they reach
 * HostApp or the logging services. Coordination models, versions and changed objects define value
 * equality over their fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using Autodesk.LightboxDB;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using Autodesk.LightboxDB.Analytics;
using AddInJournalClient;
using Autodesk.LightboxDB.Analytics.Logging;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;

namespace Autodesk.LightboxUI.ChangesReview
{
    public class JSChangesReviewInteropData
    {
        [JsonProperty(PropertyName = "CoordinationModels")]
        public List<JSCoordinationModel> CoordinationModels { get; set; }
    }

    public class JSCoordinationModel : IEquatable<JSCoordinationModel>
    {
        [JsonProperty(PropertyName = "DataSource")]
        public string DataSource { get; set; }

        [JsonProperty(PropertyName = "ProjectId")]
        public string ProjectId { get; set; }

        [JsonProperty(PropertyName = "ProjectRegion")]
        public string ProjectRegion { get; set; }

        [JsonProperty(PropertyName = "ItemId")]
        public string ItemId { get; set; }

        [JsonProperty(PropertyName = "ModelPath")]
        public string ModelPath { get; set; }

        [JsonProperty(PropertyName = "ModelViewUrl")]
        public string ModelViewUrl { get; set; }

        [JsonProperty(PropertyName = "ModelName")]
        public string ModelName { get; set; }
        
        /// <summary>
        /// This property is serialized as ViewName rather than by its own name, so page script
        /// reads and writes ViewName.
        /// </summary>
        [JsonProperty(PropertyName = "ViewName")]
        public string ModelViewName { get; set; }
        
        [JsonProperty(PropertyName = "Versions")]
        public List<JSVersion> Versions { get; set; }
        
        [JsonProperty(PropertyName = "Error")]
        public string Error { get; set; }
        
        /// <summary>
        /// These internal flags have no JsonProperty attribute, so Json.NET leaves them out of the
        /// JSON sent to the page, but they still take part in Equals.
        /// </summary>
        internal bool TypeLoaded { get; set; } = true;
        internal bool IsCloudModel { get; set; } = true;

        /// <summary>
        /// Checks the reference shortcut first, then the exact runtime type, then every field in
        /// turn. Strings are compared ordinally and case-sensitively, and a null matches only
        /// another null.
        /// </summary>
        public bool Equals(JSCoordinationModel other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (GetType() != other.GetType())
            {
                return false;
            }

            if (IsCloudModel != other.IsCloudModel)
            {
                return false;
            }

            if(DataSource != null)
            {
                if (!DataSource.Equals(other.DataSource)) return false;
            }
            else if(other.DataSource != null)
                return false;

            if (ProjectId != null)
            {
                if (!ProjectId.Equals(other.ProjectId)) return false;
            }
            else if (other.ProjectId != null)
                return false;

            if (ProjectRegion != null)
            {
                if (!ProjectRegion.Equals(other.ProjectRegion)) return false;
            }
            else if (other.ProjectRegion != null)
                return false;

            if (ItemId != null)
            {
                if (!ItemId.Equals(other.ItemId)) return false;
            }
            else if (other.ItemId != null)
                return false;

            if (ModelPath != null)
            {
                if (!ModelPath.Equals(other.ModelPath)) return false;
            }
            else if (other.ModelPath != null)
                return false;

            if (ModelViewUrl != null)
            {
                if (!ModelViewUrl.Equals(other.ModelViewUrl)) return false;
            }
            else if (other.ModelViewUrl != null)
                return false;

            if (ModelName != null)
            {
                if (!ModelName.Equals(other.ModelName)) return false;
            }
            else if (other.ModelName != null)
                return false;

            if (ModelViewName != null)
            {
                if (!ModelViewName.Equals(other.ModelViewName)) return false;
            }
            else if (other.ModelViewName != null)
                return false;

            // Versions are compared element by element through JSVersion.Equals. Unlike the string
            // fields, a null list on either side makes two distinct instances unequal. For
            // example, two otherwise identical models with empty lists are equal, but with null
            // lists they are not.
            if(Versions != null && other.Versions != null && Versions.Count == other.Versions.Count)
            {
                if (!Versions.SequenceEqual(other.Versions)) return false;
            }
            else return false;

            if (Error != null)
            {
                if (!Error.Equals(other.Error)) return false;
            }
            else if (other.Error != null)
                return false;

            if (TypeLoaded != other.TypeLoaded)
                return false;

            return true;
        }
    }

    public class JSVersion : IEquatable<JSVersion>
    {
        [JsonProperty(PropertyName = "VersionIndex")]
        public Int32 VersionIndex { get; set; }

        [JsonProperty(PropertyName = "VersionLabel")]
        public String VersionLabel { get; set; }

        [JsonProperty(PropertyName = "Date")]
        public String Date { get; set; }

        /// <summary>
        /// Follows the same pattern as the model: the index first, then label and date as exact
        /// strings, with null matching only null.
        /// </summary>
        public bool Equals(JSVersion other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (GetType() != other.GetType())
            {
                return false;
            }

            if (!VersionIndex.Equals(other.VersionIndex)) return false;

            if (VersionLabel != null)
            {
                if (!VersionLabel.Equals(other.VersionLabel)) return false;
            }
            else if (other.VersionLabel != null)
                return false;

            if (Date != null)
            {
                if (!Date.Equals(other.Date)) return false;
            }
            else if (other.Date != null)
                return false;

            return true;
        }
    }

    /// <summary>
    /// Holds the result of comparing one item between a reference and a previous version. Changes
    /// carries the counts and id lists, and ChangedElements carries the element tree.
    /// </summary>
    public class JSModelChangesBetweenVersions
    {
        [JsonProperty(PropertyName = "DataSource")]
        public string DataSource { get; set; }

        [JsonProperty(PropertyName = "ProjectId")]
        public string ProjectId { get; set; }

        [JsonProperty(PropertyName = "ItemId")]
        public string ItemId { get; set; }

        [JsonProperty(PropertyName = "ReferenceVersion")]
        public JSVersion ReferenceVersion { get; set; }

        [JsonProperty(PropertyName = "PreviousVersion")]
        public JSVersion PreviousVersion { get; set; }

        [JsonProperty(PropertyName = "Error")]
        public string Error { get; set; }
        
        [JsonProperty(PropertyName = "Changes")]
        public JSChanges Changes { get; set; }

        [JsonProperty(PropertyName = "ChangedElements")]
        public List<JSChangedObjectsHierarchy> ChangedElements { get; set; }
    }

    public class JSModelVersions
    {
        [JsonProperty(PropertyName = "DataSource")]
        public string DataSource { get; set; }
        
        [JsonProperty(PropertyName = "ReferenceVersion")]
        public JSVersion ReferenceVersion { get; set; }

        [JsonProperty(PropertyName = "PreviousVersion")]
        public JSVersion PreviousVersion { get; set; }
    }

    public class JSChanges
    {
        [JsonProperty(PropertyName = "AddedElements")]
        public int AddedElements { get; set; }

        [JsonProperty(PropertyName = "ModifiedElements")]
        public int ModifiedElements { get; set; }

        [JsonProperty(PropertyName = "DeletedElements")]
        public int DeletedElements { get; set; }

        /// <summary>
        /// The id lists start empty rather than null, so a payload that omits them still yields
        /// usable lists.
        /// </summary>
        [JsonProperty(PropertyName = "AddedObjectIds")]
        public List<String> AddedObjectIds { get; set; } = new List<string>();

        [JsonProperty(PropertyName = "ModifiedObjectIds")]
        public List<String> ModifiedObjectIds { get; set; } = new List<string>();

        [JsonProperty(PropertyName = "DeletedObjectIds")]
        public List<String> DeletedObjectIds { get; set; } = new List<string>();
    }

    public class JSChangesSummaryVisibilityChange
    {
        [JsonProperty(PropertyName = "CurrentChange")]
        public String CurrentChange { get; set; }
        
        [JsonProperty(PropertyName = "AddedOn")]
        public Boolean AddedOn { get; set; }
        
        [JsonProperty(PropertyName = "ModifiedOn")]
        public Boolean ModifiedOn { get; set; }
        
        [JsonProperty(PropertyName = "DeletedOn")]
        public Boolean DeletedOn { get; set; }
    }

    /// <summary>
    /// Each node's Objects holds its children, so changed elements form a tree of any depth.
    /// </summary>
    public class JSChangedObjectsHierarchy
    {
        [JsonProperty(PropertyName = "InternalId")]
        public string InternalId { get; set; }
        
        [JsonProperty(PropertyName = "ExternalId")]
        public string ExternalId { get; set; }
        
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
        
        [JsonProperty(PropertyName = "ChangeType")]
        public string ChangeType { get; set; }
        
        [JsonProperty(PropertyName = "Objects")]
        public List<JSChangedObjectsHierarchy> Objects { get; set; }
    }

    public class JSTreeItemData
    {
        [JsonProperty(PropertyName = "ItemId")]
        public string ItemId { get; set; }
        [JsonProperty(PropertyName = "Objects")]
        public List<JSChangedObject> Objects { get; set; }
    }

    public class JSChangedObject
    {
        [JsonProperty(PropertyName = "ExternalId")]
        public string ExternalId { get; set; }
        [JsonProperty(PropertyName = "ChangeType")]
        public string ChangeType { get; set; }

        /// <summary>
        /// Equality and the hash both use the (ExternalId, ChangeType) tuple, so the two stay
        /// consistent and these objects can serve as set or dictionary keys. A null field matches
        /// only null, and Equals(object) returns false for anything that is not a JSChangedObject.
        /// </summary>
        public bool Equals(JSChangedObject other)
        {
            if (other == null) return false;

            return (ExternalId, ChangeType).Equals((other.ExternalId, other.ChangeType));
        }

        // Override Equals(object)
        public override bool Equals(object obj)
        {
            return Equals(obj as JSChangedObject);
        }

        public override int GetHashCode()
        {
            return (ExternalId, ChangeType).GetHashCode();
        }
    }

    public class JSADPWaypoint
    {
        [JsonProperty(PropertyName = "Waypoint")]
        public string Waypoint { get; set; }
        [JsonProperty(PropertyName = "Attributes")]
        public List<JSADPAttribute> Attributes { get; set; }
    }

    public class JSADPAttribute
    {
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "Value")]
        public string Value { get; set; }
    }
    
    public partial class ChangesReviewPanePage : Page, IDockablePaneProvider
    {
        /// <summary>
        /// This stays null if the constructor's setup fails, which is why every forwarding method
        /// checks it first.
        /// </summary>
        ChangesReviewBrowserInterop HostApp { get; set; }

        string _language = "en";
        /// <summary>
        /// The counter is static, so it is shared by all page instances. Each JournalAsyncEvent
        /// call increments it, and the first call brings it to 0.
        /// </summary>
        static private int _taskNum = -1;

        public ChangesReviewPanePage(LanguageType language)
        {
            InitializeComponent();

            try
            {
                // All setup sits inside one try block. Any failure is only written to the console,
                // which can leave the page without an address, a language or HostApp.
                LightboxDB.ConfigurationHelper.Instance.Initialize();
                
                InitializeWebPageAddress();

                browser.FrameLoaded += OnFrameLoaded;

                // A language missing from the supported table keeps the default "en".
                if (LightboxDB.ConfigurationHelper.SupportedLanguages.ContainsKey(language))
                {
                    _language = LightboxDB.ConfigurationHelper.SupportedLanguages[language];
                }

                // Dark is used whenever the current theme cannot be read.
                Autodesk.Revit.UI.UITheme currentTheme = UITheme.Dark;
                try
                {
                    currentTheme = UIThemeManager.CurrentTheme;
                }
                catch (Exception)
                {
                    // do not fail because theme could not be obtained!
                }

                HostApp = new ChangesReviewBrowserInterop(this.browser, _language, currentTheme);

                // The same object the page script talks to is registered as an observer, so events
                // dispatched elsewhere reach it.
                EventDispatcher.Instance.AddObserver(HostApp);

                // Each time the browser asks for host objects, HostApp is exposed to page script
                // under the name "HostApp".
                this.browser.RegisterHostObjects += delegate (object sender, RegisterHostObjectsEventArgs e)
                {
                    e.RegisterHostObject("HostApp", HostApp);
                };

                // This is a static switch on the browser control class, taken from a Revit debug
                // mode flag.
                WebBrowserControl.EnableDevTools = Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("EnableDebugToolsInWebBrowserControl");
            }
            catch (Exception ex)
            {
                Console.WriteLine("ModelChangesBrowserUI :" + ex.Message);
            }
        }

        ~ChangesReviewPanePage()
        {
        }

        internal void SetInteropController(ChangesReviewController controller)
        { 
            if(HostApp !=  null)
            {
                HostApp.Controller = controller;
            }
        }

        public string GetLanguage() { return _language; }
        /// <summary>
        /// Revit calls this when the pane is registered. The pane docks on the left, is at least
        /// 300 wide, and stays hidden until it is shown explicitly.
        /// </summary>
        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = this;
            data.InitialState = new DockablePaneState();
            data.InitialState.DockPosition = DockPosition.Left;
            data.InitialState.MinimumWidth = 300;
            data.VisibleByDefault = false;
        }

        /// <summary>
        /// The theme is read on the calling thread, and only the HostApp update is queued onto the
        /// dispatcher. If reading the theme throws, nothing is queued.
        /// </summary>
        public void UpdateTheme()
        {
            Autodesk.Revit.UI.UITheme currentTheme = UITheme.Dark;
            try
            {
                currentTheme = UIThemeManager.CurrentTheme;
                if (HostApp != null)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.HostApp.UpdateTheme(currentTheme);
                    }));
                }
            }
            catch (Exception)
            {
                // do not fail because theme could not be obtained!
            }
        }

        public void UpdateCoordinationModelsData(List<JSCoordinationModel> cms, JSModelVersions ctx)
        {
            if (HostApp != null)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.HostApp.AllCoordinationModelsUpdatedCallback(cms, ctx);
                }));
            }
        }

        /// <summary>
        /// HostApp's data is updated on the caller's thread before the page callback is queued, so
        /// the stored data already holds the change when the callback runs. The delete variant
        /// below keeps the same order.
        /// </summary>
        public void UpdateCoordinationModelsDataAddedOrUpdated(Dictionary<string, JSCoordinationModel> data)
        {
            if (HostApp != null)
            {
                HostApp.AddedOrUpdatedData(data);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.HostApp.CoordinationModelsAddedOrUpdatedCallback(data);
                }));
            }
        }

        public void UpdateCoordinationModelsDataDeleted(List<string> data)
        {
            if (HostApp != null)
            {
                HostApp.DeletedData(data);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.HostApp.CoordinationModelsDeletedCallback(data);
                }));
            }
        }

        public void ShowLoading(bool show)
        {
            if (HostApp != null)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.HostApp.ShowLoadingCallback(show);
                }));
            }
        }
        
        /// <summary>
        /// The event is journaled on the UI thread with a task number appended, for example
        /// "Changes Review: X;  task = 0" for the first call.
        /// </summary>
        public void JournalAsyncEvent(string eventStr)
        {
            ++_taskNum;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                string eventWithOrdinal = String.Format("Changes Review: {0};  task = {1}", eventStr, _taskNum);
                JournalWriter.WriteAsyncEvent(eventWithOrdinal, () => { }, -1);
            }));

        }

        internal void Instrument(string waypoint, Dictionary<string, string> attributes)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                LightboxADPAnalytics.Instance.CollectADPData(waypoint, attributes, true);
            }));
        }
        
        /// <summary>
        /// The script returns the outerHTML of the element with id root. If that element is
        /// missing, the error is caught inside the script and an empty string comes back.
        /// </summary>
        internal async Task<string> GetHtmlSourceAsync()
        {
            string script = "(function(){let html='';try{";
            var command = "html = document.getElementById('root').outerHTML;";
            script = script + command;
            script = script + "}catch(err){};return html;})();";
            string resultHtmlSource = await browser.ExecuteJavascript(script);
            
            // Under Awesomium the result comes back quoted and escaped. It is unescaped, then its
            // first and last characters are dropped, so a quoted "<div></div>" becomes
            // <div></div>. Results of length 0 or 1 are kept after unescaping.
            if(resultHtmlSource != null && WebBrowserControl.Implementation == BrowserImplementation.Awesomium)
            {   // remove html start/end quotes
                resultHtmlSource = Regex.Unescape(resultHtmlSource);
                if (resultHtmlSource.Length > 1)
                {
                    resultHtmlSource = resultHtmlSource.Remove(0, 1);
                    resultHtmlSource = resultHtmlSource.Remove(resultHtmlSource.Length - 1, 1);
                }
            }
            
            // This method never returns null; a null script result becomes an empty string.
            return resultHtmlSource == null ? String.Empty : resultHtmlSource;
        }

        private void OnFrameLoaded(object sender, FrameLoadedEventArgs e)
        {
            // Only the main frame gets the listener, which cancels the default action of
            // middle-button (button 1) auxclick events.
            if (!e.IsMainFrame) return;

            browser.ExecuteJavascript(@"
            document.addEventListener('auxclick', function(e) {
               if (e.button === 1)
                  e.preventDefault();
            }, false);
         ");
        }

        /// <summary>
        /// The address is resolved again on the UI thread, using the current configuration and beta
        /// flag.
        /// </summary>
        public void RefreshPage()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                InitializeWebPageAddress();
            }));
        }

        private void InitializeWebPageAddress()
        {
            // A Revit debug mode flag selects the beta variant of the web component.
            var isBeta = Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("WebUI_CMChanges_Beta");
            var page = new WebUI.CMChangesWebComponent(new WebUI.CMChangesConfigurationProvider(), isBeta);
            browser.Address = page.GetUri();
        }
    }
}
