/*
 * Connects the coordination model instances in open Revit documents to the changes review pane.
 * Document and view events rebuild or patch a per-document cache of JSCoordinationModel data, and
 * UpdatePageViewState pushes that cache to the page. When the page asks for the changes between
 * two versions, a cached result is returned; otherwise a change query is made, its changes are
 * counted and arranged into an object hierarchy, and when elements were deleted the previous
 * version's assets may be downloaded into a per-process temp folder. Page selections and filters
 * go into a page context per document, and UpdateHighlight compares it with the highlight context
 * to decide whether to reset and redraw temporary highlights.
 */
using Autodesk.CoordinationModelDB.ForgeUtils;
using Autodesk.CoordinationModelDB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LightboxCore;
using LightboxCore.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autodesk.LightboxDB;
using LightboxClientManager = Autodesk.Revit.DB.LightboxClientManager;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using System.Runtime;
using System.IO.Compression;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Globalization;
using System.Threading;

namespace Autodesk.LightboxUI.ChangesReview
{
    /// <summary>
    /// Per-document state lives in two stores: the cache manager holds model lists and change
    /// results, and _contexts holds what the page shows and what is drawn. OnDocumentClosing clears
    /// both for the closing document.
    /// </summary>
    public class ChangesReviewController
    {
        // Kept as an object, so the controller loads where WPF is absent.
        private object _pageViewObject;
        /// <summary>
        /// The getter casts the stored object, so anything other than a ChangesReviewPanePage in
        /// the field throws on first use; a null field casts to null, which is what the many ?.
        /// calls on _pageView rely on.
        /// </summary>
        private ChangesReviewPanePage _pageView { get => (ChangesReviewPanePage)_pageViewObject; set => _pageViewObject = value; }
        /// <summary>
        /// The backing field is set at construction and never reassigned here, so the null checks
        /// on this property in the handlers pass whenever the controller exists.
        /// </summary>
        public ChangesReviewCacheDataManager CacheDataManager
        {
            get { return _cacheDataManager; }
        }
        // To cache the cloud model data in each document to avoid retriving it from service at each change events which causes lagging reponse. 
        private ChangesReviewCacheDataManager _cacheDataManager = new ChangesReviewCacheDataManager();

        /// <summary>
        /// Holds two contexts per document: the page context, which records the versions, filter
        /// and selection the page has chosen, and the highlight context, which records what is
        /// currently drawn in the model and with which per-instance highlight data.
        /// </summary>
        private ChangeReviewContexts _contexts = new ChangeReviewContexts();

        /// <summary>
        /// Numbers the HTML dump files; after the increment the value is read into a three-digit
        /// suffix, so the seventh dump is written as palette.ChangesReview.007.html.
        /// </summary>
        static int _sInternalDumpFileCounter = 0;
        /// <summary>
        /// Gives each derivative download its own numbered subfolder under the session temp folder;
        /// the first download goes to the folder named 1, the next to 2, and so on for the life of
        /// the process.
        /// </summary>
        static int _sIncrementDownloadRequest = 0;
        /// <summary>
        /// Lock object for the download counter, so reading the incremented value and building the
        /// destination path happen together.
        /// </summary>
        static object downloadRequest = new object();
        /// <summary>
        /// Static, so every controller in the process shares it; each constructor call overwrites
        /// it with the same per-process path.
        /// </summary>
        static string _sRevitSessionTempFolder = string.Empty;

        private DerivativesMultithreadedDownloadManager _dm = new DerivativesMultithreadedDownloadManager();

        /// <summary>
        /// Registers itself with the view before anything else, so calls from the page can reach
        /// this controller as soon as the view exists.
        /// </summary>
        public ChangesReviewController(ChangesReviewPanePage view)
        {
            _pageView = view;
            _pageView.SetInteropController(this);

            // The base is the Lightbox folder under local application data; the next steps add a
            // process-specific subfolder so that two Revit sessions do not write downloads into
            // the same place.
            _sRevitSessionTempFolder = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Lightbox");

            int procId = Process.GetCurrentProcess().Id;
            // A process id of zero cannot name a distinct folder, so that case falls back to a
            // fresh GUID.
            if (procId > 0)
            {
                _sRevitSessionTempFolder = Path.Combine(_sRevitSessionTempFolder, procId.ToString());
            }
            else
            {
                _sRevitSessionTempFolder = Path.Combine(_sRevitSessionTempFolder, Guid.NewGuid().ToString());
            }
        }

        /// <summary>
        /// Sends the current document's coordination model list and the page context's selected
        /// versions to the view. When the current document has no cached data or no page context,
        /// null is passed for that argument. The visibility check is skipped only when the caller
        /// knows the pane is being shown.
        /// </summary>
        void UpdatePageViewState(bool checkPageVisible = true)
        {
            if (CacheDataManager != null)
            {
                // Skipping the update while the pane is hidden avoids building the model list when
                // nobody can see it; ShowPageView later pushes the current state when the pane
                // appears.
                if (!checkPageVisible || ChangesReviewDockablePaneHelper.GetInstance().IsShown())
                {
                    ChangesReviewDataCache currDocData = CacheDataManager.GetCurrentDocData();
                    ChangesContext pageContext = _contexts.GetPageContext(CacheDataManager.CurrentDoc);

                    _pageView?.UpdateCoordinationModelsData(currDocData?.GetJSCoordinationModelsList(), pageContext?.SelectedModelVersions);
                }
            }
        }

        /// <summary>
        /// Runs when the pane becomes visible: in the internal utilities debug mode it first
        /// configures the coloring data, then refreshes the theme and pushes the state with the
        /// visibility check turned off, because the pane may not yet report itself as shown.
        /// </summary>
        internal void ShowPageView(UIApplication uiApp)
        {
            if (uiApp != null)
            {
                if (Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("Lightbox_InternalUtilities"))
                {
                    DBConfigurationHelper.Instance.ConfigureColoringData();
                }

                _pageView?.UpdateTheme();
                UpdatePageViewState(false);
            }
        }

        /// <summary>
        /// Writes the page HTML to a numbered file in the current working directory after
        /// normalizing it. The fixed one-second sleep blocks the calling thread before the await,
        /// per the existing comment about a pending page load.
        /// </summary>
        internal async Task DumpPageContent()
        {
            // on page load is pending, GetHtmlSourceAsync will not complete until page load is complete.
            System.Threading.Thread.Sleep(1000);

            string text = await _pageView.GetHtmlSourceAsync();
            _pageView.JournalAsyncEvent("Dumped changes review content.");

            // GUIDs are replaced first, then hashed script and style names, so that values that
            // differ between runs become fixed words.
            text = ReplaceGUIDs(text, "GUID");
            text = ReplaceHashes(text, "HASH");
            // Styles are removed before empty divs because dropping class and style attributes can
            // turn a tag into an empty div; for example a class-only div tag becomes a div tag
            // with a trailing space, which the empty-div pattern then matches.
            text = RemoveStyles(text);
            text = RemoveEmptyDivs(text);
            // Line breaks are added last, after the pattern-based removals have run on the
            // unbroken text.
            text = SplitContentByHtmlElements(text);

            Interlocked.Increment(ref _sInternalDumpFileCounter);
            string filePath = string.Format("palette.ChangesReview.{0:D3}.html", _sInternalDumpFileCounter);
            File.WriteAllText(filePath, text);
        }

