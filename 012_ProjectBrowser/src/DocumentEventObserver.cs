using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System.Collections.Generic;
using System.Linq;

namespace ProjectBrowser
{
    public sealed class DocumentEventObserver
    {
        private readonly IEventDispatcher eventDispatcher;

        public DocumentEventObserver(IEventDispatcher eventDispatcher)
        {
            this.eventDispatcher = eventDispatcher;
        }

        /// <summary>
        ///  Register the View/Doc Events and DockableFrameVisibility/Focus Events handlers
        /// </summary>
        /// <param name="uiApplication">The Revit UIControllerApplication</param>
        public void RegisterEventHandlers(UIControlledApplication uiApplication)
        {
            if (uiApplication != null)
            {
                uiApplication.ViewActivated += ViewActivated;
                uiApplication.DockableFrameFocusChanged += DockableFrameFocusChanged;
            }

            // uiApplication is dereferenced here even when it is null.
            ControlledApplication application = uiApplication.ControlledApplication;
            if (application != null)
            {
                application.DocumentSavedAs += DocumentSavedAs;
                application.ProjectBrowserDataChanged += ProjectBrowserDataChanged;
            }
        }

        /// <summary>
        /// Uinregister the View/Doc Events and DockableFrameVisibility/Focus Events handlers
        /// </summary>
        /// <param name="uiApplication">The Revit UIControllerApplication</param>
        public void UnRegisterEventHandlers(UIControlledApplication uiApplication)
        {
            if (uiApplication != null)
            {
                uiApplication.ViewActivated -= ViewActivated;
                uiApplication.DockableFrameFocusChanged -= DockableFrameFocusChanged;
                uiApplication.ControlledApplication.DocumentSavedAs -= DocumentSavedAs;
                uiApplication.ControlledApplication.ProjectBrowserDataChanged -= ProjectBrowserDataChanged;
            }
        }

