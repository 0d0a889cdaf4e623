using Newtonsoft.Json;
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using System.Collections.Generic;
using Autodesk.UI.Windows;

namespace ProjectBrowser
{
    /// <summary>
    /// Serialized as JSON and posted to the page. Which fields matter depends on EventType; the
    /// others keep their default values.
    /// </summary>
    public class EventData
    {
        [JsonProperty("EventType")]
        public string EventType { get; set; }
        [JsonProperty("IsViewChange")]
        public bool IsViewChange { get; set; }
        [JsonProperty("IsFocus")]
        public bool IsFocus { get; set; }

        // (0: Light, 1: Dark)
        [JsonProperty("Theme")]
        public int Theme { get; set; }
    }

    /// <summary>
    /// Exposed to COM so the embedded page can call its public lower-case methods directly.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class DataTransmitter : IEventObserver
    {
        private WebBrowserControl m_browser;
        /// <summary>
        /// These caches hold the last JSON pushed by the host. The page pulls them through the
        /// getters after it is notified, and they start out empty.
        /// </summary>
        private string m_BrowseritemDataCache = "";
        private string m_BrowserTreeStatusCache = "";
        private string m_TabInfoCache = "";

        // Unique identifier for observer registration
        public Guid Id { get; } = Guid.NewGuid();

        #region
        // UIF command id of CONTEXT-PROJECTBROWSER-POP
        public static int ID_PROJECTBROWSER_CONTEXT_MENU_POP = 56543;
        // UIF command id of ID_COPY
        private static int ID_COPY = 57634;
        // UIF command id of ID_PASTE
        private static int ID_PASTE = 33529;
        // UIF command id of ID_DELETE
        private static int ID_DELETE = 33246;
        // UIF command id of ID_UNDO
        private static int ID_UNDO = 57643;
        // UIF command id of ID_REDO
        private static int ID_REDO = 57644;
        // UIF command id of ID_RENAME
        private static int ID_RENAME = 33247;

        /// <summary>
        /// PostMessage is asynchronous, so the command runs later on the host's message loop, not
        /// inside the page callback.
        /// </summary>
        private void PostMessageToMainWindow(int iCmd)
        {
            HandleOnMainThread(() => {
                Win32Api.PostMessage(Application.UIApp.getUIApplication().MainWindowHandle,
                  Win32Api.WM_COMMAND, new IntPtr(iCmd), IntPtr.Zero);
            });
        }

        /// <summary>
        /// Keys are compared without regard to case. Copy, paste, undo and redo need Ctrl, while
        /// context menu, delete and F2 fire without it. Any other key is ignored.
        /// </summary>
        public void handleShortCut(string key, bool ctrlPressed)
        {
            switch (key.ToLower())
            {
                case "contextmenu":
                    PostMessageToMainWindow(ID_PROJECTBROWSER_CONTEXT_MENU_POP);
                    break;
                case "c":
                    if (ctrlPressed)
                        PostMessageToMainWindow(ID_COPY);
                    break;
                case "v":
                    if (ctrlPressed)
                        PostMessageToMainWindow(ID_PASTE);
                    break;
                case "z":
                    if (ctrlPressed)
                        PostMessageToMainWindow(ID_UNDO);
                    break;
                case "y":
                    if (ctrlPressed)
                        PostMessageToMainWindow(ID_REDO);
                    break;
                case "delete":
                    PostMessageToMainWindow(ID_DELETE);
                    break;
                case "f2":
                    PostMessageToMainWindow(ID_RENAME);
                    break;
            }
        }
        #endregion

        public void SetBrowser(WebBrowserControl browser)
        {
            m_browser = browser;
        }

        /// <summary>
        /// Dropped when there are no parameters or the browser is not set yet, so events raised
        /// before SetBrowser are lost. The cached data is then only refreshed by the next event.
        /// </summary>
        public void HandleEvent(params object[] parameters)
        {
            if (parameters.GetLength(0) == 0)
            {
                return;
            }

            if (m_browser == null)
            {
                return; // m_browser haven't been given a value yet.
            }

            var result = new EventData();
            result.EventType = parameters[0].ToString();

            switch (result.EventType)
            {
                case "ProjectBrowserChanged":
                    // The first element is event type, the second element is the web tree data, the third element 
                    // is the tree status data, the fourth element is viewDocChange and the fifth is tab data.
                    // The tree data is cached here. The web tree data will not change if viewDocChange is false.
                    m_BrowseritemDataCache = parameters[1].ToString();
                    // Positional layout: [1] tree, [2] status, [3] view/doc change flag, [4] tabs.
                    // Fewer elements throw IndexOutOfRange.
                    m_BrowserTreeStatusCache = parameters[2].ToString();
                    m_TabInfoCache = parameters[4].ToString();
                    result.IsViewChange = Convert.ToBoolean(parameters[3]);
                    break;
                case "FocusChanged":
                    // the second element is the event dispatched
                    result.IsFocus = Convert.ToBoolean(parameters[1]);
                    break;
                case "ThemeChanged":
                    // the second element is the event dispatched
                    result.Theme = Convert.ToInt16(parameters[1]);
                    break;
                case "StatusChanged":
                    // The first element is event type, the second element is the tree status data,
                    //        and the third element is the tab data.
                    m_BrowserTreeStatusCache = parameters[1].ToString();
                    m_TabInfoCache = parameters[2].ToString();
                    break;
            }

            // Only the event type and flags go over the message. The page then fetches the bulky
            // tree, status and tab JSON through the getters.
            string json = JsonConvert.SerializeObject(result);
            m_browser.PostWebMessage(json);
        }

        // Called from JavaScript
        public string getAllTreeItemData()
        {
            return m_BrowseritemDataCache;
        }

        // Called from JavaScript
        public string getTreeStatusData()
        {
            return m_BrowserTreeStatusCache;
        }

        // Called from JavaScript
        public string getTabInfo()
        {
            return m_TabInfoCache;
        }

        /// <summary>
        /// Helper method to ensure calls to Revit API happen on the main thread.
        /// </summary>
        private void HandleOnMainThread(Action action)
        {
            // Work is queued on the browser's dispatcher thread. If there is no browser, the
            // action is silently dropped.
            if (m_browser != null)
                m_browser.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, action);
        }