        /// <summary>
        /// Only showing the pane triggers work; hiding it leaves the cache and contexts as they
        /// are.
        /// </summary>
        public void OnAppDockableFrameVisibilityChanged(UIApplication uiApp, bool shown)
        {
            if (shown)
            {
                ShowPageView(uiApp);
            }
        }

        /// <summary>
        /// Switching views inside the same document does nothing; the cache's current document
        /// changes and the page is refreshed only when the view belongs to a different document
        /// than the one recorded.
        /// </summary>
        public void OnViewActivated(UIApplication UIApp, Document doc, View view)
        {
            if (doc != null && view != null)
            {
                if (CacheDataManager != null)
                {
                    if (CacheDataManager.CurrentDoc == null || !CacheDataManager.CurrentDoc.Equals(doc))
                    {
                        CacheDataManager.CurrentDoc = doc;
                        UpdatePageViewState();
                    }
                }
            }
        }

        /// <summary>
        /// Reads only loaded cloud coordination models (the default arguments). When the document
        /// has no such external data instances the read returns null and no cache entry is made,
        /// but the page is still refreshed.
        /// </summary>
        internal void OnDocumentOpened(Document document)
        {
            if (CacheDataManager != null)
            {
                Dictionary<ElementId, JSCoordinationModel> cms = GetCoordinationModelsData(document);
                if (cms != null)
                {
                    CacheDataManager.SetDocData(document, cms);
                }
            }

            UpdatePageViewState();
        }

        /// <summary>
        /// Drops the cached model data and both contexts for the closing document, then refreshes
        /// the page, so no stale comparison or highlight state survives the document.
        /// </summary>
        internal void OnDocumentClosing(Document doc)
        {
            if (CacheDataManager != null)
            {
                CacheDataManager.RemoveDoc(doc);
            }

            if (_contexts != null)
            {
                _contexts.RemoveDocContexts(doc);
            }

            UpdatePageViewState();
        }