        /// <summary>
        /// Get all the info of Project Browser tree nodes, of a document
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns>Tree nodes data</returns>
        private string GetAllBrowserItemData(Document document)
        {
            var browserData = ProjectBrowserDataProvider.GetAllBrowserItems(document);

            // The first node is root node we ignore
            var treeItemsData = new List<TreeItemData>();
            // Starts at 1 to skip the root node. An empty or root-only list yields "[]".
            for (int i = 1; i < browserData.Count; ++i)
            {
                var treeItemData = new TreeItemData();
                treeItemData.TreeItemTitle = browserData[i].GetName();
                treeItemData.TreeItemId = browserData[i].GetIndex();
                treeItemData.TreeItemType = browserData[i].GetItemType();
                treeItemData.ParentOrOtherData = browserData[i].GetParentIndex();
                treeItemData.StateImageIdx = browserData[i].GetStateImgIndex(document);
                treeItemData.TypeForImage = browserData[i].GetTypeForImage(document);
                // Add this data field to avoid error trigger by B1 call.
                treeItemData.CanExpandByDoubleClick = browserData[i].CanExpandByDoubleClick();

                var isEdited = browserData[i].IsEdited(document);
                treeItemData.isEdited = isEdited;

                treeItemsData.Add(treeItemData);
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(treeItemsData);
        }

        /// <summary>
        /// Get the Project Browser tree status of a document
        /// </summary>
        /// <param name="document">The document</param>
        /// <param name="shouldScroll">Whether should scroll to specific position</param>
        /// <returns>Project Browser tree status</returns>
        private string GetBrowserItemTreeStatus(Document document, bool shouldScroll)
        {
            var treeStatus = new TreeStatus();
            treeStatus.selections = new List<int>(ProjectBrowserDataProvider.GetAllSelectedItemsIndex(document));
            treeStatus.ActiveItems = new List<int>(ProjectBrowserDataProvider.GetAllActiveItemsIndex(document));
            treeStatus.ExpandedItems = new List<int>(ProjectBrowserDataProvider.GetAllExpandedItemsIndex(document));
            treeStatus.ExpandedItemsInSearch = new List<int>(ProjectBrowserDataProvider.GetAllExpandedItemsIndexInSearch(document));
            treeStatus.ShouldScroll = shouldScroll;
            var tabInfo = ProjectBrowserTabInfo.GetProjectBrowserTabInfo(document);
            var tabType = tabInfo.ActiveTabType;
            // GetFirstVisibleItemIndex will lead to errror B1 at the first time is called, so use ShouldScroll flag 
            treeStatus.FirstVisibleIndex = shouldScroll ? tabInfo.GetFirstVisibleItemIndex(document, tabType) : -1;

            return Newtonsoft.Json.JsonConvert.SerializeObject(treeStatus);
        }

        /// <summary>
        /// Get the Project Browser tab info
        /// </summary>
        /// <param name="doc">The document</param>
        /// <returns>Project Browser tab info</returns>
        private string GetTabInfo(Document doc)
        {
            // When tabs are disabled an empty string is sent, and the page reads it as "no tab
            // data".
            if (!ProjectBrowserDataProvider.IsTabEnable())
            {
                return string.Empty;
            }

            // Get tab info regardless of needRedraw
            var tabInfo = new TabInfo();
            var projectBrowserTabInfo = ProjectBrowserTabInfo.GetProjectBrowserTabInfo(doc);
            tabInfo.ActiveTabType = (int)projectBrowserTabInfo.ActiveTabType;
            tabInfo.VisibleTabTypes = projectBrowserTabInfo.GetVisibleTabTypes(doc).Select(visType => (int)visType).ToList();
            // FirstVisIndexes lines up with VisibleTabTypes position by position. For example,
            // types [0,2] give indexes [a,c].
            tabInfo.FirstVisIndexes = projectBrowserTabInfo.GetVisibleTabTypes(doc).Select(tabType => projectBrowserTabInfo.GetFirstVisibleItemIndex(doc, tabType)).ToList();

            return Newtonsoft.Json.JsonConvert.SerializeObject(tabInfo);
        }

        private void getBrowserDataToDispatch(Document doc, bool shouldScroll, bool isViewDocChange)
        {
            // Whether the Add-in Project Browser need refresh tree data.
            if (!ProjectBrowserDataProvider.IsAddinPBEnable())
            {
                return;
            }

            //Revit has ">100" optimizations which block Revit PB data refresh if user operations does not cause data change.
            //The app's flag tells us if data is cleaned with wide reason.
            if (!ProjectBrowserDataProvider.ShouldRefreshProjectBrowser() && !isViewDocChange)
            {
                return;
            }

            // Reupdate browser data if the browser data is dirty.
            if (ProjectBrowserDataProvider.UpdateBrowserData(doc))
            {
                eventDispatcher?.DispatchEvent(
                    EventConstants.dataChanged,
                    GetAllBrowserItemData(doc),
                    GetBrowserItemTreeStatus(doc, shouldScroll),
                    isViewDocChange,
                    GetTabInfo(doc));
            }
        }

        private void ViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
        {
            // Skip if doc open/close/first load or the add-in PB is disabled.
            if (!ProjectBrowserDataProvider.IsAddinPBEnable())
            {
                return;
            }

            View currentView = e.CurrentActiveView;
            if (currentView == null)
            {
                return;
            }

            View previousView = e.PreviousActiveView;
            Document previousDoc = previousView?.Document;

            //Update the web tree only when the view is changed to another document.
            //If the previous view and next view belongs to the same document, just let DocumentChanged handler deal with the changes.
            if (!currentView.Document.Equals(previousDoc))
            {
                getBrowserDataToDispatch(currentView.Document, true, true);
            }
        }

        private void DockableFrameFocusChanged(object sender, DockableFrameFocusChangedEventArgs e)
        {
            // Skip if doc open/close/first load or the add-in PB is disabled.
            if (!ProjectBrowserDataProvider.IsAddinPBEnable())
            {
                return;
            }

            eventDispatcher?.DispatchEvent(EventConstants.focusChanged, e.FocusGained);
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

        ///<summary>
        /// Is called when a document is saved as.
        /// Dispatch docSavedAs event 
        ///</summary>
        private void DocumentSavedAs(object sender, DocumentSavedAsEventArgs e)
        {
            // Skip if doc open/close/first load or the add-in PB is disabled.
            if (!ProjectBrowserDataProvider.IsAddinPBEnable())
            {
                return;
            }

            eventDispatcher?.DispatchEvent(EventConstants.docSavedAs);
        }

        /// <summary>
        /// Post the tree data, tree status and tab data to project browser web.
        /// </summary>
        /// <remarks>
        /// Called when Revit's PB data is changed which includes active view change, doc change, 
        /// tree status change. Don't let it be called if the change is casued by web operation,
        /// or it will generate circular calling logic leading to infinite refreshing. 
        /// </remarks>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Autodesk.Revit.DB.Events.ProjectBrowserDataChangedEventArgs"/> instance containing the event data.</param>
        private void ProjectBrowserDataChanged(object sender, Autodesk.Revit.DB.Events.ProjectBrowserDataChangedEventArgs e)
        {
            // Skip if doc open/close/first load, the add-in PB is disabled or ProjectBrowser is not visible.
            if (!ProjectBrowserDataProvider.IsAddinPBEnable() || !ProjectBrowserDataProvider.ShouldRefreshProjectBrowser())
            {
                return;
            }

            Document localDoc = getDocument();
            if (!isValidDocument(localDoc))
            {
                return;
            }

            // Check and cache browser data if the data is not clean.
            // If it is still dirty, the webTree's data will not be updated.
            if (!ProjectBrowserDataProvider.IsBrowserDataClean(localDoc))
            {
                ProjectBrowserDataProvider.UpdateBrowserData(localDoc);
            }

            if (!e.IsStatusChanged)
            {
                // Only dispatch data if tree data is changed.
                eventDispatcher?.DispatchEvent(
                    EventConstants.dataChanged,
                    GetAllBrowserItemData(localDoc),
                    GetBrowserItemTreeStatus(localDoc, e.ShouldScroll),
                    false, // Make sure tree data gets cached
                    GetTabInfo(localDoc));
            }
            else
            {
                // Always dispatch status since it changes frequently
                eventDispatcher?.DispatchEvent(
                    EventConstants.statusChanged,
                    GetBrowserItemTreeStatus(localDoc, e.ShouldScroll),
                    GetTabInfo(localDoc));
            }
        }
    }
}