        // Called from JavaScript
        public void setJavaScriptCallback(object o)
        {
        }

        // Called from JavaScript
        public void handleDropItem(int dropItemIndex)
        {
            HandleOnMainThread(() => { ProjectBrowserDataProvider.DropTreeItem(dropItemIndex); });
        }

        /// <summary>
        /// Called from JavaScript
        /// </summary>
        public void handleBeginDragItem()
        {
            HandleOnMainThread(() => { ProjectBrowserDataProvider.BeginDragTreeItem(); });
        }

        public bool isValidDocument(Document document)
        {
            if (document == null)
            {
                return false;
            }

            return document.IsValidObject;
        }

        public Document getDocument()
        {
            UIDocument activeUIDoc = Application.UIApp.getUIApplication().ActiveUIDocument;
            if (activeUIDoc == null)
            {
                return null;
            }

            return activeUIDoc.Document;
        }

        // Called from JavaScript
        // Dispatch double click node event 
        public void onDoubleClick(int index)
        {
            // The document is captured on the calling thread. Inside the queued action it is
            // checked again because it may have closed in the meantime.
            Document localDoc = getDocument();

            HandleOnMainThread(() =>
            {
                if (!isValidDocument(localDoc))
                {
                    return;
                }

                ProjectBrowserDataProvider.OnDoubleClick(localDoc, index);
            });
        }

        // Called from JavaScript
        // Start a F2 rename process
        public void rename()
        {
            var dblClick = DoubleClickOptions.GetDoubleClickOptions();
            // F2 rename only proceeds when the user's double-click option for the browser is set
            // to rename in place.
            if (dblClick.GetAction(DoubleClickTarget.ProjectBrowser) != DoubleClickAction.RenameInPlace)
            {
                return;
            }

            HandleOnMainThread(() => { ProjectBrowserDataProvider.Rename(); });
        }

        // Called from JavaScript
        public void endLabelEdit(int index, string newLabel)
        {
            Document localDoc = getDocument();
            HandleOnMainThread(() =>
            {
                if (!isValidDocument(localDoc) || newLabel == null)
                {
                    return;
                }

                ProjectBrowserDataProvider.EndLabelEdit(localDoc, index, newLabel);
            });
        }

        // Called from JavaScript
        public void selectBrowserItems(string selectedItems)
        {
            // Deserialized on the calling thread, so malformed JSON throws here before anything is
            // queued.
            IList<int> m_selectedItems = JsonConvert.DeserializeObject<IList<int>>(selectedItems);

            HandleOnMainThread(() => { ProjectBrowserDataProvider.SelectBrowserItems(m_selectedItems); });
        }

        public void expandInSearch(string expandIndexs)
        {
            IList<int> m_expandedItemsInSearch = JsonConvert.DeserializeObject<IList<int>>(expandIndexs);

            Document localDoc = getDocument();
            HandleOnMainThread(() =>
            {
                if (!isValidDocument(localDoc))
                {
                    return;
                }

                ProjectBrowserDataProvider.ExpandInSearch(localDoc, m_expandedItemsInSearch);
            });
        }