        /// <summary>
        /// Patches the cache after a model change instead of rebuilding it. Added and modified ids
        /// are merged into one set and read with both filters off, so unloaded and non-cloud
        /// instances also get entries; deleted ids go straight to the cache manager. For example,
        /// added {5} and modified {5, 7} give one read of {5, 7}.
        /// </summary>
        internal void OnDocumentChanged(Document doc, HashSet<ElementId> addedCMIds, HashSet<ElementId> deletedIds, HashSet<ElementId> modifiedCMIds)
        {
            if ((addedCMIds != null && addedCMIds.Count() > 0) ||
                (deletedIds != null && deletedIds.Count() > 0) ||
                (modifiedCMIds != null && modifiedCMIds.Count() > 0))
            {
                if (CacheDataManager != null)
                {
                    Dictionary<ElementId, JSCoordinationModel> cmInstances = null;
                    // No read is made when only deletions happened; cmInstances then stays null
                    // and the cache manager receives only the deleted ids.
                    if ((addedCMIds != null && addedCMIds.Count() > 0) || (modifiedCMIds != null && modifiedCMIds.Count() > 0))
                    {
                        HashSet<ElementId> newOrModifiedCMIds = null;
                        if (addedCMIds != null)
                        {
                            newOrModifiedCMIds = new HashSet<ElementId>(addedCMIds);
                            if (modifiedCMIds != null)
                            {
                                newOrModifiedCMIds.UnionWith(modifiedCMIds);
                            }
                        }
                        else if (modifiedCMIds != null)
                        {
                            newOrModifiedCMIds = new HashSet<ElementId>(modifiedCMIds);
                        }

                        if (newOrModifiedCMIds != null && newOrModifiedCMIds.Count() > 0)
                        {
                            cmInstances = GetCoordinationModelsData(doc, false, false, newOrModifiedCMIds);
                        }
                    }

                    // The page is refreshed only when the cache reports that it changed and the
                    // pane is visible.
                    bool updatedCache = CacheDataManager.UpdateDocData(doc, cmInstances, deletedIds);
                    if (ChangesReviewDockablePaneHelper.GetInstance().IsShown() && updatedCache)
                    {
                        UpdatePageViewState();

                        if (addedCMIds != null && addedCMIds.Any())
                        {
                            // The added instances are read again with the default filters, so only
                            // loaded cloud instances are used to extend an existing highlight.
                            Dictionary<ElementId, JSCoordinationModel> addedInstances = GetCoordinationModelsData(doc, true, true, addedCMIds);
                            UpdateExistingHighlight(doc, addedInstances);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The load-complete journal entry is written only in the palette test debug mode.
        /// </summary>
        internal void OnPageInitialized()
        {
            if (Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("WebUI_CMChanges_Palette_Test"))
            {
                _pageView?.JournalAsyncEvent("Changes review page loading completed.");
            }
        }

        /// <summary>
        /// Extends the current highlight to newly added instances of the model that is already
        /// highlighted, without redrawing everything. Instances already in the highlighted data or
        /// with another data source are skipped. The highlight entries of one already-highlighted
        /// instance serve as a template and are copied with the new instance id, so 3 template
        /// entries and 2 new instances give 6 new entries.
        /// </summary>
        void UpdateExistingHighlight(Document doc, Dictionary<ElementId, JSCoordinationModel> cmInstances)
        {
            if (ChangesReviewDockablePaneHelper.GetInstance().IsShown() &&
                doc != null &&
                cmInstances != null &&
                cmInstances.Any() &&
                _contexts != null)
            {
                ChangesContext highContext = _contexts.GetHighlightContext(doc);

                // There must be an active comparison with a data source and at least one
                // highlighted instance, because that instance's entries are the only template
                // available.
                if (highContext != null && highContext.ChangesBetweenVersions != null && !string.IsNullOrEmpty(highContext.ChangesBetweenVersions.DataSource) &&
                    highContext.HighlightedRvtElementsData != null && highContext.HighlightedRvtElementsData.Any())
                {
                    HashSet<ElementId> instanceIdsToAdd = new HashSet<ElementId>();
                    foreach (var instancePair in cmInstances)
                    {
                        if (!highContext.HighlightedRvtElementsData.ContainsKey(instancePair.Key))
                        {
                            if (instancePair.Value.DataSource == highContext.ChangesBetweenVersions.DataSource)
                            {
                                instanceIdsToAdd.Add(instancePair.Key);
                            }
                        }
                    }

                    if (instanceIdsToAdd.Any())
                    {
                        HashSet<HighlightHelper.ExternalDataInstanceObjectsHighlightData> newInstancesHlData = new HashSet<HighlightHelper.ExternalDataInstanceObjectsHighlightData>();
                        // Which highlighted instance serves as the template depends on the
                        // dictionary's enumeration order.
                        KeyValuePair<ElementId, List<HighlightHelper.ExternalDataInstanceObjectsHighlightData>> previousInstanceHlData = highContext.HighlightedRvtElementsData.First();
                        List<HighlightHelper.ExternalDataInstanceObjectsHighlightData> sampleHighlightedObjectsIds = previousInstanceHlData.Value;

                        if (sampleHighlightedObjectsIds != null && sampleHighlightedObjectsIds.Any())
                        {
                            foreach (ElementId instanceId in instanceIdsToAdd)
                            {
                                foreach (var cm in sampleHighlightedObjectsIds)
                                {
                                    // Each template entry is copied through its copy constructor
                                    // before the instance id is changed, so the entries stored for
                                    // the template instance are left as they were.
                                    HighlightHelper.ExternalDataInstanceObjectsHighlightData newCm = new HighlightHelper.ExternalDataInstanceObjectsHighlightData(cm);
                                    newCm.InstanceId = instanceId;
                                    newInstancesHlData.Add(newCm);
                                }
                            }
                        }

                        if (newInstancesHlData.Any())
                        {
                            // After drawing, the new entries are added to the highlight context
                            // and the context is stored back, so later changes see these instances
                            // as already highlighted.
                            HighlightHelper.TemporaryHighlightObjects(doc, newInstancesHlData, new HashSet<ElementId>());
                            highContext.AddHighlightedElementsData(newInstancesHlData);
                            _contexts.SetHighlightContext(doc, highContext);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the document's cache from all cloud coordination model instances, loaded or
        /// not, replacing what was cached before, then refreshes the page.
        /// </summary>
        internal void SetCoordinationModelsCacheData(Document doc)
        {
            Dictionary<ElementId, JSCoordinationModel> cmInstances = GetCoordinationModelsData(doc, false);
            CacheDataManager.SetDocData(doc, cmInstances);
            UpdatePageViewState();
        }

        /// <summary>
        /// No action is taken on save; the cache and contexts are kept as they are.
        /// </summary>
        internal void OnDocumentSaving(Document doc)
        {
        }

        /// <summary>
        /// Returns the changes between two versions of the model with this item id, using the
        /// cached result when there is one. On a miss the model is looked up in the document's
        /// cache, the page shows a loading state, and the query is made. Returns null when the
        /// document has no cached data, the item id is not in it, or the query gives nothing.
        /// Whatever result comes back is stored in the document cache before it is returned.
        /// </summary>
        internal async Task<JSModelChangesBetweenVersions> GetOrRequestModelChangesBetweenVersions(Document doc, string itemId, JSVersion versionPrev, JSVersion versionRef)
        {
            JSModelChangesBetweenVersions ret = null;

            if (CacheDataManager != null)
            {
                ChangesReviewDataCache docData = CacheDataManager.GetDocData(doc);
                if (docData!=null)
                {
                    ret = docData.GetModelChangesBetweenVersions(itemId, versionPrev, versionRef);
                    if (ret == null)
                    {
                        JSCoordinationModel targetCm = docData.GetJSCoordinationModel(itemId);
                        if (targetCm != null)
                        {
                            _pageView?.ShowLoading(true);

                            ret = await RequestChangesBetweenVersions(doc, targetCm, versionPrev, versionRef);
                            if (ret != null)
                            {
                                // The local download is attempted only for a successful result
                                // that has deletions, because deleted objects exist only in the
                                // previous version's data.
                                if (string.IsNullOrEmpty(ret.Error) && ret.Changes != null && ret.Changes.DeletedElements>0)
                                {                                    
                                    // A non-empty path means the previous version's model view is
                                    // already cached locally, and no download is made.
                                    string local_svf_path = Autodesk.CoordinationModelDB.BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer().
                                        GetLocalPathToModelViewVersionFromCache(itemId, versionPrev.VersionLabel);
                                    if (string.IsNullOrEmpty(local_svf_path))
                                    {
                                        List<BIMVersion> modelVersions = null;
                                        // The versions are fetched to find the previous version's
                                        // Base64VersionId, which the download manager needs.
                                        Autodesk.CoordinationModelDB.BIM360ExternalDataTypeServer.GetAllVersionsForCloudCoordinationModel(targetCm.ProjectId, targetCm.ItemId, ref modelVersions);
                                        if(modelVersions != null)
                                        {
                                            // Matches on the display version string, ignoring
                                            // case, so the labels "V3" and "v3" count as the same
                                            // version.
                                            BIMVersion po = modelVersions.Where(e => string.Compare(e.DisplayVersion.ToString(), versionPrev.VersionLabel, true) == 0).FirstOrDefault();
                                            if (po != null)
                                            {
                                                // Start downloading derivatives only for deleted. 
                                                // Download for modified should happen in CMChanges
                                                if (_dm != null)
                                                {
                                                    // success stays false when the destination is empty
                                                    // or an exception is thrown; nExceptions tells a
                                                    // failure caused by an exception apart from a
                                                    // download that only reported no success yet.
                                                    bool success = false;
                                                    Stopwatch sw = new Stopwatch();
                                                    sw.Start();

                                                    int nExceptions = 0;
                                                    try
                                                    {
                                                        string destination;
                                                        // Incrementing and building the path under one lock
                                                        // gives each concurrent request a distinct folder.
                                                        lock (downloadRequest)
                                                        {
                                                            ++_sIncrementDownloadRequest;
                                                            destination = Path.Combine(_sRevitSessionTempFolder, _sIncrementDownloadRequest.ToString());
                                                        }
                                                        
                                                        if (!string.IsNullOrEmpty(destination))
                                                        {
                                                            (bool, string) outcome = await _dm.DownloadSvfAssetsAsync(destination, po.Base64VersionId, targetCm.ModelViewName, targetCm.ProjectRegion);
                                                            success = outcome.Item1;
                                                            local_svf_path = outcome.Item2;
                                                        }
                                                    }
                                                    catch (AggregateException ae)
                                                    {
                                                        // An AggregateException is counted by its inner
                                                        // exceptions. Any other exception counts as one.
                                                        AggregateException flattenExceptions = ae.Flatten();
                                                        nExceptions = flattenExceptions.InnerExceptions.Count();
                                                        success = false;
                                                    }
                                                    catch (Exception)
                                                    {
                                                        nExceptions = 1;
                                                        success = false;
                                                    }

                                                    sw.Stop();

                                                    // Report errors or save path
                                                    if (!success)
                                                    {
                                                        ret.Error = null;// to prevent deletion
                                                        // A failure with exceptions is posted as a warning;
                                                        // one without exceptions is posted as an info
                                                        // message that the download is still running.
                                                        if (nExceptions > 0)
                                                        {
                                                            Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("Error while downloading svf assets", "Alex Morgan", "23 Jun 2023");
                                                        }
                                                        else
                                                        {
                                                            Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgInfo("Download in progress.", "Alex Morgan", "23 Jun 2023");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // After a successful download the path is registered
                                                        // for this item id and version label, together with
                                                        // the session temp folder, so the lookup above finds
                                                        // it next time and no second download is made.
                                                        if (!string.IsNullOrEmpty(local_svf_path))
                                                        {
                                                            Stopwatch swupdate = Stopwatch.StartNew();
                                                            Autodesk.CoordinationModelDB.BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer().
                                                                AddLocalPathToModelViewVersionInCache(itemId, versionPrev.VersionLabel, local_svf_path, _sRevitSessionTempFolder);
                                                            swupdate.Stop();
                                                        }
                                                        else
                                                        {
                                                            Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgInfo("Invalid path for downloading local svf.", "Jamie Porter", "04-Aug-2025");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // The result is cached whether or not it carries an error, after
                                // any download handling above has run.
                                docData.UpdateChangesBetweenVersionsData(ret);

                                // The journal entry names the model by path, name and view name
                                // and uses version indexes, not labels.
                                string messageChanges = "Changes for Cloud Model View = " + targetCm.ModelPath + "/" + targetCm.ModelName + "/" + targetCm.ModelViewName +
                                    " ReferenceVersion = " + versionRef.VersionIndex.ToString() + " PreviousVersions = " + versionPrev.VersionIndex.ToString();
                                _pageView?.JournalAsyncEvent(messageChanges);
                            }

                            _pageView?.ShowLoading(false);
                        }
                    }
                }
            }
                
            return ret;
        }

        /// <summary>
        /// Reloads the page in the view; no cached data is touched.
        /// </summary>
        internal void LoadOnlinePage()
        {
            _pageView.RefreshPage();
        }

        /// <summary>
        /// Builds one JSCoordinationModel per coordination model instance, keyed by instance
        /// element id. The optional arguments limit it to loaded instances, to cloud models, and to
        /// a given set of instance ids. The model is built once per type and the same object is
        /// stored for every instance of that type, so a change to one entry shows in the others.
        /// Returns null when the document is null or has no instances, and an empty dictionary when
        /// none pass the filters.
        /// </summary>
        private Dictionary<ElementId, JSCoordinationModel> GetCoordinationModelsData(Document doc, bool onlyLoadedCms = true, bool bOnlyCloudCMs = true, HashSet<ElementId> filterCmRvtIds = null)
        {
            Dictionary<ElementId, JSCoordinationModel> cmInstances = null;

            if (doc != null)
            {
                // The keys of this dictionary are instance element ids; the element's type id is
                // read further down and used as the key for the per-type model.
                IDictionary<ElementId, ExternalDataType> externalCoordinationModelTypes = ExternalDataTypeManager.GetExternalDataTypeInstances(doc, BIM360ExternalDataTypeServer.Id);
                if (externalCoordinationModelTypes != null && externalCoordinationModelTypes.Count > 0)
                {
                    //this dictionary is used to avoid calling GetAllVersionsForCloudCoordinationModel for linked cms of the same type more than once
                    Dictionary<ElementId, JSCoordinationModel> cmTypes = new Dictionary<ElementId, JSCoordinationModel>();

                    cmInstances = new Dictionary<ElementId, JSCoordinationModel>();

                    {

                        foreach (var cmType in externalCoordinationModelTypes)
                        {
                            ElementId cmInstanceId = cmType.Key;

                            if (filterCmRvtIds == null || filterCmRvtIds.Contains(cmInstanceId))
                            {
                                ExternalDataType ed = cmType.Value;
                                if (ed != null)
                                {
                                    IDictionary<string, string> properties = ed.GetPropertiesInformation();
                                    string loadType;
                                    bool hasLoadType = properties.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.PathType.ToString(), out loadType);
                                    // Instances whose properties lack the path type are skipped,
                                    // since the cloud or non-cloud case cannot be chosen without
                                    // it.
                                    if (hasLoadType)
                                    {

                                        Element cmInst = doc.GetElement(cmInstanceId);
                                        if (cmInst != null)
                                        {
                                            ElementId cmTypeId = cmInst.GetTypeId();
                                            ExternalDataTypeStatus status = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer().GetStatus(doc, cmTypeId, ed);
                                            // With onlyLoadedCms false the instance is kept
                                            // whatever its status; TypeLoaded still records
                                            // whether it was loaded.
                                            if (!onlyLoadedCms || status == ExternalDataTypeStatus.Loaded)
                                            {
                                                JSCoordinationModel coordinationModel = null;
                                                if (!cmTypes.TryGetValue(cmTypeId, out coordinationModel))
                                                {
                                                    // Cloud models get the full property set and version
                                                    // list; any other load type yields a plain non-cloud
                                                    // entry only when bOnlyCloudCMs is false, and
                                                    // nothing otherwise.
                                                    if (loadType == "Cloud")
                                                    {
                                                        string itemId;
                                                        bool hasItemId = properties.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.ItemId.ToString(), out itemId);

                                                        string projectId;
                                                        properties.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.ProjectId.ToString(), out projectId);
                                                        string projectRegion;
                                                        properties.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.ProjectRegion.ToString(), out projectRegion);

                                                        // Without an item id no model is built and nothing
                                                        // is stored for the type, so the next instance of
                                                        // the same type is evaluated again.
                                                        if (hasItemId)
                                                        {
                                                            string modelName;
                                                            properties.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.ModelName.ToString(), out modelName);
                                                            string modelViewUrl;
                                                            properties.TryGetValue("DataSource", out modelViewUrl);

                                                            string cmSize;
                                                            properties.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.FileSize.ToString(), out cmSize);

                                                            string modelPath;
                                                            properties.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.Path.ToString(), out modelPath);

                                                            string modelviewName;
                                                            properties.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.ViewName.ToString(), out modelviewName);

                                                            string cmRevision;
                                                            properties.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.Version.ToString(), out cmRevision);

                                                            int cmFileSize;
                                                            // TryParse leaves zero when the text is missing or
                                                            // not a number, so such instances fall into the skip
                                                            // below; for example a version property of "abc"
                                                            // gives revision 0.
                                                            int.TryParse(cmSize, out cmFileSize);
                                                            int revision;
                                                            int.TryParse(cmRevision, out revision);
                                                            if ((revision <= 0 || cmFileSize <= 0))
                                                            {
                                                                // continue skips the instance without caching its
                                                                // type, so later instances of that type are
                                                                // evaluated again.
                                                                continue;
                                                            }

                                                            coordinationModel = new JSCoordinationModel
                                                            {
                                                                DataSource = ed.DataSource,
                                                                ProjectId = projectId,
                                                                ProjectRegion = projectRegion,
                                                                ItemId = itemId,
                                                                ModelName = modelName,
                                                                ModelViewUrl = modelViewUrl,
                                                                ModelPath = modelPath,
                                                                ModelViewName = modelviewName,
                                                                Versions = new List<JSVersion>()
                                                            };

                                                            List<BIMVersion> bimVersions = null;
                                                            // The version list is fetched once per type; the
                                                            // query result is kept so that an error can be
                                                            // recorded even when some versions came back.
                                                            QueryResult result = BIM360ExternalDataTypeServer.GetAllVersionsForCloudCoordinationModel(projectId, itemId, ref bimVersions);
                                                            if (bimVersions != null)
                                                            {
                                                                int size = bimVersions.Count();
                                                                // Walks the list from its end and keeps only
                                                                // versions up to the linked revision. If the list is
                                                                // in ascending order, versions 1 to 5 and revision 3
                                                                // give 3, 2, 1 in that order.
                                                                for (int i = size - 1; i >= 0; --i)
                                                                {
                                                                    if (bimVersions[i].VersionNumber <= revision)
                                                                    {
                                                                        DateTime bimDate = bimVersions[i].CreateTime;

                                                                        // In the MockLBChangesTracking debug mode the
                                                                        // creation time is formatted without converting UTC
                                                                        // to local time.
                                                                        bool convertVersionCreateDate2Local = !Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("MockLBChangesTracking");

                                                                        coordinationModel.Versions.Add(new JSVersion
                                                                        {
                                                                            VersionIndex = bimVersions[i].VersionNumber,
                                                                            VersionLabel = bimVersions[i].DisplayVersion.ToString(),
                                                                            Date = ChangesReviewController.GetCustomDateString(bimDate, new System.Globalization.CultureInfo(_pageView.GetLanguage()), convertVersionCreateDate2Local)
                                                                        });
                                                                    }
                                                                }
                                                            }

                                                            // Only these three results set Error; any other
                                                            // result, such as success, leaves it unset, and the
                                                            // versions found are kept either way.
                                                            switch (result)
                                                            {
                                                            case QueryResult.Unauthorized:
                                                                coordinationModel.Error = "Unauthorized";
                                                                break;
                                                            case QueryResult.NotFound:
                                                                coordinationModel.Error = "NotFound";
                                                                break;
                                                            case QueryResult.Undefined:
                                                                coordinationModel.Error = "Undefined";
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (!bOnlyCloudCMs)
                                                    {
                                                        coordinationModel = new JSCoordinationModel
                                                        {
                                                            DataSource = ed.DataSource,
                                                            IsCloudModel = false
                                                        };
                                                    }

                                                    if (coordinationModel != null)
                                                    {
                                                        // Storing by type id means later instances of the
                                                        // same type reuse this object instead of querying
                                                        // the versions again.
                                                        cmTypes[cmTypeId] = coordinationModel;
                                                    }
                                                }

                                                if (coordinationModel != null)
                                                {
                                                    // Because the object is shared across instances of a
                                                    // type, the status of the last instance processed is
                                                    // the one left in TypeLoaded.
                                                    coordinationModel.TypeLoaded = status == ExternalDataTypeStatus.Loaded;
                                                    cmInstances[cmInstanceId] = coordinationModel;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return cmInstances;
        }

        /// <summary>
        /// Formats a date as a two-digit day, the culture's abbreviated month name and a four-digit
        /// year. Only UTC-kind values are converted, and only when asked; local and unspecified
        /// values are formatted as given. A null culture falls back to the current culture.
        /// </summary>
        static string GetCustomDateString(DateTime date, CultureInfo culture = null, bool convertUtc2LocalTime = true)
        {
            string customerDateString = String.Empty;

            DateTime localDate = date;
            if (date.Kind == DateTimeKind.Utc && convertUtc2LocalTime)
            {
                localDate = date.ToLocalTime();
            }

            customerDateString = localDate.ToString("dd MMM yyyy", culture);

            return customerDateString;
        }

        /// <summary>
        /// Queries the changes between the reference and the previous version and builds the page
        /// result. Added and modified changes are placed in the reference version's object
        /// hierarchy and deletions in the previous version's, and the two trees are merged. Returns
        /// null for any null argument or a null response. When the query did not succeed, an empty
        /// result carrying an error string is returned.
        /// </summary>
        private async Task<JSModelChangesBetweenVersions> RequestChangesBetweenVersions(Document doc, JSCoordinationModel cm, JSVersion prevVersion, JSVersion refVersion)
        {
            if (doc == null || cm == null || prevVersion == null || refVersion == null)
            {
                return null;
            }

            JSModelChangesBetweenVersions ret = null;

            // The query takes the reference version index before the previous one.
            ChangeQueryResponse cqr = await QueryChangesRequestHelper.Query(doc, cm.ProjectId, cm.ItemId, cm.ModelViewName, refVersion.VersionIndex, prevVersion.VersionIndex);

            if (cqr != null)
            {
                if (cqr.ChangesBetweenVersions != null)
                {
                    List<ChangeInfo> changes = cqr.ChangesBetweenVersions.ElementChanges;

                    if (changes != null)
                    {
                        ret = new JSModelChangesBetweenVersions
                        {
                            DataSource = cm.DataSource,
                            ProjectId = cm.ProjectId,
                            ItemId = cm.ItemId,
                            ReferenceVersion = refVersion,
                            PreviousVersion = prevVersion,
                            Changes = new JSChanges { AddedElements = 0, ModifiedElements = 0, DeletedElements = 0 },
                            ChangedElements = new List<JSChangedObjectsHierarchy>()
                        };

                        // Added and modified objects exist in the reference version, deleted ones
                        // only in the previous version, so each list is later matched against its
                        // own version's hierarchy. For example 2 adds, 1 modify and 1 delete give
                        // counts 2, 1, 1, three reference entries and one previous entry.
                        List<ChangeInfo> cisRef = new List<ChangeInfo>();
                        List<ChangeInfo> cisPrev = new List<ChangeInfo>();
                        // changedLmvIds takes the current LMV id of any change that has one;
                        // deletedLmvIds takes the previous LMV id of deletions only. Both are
                        // keyed by external id, so a repeated external id keeps the last value.
                        Dictionary<string, ulong> changedLmvIds = new Dictionary<string, ulong>();
                        Dictionary<string, ulong> deletedLmvIds = new Dictionary<string, ulong>();

                        foreach (var change in changes)
                        {
                            switch (change.ChangeType)
                            {
                            case ChangeTypeEnum.ADD:
                            {
                                ret.Changes.AddedElements++;
                                ret.Changes.AddedObjectIds.Add(change.ExternalId);
                                cisRef.Add(change);
                                    break;
                            }
                            case ChangeTypeEnum.MODIFY:
                            {
                                ret.Changes.ModifiedElements++;
                                ret.Changes.ModifiedObjectIds.Add(change.ExternalId);
                                cisRef.Add(change);
                                    break;
                            }
                            case ChangeTypeEnum.DELETE:
                            {
                                ret.Changes.DeletedElements++;
                                ret.Changes.DeletedObjectIds.Add(change.ExternalId);
                                cisPrev.Add(change);
                                    if (change.PrevLmvId != null)
                                    {
                                        deletedLmvIds[change.ExternalId] = (ulong)change.PrevLmvId;
                                    }
                                    break;
                            }
                            }

                            if (change.CurrLmvId != null)
                            {
                                changedLmvIds[change.ExternalId] = (ulong)change.CurrLmvId;
                            }
                        }

                        // Sends both id maps and the previous version label to the server's id
                        // mapping in one call, before the hierarchies are built.
                        BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer().CollectChangedObjectsIdsMapping(cm.DataSource, changedLmvIds, prevVersion.VersionLabel, deletedLmvIds);

                        List<Tree<ChangeInfoPresentation>> changedObjectsRef = new List<Tree<ChangeInfoPresentation>>();
                        // A hierarchy is fetched only when there are changes for that version, so
                        // a result with no deletions makes no request for the previous version.
                        if (cisRef.Count > 0)
                        {
                            List<Tree<ModelViewObjectData>> objHierarchyRef = await Autodesk.CoordinationModelDB.BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer().ModelViewObjects.GetObjectHierarchy(cm.ProjectId, cm.ProjectRegion, cm.ItemId, refVersion.VersionLabel, cm.ModelViewName);
                            changedObjectsRef = ChangesPresentationHelper.BuildChangedObjectsHierarchyList(cisRef, objHierarchyRef);
                        }

                        if (cisPrev.Count > 0)
                        {
                            List<Tree<ModelViewObjectData>> objHierarchyPrev = await Autodesk.CoordinationModelDB.BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer().ModelViewObjects.GetObjectHierarchy(cm.ProjectId, cm.ProjectRegion, cm.ItemId, prevVersion.VersionLabel, cm.ModelViewName);
                            List<Tree<ChangeInfoPresentation>> changedObjectsPrev = ChangesPresentationHelper.BuildChangedObjectsHierarchyList(cisPrev, objHierarchyPrev);
                            // The previous-version trees are merged into the reference list, which
                            // is the only list turned into page objects below.
                            LightboxCore.ChangesPresentationHelper.MergeChangedObjectsTreeLists(changedObjectsRef, changedObjectsPrev); 
                        }

                        foreach(var changedObj in changedObjectsRef)
                        {
                            JSChangedObjectsHierarchy jsCO = BuildChangedObjectHierarchy(changedObj.Root);
                            ret.ChangedElements.Add(jsCO);
                        }
                    }
                }

                // A failed query still yields a result: the one built from the changes when there
                // was one, otherwise an empty result with zero counts, so the page can show the
                // error. Results not listed in the switch leave Error null.
                if (cqr.Result != QueryResult.Succeeded)
                {
                    if (ret == null)
                    {
                        ret = new JSModelChangesBetweenVersions
                        {
                            DataSource = cm.DataSource,
                            ProjectId = cm.ProjectId,
                            ItemId = cm.ItemId,
                            ReferenceVersion = refVersion,
                            PreviousVersion = prevVersion,
                            Changes = new JSChanges { AddedElements = 0, ModifiedElements = 0, DeletedElements = 0 }
                        };
                    }

                    switch (cqr.Result)
                    {
                    case QueryResult.Unauthorized:
                        ret.Error = "Unauthorized";
                        break;
                    case QueryResult.NotFound:
                        ret.Error = "NotFound";
                        break;
                    case QueryResult.Processing:
                        ret.Error = "Processing";
                        break;
                    case QueryResult.InvalidCurrVersion:
                        ret.Error = "InvalidCurrVersion";
                        break;
                    case QueryResult.InvalidPrevVersion:
                        ret.Error = "InvalidPrevVersion";
                        break;
                    case QueryResult.UnsupportedFormat:
                        ret.Error = "UnsupportedFormat";
                        break;
                        case QueryResult.NoInternet:
                            ret.Error = "NoInternet";
                            break;
                        case QueryResult.Undefined:
                        ret.Error = "Undefined";
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Converts a presentation tree node and all its descendants into the page's hierarchy
        /// object. The node's data may be missing, in which case the ids stay null and the name is
        /// empty, but the node itself must not be null because its Children are read directly.
        /// Leaves keep a null Objects list, since it is created only when the first child is added.
        /// </summary>
        JSChangedObjectsHierarchy BuildChangedObjectHierarchy(TreeNode<ChangeInfoPresentation> cipTree)
        {
            JSChangedObjectsHierarchy ret = new JSChangedObjectsHierarchy
            {
                InternalId = cipTree?.Data?.Change?.OtgId.ToString(),
                ExternalId = cipTree?.Data?.Change?.ExternalId,
                Name = cipTree?.Data?.ObjectName ?? string.Empty
            };
            var typ = cipTree?.Data?.Change?.ChangeType ?? null;
            if (typ != null)
            {
                // The change type is set only when the node carries a change, so grouping nodes
                // without one leave it unset.
                ret.ChangeType = ChangesPresentationHelper.GetChangeType((ChangeTypeEnum)typ);
            }

            foreach (var node in cipTree.Children)
            {
                JSChangedObjectsHierarchy child = BuildChangedObjectHierarchy(node);
                if (ret.Objects == null)
                {
                    ret.Objects = new List<JSChangedObjectsHierarchy> { };
                }
                ret.Objects.Add(child);
            }

            return ret;
        }

        /// <summary>
        /// Matches 32 hexadecimal digits grouped 8-4-4-4-12, with optional dashes and optional
        /// enclosing braces or parentheses, so a run of 32 hex digits with no dashes is replaced as
        /// well.
        /// </summary>
        static string ReplaceGUIDs(string inputText, string replaceGuidText)
        {
            return Regex.Replace(inputText, @"[({]?[a-fA-F0-9]{8}[-]?([a-fA-F0-9]{4}[-]?){3}[a-fA-F0-9]{12}[})]?", replaceGuidText, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Replaces the hexadecimal part between a dot and the .js or .css extension, so
        /// "main.abc123.js" becomes "main.HASH.js" and dumps from different builds compare equal.
        /// </summary>
        static string ReplaceHashes(string inputText, string replaceHashText)
        {
            string ret = "";

            ret = Regex.Replace(inputText, @"(\.)([abcdef1234567890]*?)(\.js)", $"$1{replaceHashText}$3", RegexOptions.IgnoreCase);
            ret = Regex.Replace(ret, @"(\.)([abcdef1234567890]*?)(\.css)", $"$1{replaceHashText}$3", RegexOptions.IgnoreCase);

            return ret;
        }

        /// <summary>
        /// Adds a line break after every '&gt;', putting each tag on its own line.
        /// </summary>
        string SplitContentByHtmlElements(string inputText)
        {
            // split text by elements for comparison to be easier (get rid of differences in scripts css src and href attributes)

            return inputText.Replace(">", ">" + Environment.NewLine);
        }

        /// <summary>
        /// Removes whole class and style attributes with their quoted values but keeps the space
        /// before them, so a div tag with only a class attribute becomes a div tag followed by a
        /// space.
        /// </summary>
        string RemoveStyles(string inputText)
        {
            string ret = "";

            ret = Regex.Replace(inputText, @"(class=""){1}([^""]*)(""){1}", "", RegexOptions.IgnoreCase);
            ret = Regex.Replace(ret, @"(style=""){1}([^""]*)(""){1}", "", RegexOptions.IgnoreCase);

            return ret;
        }

        /// <summary>
        /// Removes self-closing divs once, then removes empty div pairs repeatedly until a pass
        /// changes nothing, so nested empty divs collapse: an outer div holding an empty inner div
        /// loses the inner pair on the first pass, the outer one on the second, and the third pass
        /// ends the loop.
        /// </summary>
        string RemoveEmptyDivs(string inputText)
        {
            string pattern = @"<div\s*\/>";

            string ret = Regex.Replace(inputText, pattern, "", RegexOptions.IgnoreCase);

            pattern = @"<div\s*>\s*<\s*\/div>";

            string oldRet;
            do
            {
                oldRet = ret;
                ret = Regex.Replace(oldRet, pattern, "", RegexOptions.IgnoreCase);
            }
            while (oldRet != ret);

            return ret;
        }

        /// <summary>
        /// Brings the drawn highlight in line with the page context and returns true when any
        /// highlight was reset or drawn. While the pane is hidden all temporary highlights are
        /// cleared. When the page has nothing visible to highlight, the highlight is cleared and
        /// its context dropped. Otherwise it redraws only when the document has lost its overrides,
        /// or the comparison, filter or selection differs from what was drawn.
        /// </summary>
        internal bool UpdateHighlight(Document doc)
        {
            bool ret = false;

            if (ChangesReviewDockablePaneHelper.GetInstance().IsShown())
            {
                if (doc != null && _contexts != null)
                {
                    ChangesContext highContext = _contexts.GetHighlightContext(doc);
                    ChangesContext pageContext = _contexts.GetPageContext(doc);

                    if (!IsAnythingToHighlight(doc, pageContext))
                    {
                        // The highlight context is dropped only when the reset reports that
                        // something was cleared.
                        if (HighlightHelper.ResetAllTemporaryHighlightOfExternalObjects(doc))
                        {
                            _contexts.RemoveHighlightContext(doc);
                            ret = true;
                        }
                    }
                    else
                    {
                        HashSet<JSChangedObject> selectedInstanceObjectIds = new HashSet<JSChangedObject>();
                        // When the document has no temporary graphics overrides, whatever was
                        // drawn is gone, so a redraw is forced even if both contexts match.
                        bool forceHighlight = !LightboxClientManager.GetInstance().HasAnyTemporaryGraphicsOverrides(doc);
                        bool needsUpdate = false;
                        // Reaching this branch means the page context passed the IsValid check
                        // inside IsAnythingToHighlight; the highlight context is checked here, and
                        // a different data source or either version index triggers a redraw.
                        if (forceHighlight || !ChangesContext.IsValid(highContext) ||
                            highContext.ChangesBetweenVersions.DataSource != pageContext.ChangesBetweenVersions.DataSource ||
                            highContext.ChangesBetweenVersions.ReferenceVersion.VersionIndex != pageContext.ChangesBetweenVersions.ReferenceVersion.VersionIndex ||
                            highContext.ChangesBetweenVersions.PreviousVersion.VersionIndex != pageContext.ChangesBetweenVersions.PreviousVersion.VersionIndex)
                        {
                            needsUpdate = true;
                        }
                        else
                        {
                            if (highContext != null && highContext.ChangesFilter != null && pageContext.ChangesFilter != null)
                            {
                                // A true filter flag means that kind of change is hidden, as the
                                // id selection below shows, so any flag that differs between page
                                // and highlight requires a redraw.
                                bool filterAdded = !(highContext.ChangesFilter.Added == pageContext.ChangesFilter.Added);
                                bool filterModified = !(highContext.ChangesFilter.Modified == pageContext.ChangesFilter.Modified);
                                bool filterDeleted = !(highContext.ChangesFilter.Deleted == pageContext.ChangesFilter.Deleted);
                                if (filterAdded || filterModified || filterDeleted)
                                {
                                    needsUpdate = true;
                                }

                                // A page selection that differs in item id or objects requires a
                                // redraw, and the page selection is passed on every redraw per the
                                // existing comment.
                                if (!string.IsNullOrEmpty(pageContext.SelectedItemId) && pageContext.SelectedObjects != null && pageContext.SelectedObjects.Any())
                                {
                                    if (pageContext.SelectedItemId != highContext.SelectedItemId ||
                                        !highContext.SelectedObjects.SequenceEqual(pageContext.SelectedObjects))
                                    {
                                        needsUpdate = true;
                                    }
                                    // The selection is passed on every redraw so that it stays
                                    // drawn.
                                    selectedInstanceObjectIds = pageContext.SelectedObjects;
                                }
                                else if (!string.IsNullOrEmpty(highContext.SelectedItemId) && highContext.SelectedObjects != null && highContext.SelectedObjects.Any())
                                {
                                    needsUpdate = true;
                                }
                            }
                        }

                        if (needsUpdate)
                        {
                            // The old highlight is cleared before drawing; ret becomes true here
                            // even if nothing new is drawn afterwards.
                            if (HighlightHelper.ResetAllTemporaryHighlightOfExternalObjects(doc))
                            {
                                ret = true;
                            }

                            // The first coordination model type whose data source equals the
                            // page's is the one drawn; with no match the highlight stays cleared.
                            IDictionary<ElementId, ExternalDataType> externalCoordinationModelTypes = ExternalDataTypeManager.GetExternalDataTypes(doc, BIM360ExternalDataTypeServer.Id);
                            ExternalDataType ed = null;
                            foreach (var cmType in externalCoordinationModelTypes)
                            {
                                if (cmType.Value.DataSource.Equals(pageContext.ChangesBetweenVersions.DataSource))
                                {
                                    ed = cmType.Value;
                                    break;
                                }
                            }

                            if (ed != null)
                            {
                                JSModelChangesBetweenVersions modelChanges = null;

                                if (CacheDataManager != null)
                                {
                                    ChangesReviewDataCache currDocData = CacheDataManager.GetDocData(doc);
                                    if (currDocData != null)
                                    {
                                        // Change results come only from the cache; when the
                                        // comparison is not cached, the old highlight stays
                                        // cleared and no context is stored.
                                        modelChanges = currDocData.GetModelChangesBetweenVersions(pageContext.ChangesBetweenVersions.DataSource, pageContext.ChangesBetweenVersions.PreviousVersion, pageContext.ChangesBetweenVersions.ReferenceVersion);

                                        if (modelChanges != null && modelChanges.Changes != null)
                                        {
                                            HashSet<string> addedObjectIds = new HashSet<string>();
                                            HashSet<string> modifiedObjectIds = new HashSet<string>();
                                            HashSet<string> deletedObjectIds = new HashSet<string>();

                                            // A null filter shows every kind of change; otherwise
                                            // the ids of a kind are used only when its flag is
                                            // false.
                                            if (pageContext.ChangesFilter == null || pageContext.ChangesFilter.Added == false)
                                            {
                                                if (modelChanges.Changes.AddedObjectIds != null)
                                                {
                                                    addedObjectIds = modelChanges.Changes.AddedObjectIds.ToHashSet();
                                                }
                                            }
                                            if (pageContext.ChangesFilter == null || pageContext.ChangesFilter.Modified == false)
                                            {
                                                if (modelChanges.Changes.ModifiedObjectIds != null)
                                                {
                                                    modifiedObjectIds = modelChanges.Changes.ModifiedObjectIds.ToHashSet();
                                                }
                                            }
                                            if (pageContext.ChangesFilter == null || pageContext.ChangesFilter.Deleted == false)
                                            {
                                                if (modelChanges.Changes.DeletedObjectIds != null)
                                                {
                                                    deletedObjectIds = modelChanges.Changes.DeletedObjectIds.ToHashSet();
                                                }
                                            }

                                            // The returned per-instance highlight data is kept in
                                            // the new context so UpdateExistingHighlight can later
                                            // copy it to newly added instances.
                                            HashSet<HighlightHelper.ExternalDataInstanceObjectsHighlightData> newInstancesHighlightData =
                                                HighlightHelper.HighlightExternalChangedObjects(doc, ed, addedObjectIds, modifiedObjectIds, deletedObjectIds, selectedInstanceObjectIds, pageContext.ChangesBetweenVersions.PreviousVersion.VersionLabel);

                                            ChangesContext newContext = new ChangesContext
                                            {
                                                ChangesBetweenVersions = modelChanges,
                                                ChangesFilter = pageContext.ChangesFilter
                                            };

                                            if(pageContext.SelectedObjects!=null)
                                            {
                                                newContext.SelectedItemId = pageContext.SelectedItemId;
                                                // The selection is copied into a new set, so later
                                                // changes to the page context's set do not alter
                                                // what the highlight context recorded.
                                                newContext.SelectedObjects = new HashSet<JSChangedObject>(pageContext.SelectedObjects);
                                            }

                                            newContext.SetHighlightedElementsData(newInstancesHighlightData);

                                            _contexts.SetHighlightContext(doc, newContext);
                                            ret = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (HighlightHelper.ResetAllTemporaryHighlightOfExternalObjects(doc))
                {
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Records the versions chosen on the page as the document's page context.
        /// </summary>
        internal void SetModelVersionsContext(Document currentDoc, JSModelVersions modelVersions)
        {
            if (_contexts != null)
            {
                _contexts.SetModelVersionsPageContext(currentDoc, modelVersions);
            }
        }

        /// <summary>
        /// A null filter, or a document without a page context, is ignored. The journal entry shows
        /// visibility, the inverse of the flags: a true Added flag is logged as "Added = False".
        /// </summary>
        internal void SetChangesFilterContext(Document currentDoc, ChangesContext.Filter filter)
        {
            if (_contexts != null && filter != null)
            {
                ChangesContext pageContext = _contexts.GetPageContext(currentDoc);
                if (pageContext != null)
                {
                    pageContext.ChangesFilter = filter;
                    _contexts.SetPageContext(currentDoc, pageContext);

                    string journalFilterData = "Changes Visibility :" + "Added = " + (!filter.Added).ToString() + "; Modified = " + (!filter.Modified).ToString() + "; Deleted = " + (!filter.Deleted).ToString();
                    _pageView?.JournalAsyncEvent(journalFilterData);
                }
            }
        }

        /// <summary>
        /// A selection is stored only when the page context is comparing the same data source and
        /// the same reference and previous version indexes as modelContext, so a selection made for
        /// a different comparison is dropped. A null or empty selection is ignored, leaving the
        /// earlier selection in place.
        /// </summary>
        internal void SetSelectedObjectsContext(Document currentDoc, string selectedItemId, HashSet<JSChangedObject> selectedObjects, JSModelVersions modelContext)
        {
            if (_contexts != null && selectedObjects != null && selectedObjects.Any() && modelContext != null)
            {
                ChangesContext pageContext = _contexts.GetPageContext(currentDoc);
                if (pageContext != null && pageContext.ChangesBetweenVersions != null && pageContext.ChangesBetweenVersions.DataSource.Equals(modelContext.DataSource) &&
                    pageContext.ChangesBetweenVersions.ReferenceVersion != null && modelContext.ReferenceVersion != null &&
                    pageContext.ChangesBetweenVersions.PreviousVersion != null && modelContext.PreviousVersion != null &&
                    pageContext.ChangesBetweenVersions.ReferenceVersion.VersionIndex == modelContext.ReferenceVersion.VersionIndex &&
                    pageContext.ChangesBetweenVersions.PreviousVersion.VersionIndex == modelContext.PreviousVersion.VersionIndex)
                {
                    pageContext.SelectedItemId = selectedItemId;
                    // The set is copied so that the caller's set can change without altering the
                    // stored context.
                    pageContext.SelectedObjects = new HashSet<JSChangedObject>(selectedObjects);

                    _contexts.SetPageContext(currentDoc, pageContext);

                    string journalFilterData = "Selected Changes Tree Item Id : " + selectedItemId;
                    _pageView?.JournalAsyncEvent(journalFilterData);
                }
            }
        }

        /// <summary>
        /// Forwards the waypoint and attributes to the view's instrumentation, doing nothing when
        /// there is no view.
        /// </summary>
        internal void Instrument(string waypoint, Dictionary<string, string> attributes)
        {
            _pageView?.Instrument(waypoint, attributes);
        }

        /// <summary>
        /// Decides whether the page context leads to anything visible. It is false for an invalid
        /// context, for a comparison not in the cache, and when every count is zero or less. With a
        /// filter it is true only when a shown kind has changes; added 0, modified 2, deleted 1
        /// with modified and deleted hidden gives false. With no filter any change counts.
        /// </summary>
        bool IsAnythingToHighlight(Document currentDoc, ChangesContext context)
        {
            if (!ChangesContext.IsValid(context))
            {
                return false;
            }

            JSChanges changes = null;

            if (CacheDataManager != null)
            {
                ChangesReviewDataCache currDocData = CacheDataManager.GetDocData(currentDoc);
                if (currDocData != null)
                {
                    JSModelChangesBetweenVersions modelChanges = currDocData.GetModelChangesBetweenVersions(context.ChangesBetweenVersions.DataSource, context.ChangesBetweenVersions.PreviousVersion, context.ChangesBetweenVersions.ReferenceVersion);

                    if (modelChanges != null)
                    {
                        changes = modelChanges.Changes;
                    }
                }
            }

            if (changes == null)
            {
                return false;
            }

            if (changes.AddedElements <= 0 && changes.ModifiedElements <= 0 && changes.DeletedElements <= 0)
            {
                return false;
            }

            ChangesContext.Filter filter = context.ChangesFilter;

            if (filter != null)
            {
                bool filterNotEmpty = !filter.Added && changes.AddedElements > 0;
                filterNotEmpty |= !filter.Modified && changes.ModifiedElements > 0;
                filterNotEmpty |= !filter.Deleted && changes.DeletedElements > 0;

                if (filterNotEmpty)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }

            return false;
        }

    }
}