        // Called from JavaScript
        public void expandOrCollapse(string expandIndexs, bool expand)
        {
            IList<int> m_expandedItemOrCollapse = JsonConvert.DeserializeObject<IList<int>>(expandIndexs);

            Document localDoc = getDocument();
            HandleOnMainThread(() => 
            {
                if (!isValidDocument(localDoc))
                {
                    return;
                }

                ProjectBrowserDataProvider.ExpandOrCollapse(localDoc, m_expandedItemOrCollapse, expand);
            });
        }

        // Called from JavaScript
        public void onContextMenu(bool isInSearchMode)
        {
            Document localDoc = getDocument();
            HandleOnMainThread(() =>
            {
                if (!isValidDocument(localDoc))
                {
                    return;
                }

                ProjectBrowserDataProvider.CreateContextMenu(localDoc, isInSearchMode);
            });
        }

        // Called from JavaScript
        // Try to update project browser first visible item of current document and tab type
        public void setFirstVisibleItemIndex(int index, int webTabType = 0)
        {
            Document localDoc = getDocument();

            HandleOnMainThread(() =>
            {
                ProjectBrowserTabType tabType = (ProjectBrowserTabType)webTabType;

                // Casting an int to an enum never fails, so IsDefined is what rejects tab numbers
                // the enum does not know.
                if (Enum.IsDefined(typeof(ProjectBrowserTabType), tabType) &&
                isValidDocument(localDoc))
                {
                    ProjectBrowserTabInfo.GetProjectBrowserTabInfo(localDoc).SetFirstVisibleItemIndex(localDoc, index, tabType);
                }
            });
        }

        // Called from JavaScript
        // Submitted when the search string is complete to update the search data for business-directed analytics; this needs to be a public
        // method so it can be invoked through the embedded web browser.
        public void collectSearchData(string searchString)
        {
            ProjectBrowserAdpAnalytics.Instance.CollectSearchData(searchString);
        }

        // Called from JavaScript
        public void setActiveTabType(int webTabType)
        {
            Document localDoc = getDocument();

            HandleOnMainThread(() => 
            { 
                ProjectBrowserDataProvider.SetActiveTab(localDoc, webTabType);
            });
        }

        // Called from JavaScript
        // Get current theme (0: Light, 1: Dark)
        public int getCurrentTheme()
        {
            // Dark is the fallback if the theme lookup throws an ApplicationException. For
            // example, a failed lookup returns 1.
            UITheme uiTheme = UITheme.Dark;
            try
            {
                uiTheme = UIThemeManager.CurrentTheme;
            }
            catch (Autodesk.Revit.Exceptions.ApplicationException e)
            {
                UIFrameworkServices.JournalService.outputComment("Failed to GetCurrentTheme: " + e.Message);
            }

            return (int)uiTheme;
        }

        public String getLanguage()
        {
            return Application.Language;
        }

        public bool isTabEnabled()
        {
            return ProjectBrowserDataProvider.IsTabEnable();
        }

        private const string projectBrowserComponentName = "Rvt.WebProjectBrowser";
        private const string projectBrowserComponentType = "waypoint";
        // Write to Revit journal
        public void writeJournalComments(string key, string value)
        {
            var uiControlledApplication = Application.UIApp;
            // Analytics are sent under an add-in id built from this instance's Id, which is random
            // for each session.
            AddInId addInId = new AddInId(this.Id);
            // Empty keys or values are skipped and nothing is sent.
            if(uiControlledApplication.ControlledApplication == null || addInId == null ||
                string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
                {
                    return;
                }

            try
            {
                var core = new Autodesk.ADPDesktopSDK.Facets.Core
                {
                    Scope = Autodesk.ADPDesktopSDK.Facets.Core.ScopeEnum.apsWebBrowser,//"WebBrowsing"
                    Type = Autodesk.ADPDesktopSDK.Facets.Core.TypeEnum.aptInteraction, //"Interaction"
                };
                var component = core.Facet<Autodesk.ADPDesktopSDK.Facets.Component>();
                component.ComponentName = projectBrowserComponentName;
                component.ComponentType = projectBrowserComponentType;
                component.SetComponentAttribute(key, value);
                uiControlledApplication.ControlledApplication.SendAdpData(addInId, core);
            }
            catch (Exception e)
            {
                uiControlledApplication.ControlledApplication.WriteJournalComment(string.Format("Collect Project Browser ADP analytical data failed: {0}", e.Message), true);
            }
        }
    }
}
