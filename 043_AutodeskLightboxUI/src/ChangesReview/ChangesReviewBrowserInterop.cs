/*
 * Bridges a hosted web page and the Revit-side change-review controller in both directions. The
 * page calls the public lower-case methods to read language, theme and coordination-model data as
 * JSON, to request version-to-version changes, and to push its filter, selection, version-context
 * and instrumentation choices into the Controller. During start-up the page must register its
 * functions through the set...Callback methods; the capitalised methods later call those stored
 * callbacks to push theme changes, model lists, deletions, loading state and general events back
 * to the page. Most page-facing methods catch exceptions and report them through
 * PostInHouseDbgWarn instead of letting them reach the browser.
 */
using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Autodesk.LightboxUI.ChangesReview
{
    /// <summary>
    /// COM-visible with no generated class interface, so the page's script reaches the public
    /// methods by late-bound dispatch; renaming or changing a public signature changes the
    /// page-facing API.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class ChangesReviewBrowserInterop : IEventObserver
    {
        /// <summary>
        /// A fresh Guid per instance, fixed for its lifetime and read through Id.
        /// </summary>
        private System.Guid _id = System.Guid.NewGuid();
        public System.Guid Id => _id;

        /// <summary>
        /// Never null or empty after construction, because the constructor falls back to "en".
        /// </summary>
        private string _language;
        private UITheme _themeData;

        /// <summary>
        /// Used only to wrap the page's functions into IJavaScriptCallback objects in the
        /// set...Callback methods.
        /// </summary>
        private WebBrowserControl _webControl;

        /// <summary>
        /// Each callback stays null until the page registers it through the matching set...Callback
        /// method, so pushes made before registration reach JavaScriptHelper with a null callback.
        /// </summary>
        private IJavaScriptCallback _rvtThemeDataUpdatedCallback;
        private IJavaScriptCallback _rvtCoordinationModelsUpdateAllCallback;
        private IJavaScriptCallback _rvtCoordinationModelsAddedOrModifiedCallback;
        private IJavaScriptCallback _rvtCoordinationModelsDeletedCallback;
        private IJavaScriptCallback _rvtShowLoadingCallback;
        private IJavaScriptCallback _rvtEventCallback;

        /// <summary>
        /// Null until assigned from inside the assembly; most page-facing methods test it before
        /// use.
        /// </summary>
        public ChangesReviewController? Controller { get; internal set; }
        private IJavaScriptCallback _rvtGetSelectedChangedObjectsCallback;

        public ChangesReviewBrowserInterop(WebBrowserControl webControl, string language, UITheme currentThemeData)
        {
            // Use the Revit locale preferences for string-to-float parsing/display
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = System.Globalization.CultureInfo.CurrentUICulture;

            // An empty or null language becomes "en", so getLanguage always has a value to return
            // to the page.
            _language = !string.IsNullOrEmpty(language) ? language : "en";

            _themeData = currentThemeData;

            _webControl = webControl;
        }

        /// <summary>
        /// Forwards observer events to the page, except a two-item ("ThemeChanged", UITheme) event,
        /// which is applied locally. For example, ("ThemeChanged", UITheme value) calls UpdateTheme
        /// and sends nothing through the event callback, while ("ThemeChanged", "x") fails the
        /// UITheme check and is forwarded unchanged.
        /// </summary>
        public void HandleEvent(params object[] parameters)
        {
            bool invokeJS = true;

            if(parameters is not null && parameters.Length == 2)
            {
                string? param1 = parameters[0] as string;
                if (string.Equals(param1, "ThemeChanged"))
                {
                    // The as UITheme? cast yields null when the second item is not a UITheme,
                    // which keeps invokeJS true.
                    UITheme? param2 = parameters[1] as UITheme?;
                    if (param2 is not null)
                    {
                        UpdateTheme(param2.Value);
                        invokeJS = false;
                    }
                }
            }

            if (invokeJS)
            {
                // A null parameters array also reaches this call, since only the two-item theme
                // case turns forwarding off.
                JavaScriptHelper.InvokeJavaScriptCallback(_rvtEventCallback, parameters);
            }
        }

        #region data exchange methods for JS->RVT and RVT->JS

        internal void AddedOrUpdatedData(Dictionary<string, JSCoordinationModel> dataAddedOrUpdated)
        {
            // for now it's empty as we want to let user download the id they want
        }

        internal void DeletedData(List<string> data)
        {
            // for now it's empty as we want to let user download the id they want
        }

        #endregion

        #region public methods that we expose to the JS <=> RVT interface

        public string getLanguage()
        {
            return _language;
        }

        /// <summary>
        /// The theme goes to the page as its underlying integer value, so the page has to map enum
        /// numbers itself.
        /// </summary>
        public int getCurrentTheme()
        {
            return (int)_themeData;
        }

        /// <summary>
        /// Returns null when Controller or its CacheDataManager is missing or an exception occurs.
        /// If there is no current document data or no model for dataSource, Newtonsoft serializes
        /// the null and the page gets the string "null".
        /// </summary>
        public string? getCoordinationModelData(string dataSource)
        {
            string? data = null;

            try
            {
                if(Controller != null && Controller.CacheDataManager != null)
                {
                    JSCoordinationModel? cms = Controller.CacheDataManager.GetCurrentDocData()?.GetJSCoordinationModel(dataSource);
                    data = JsonConvert.SerializeObject(cms);
                }                
            }
            catch (Exception ex)
            {
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(ex.Message, "Alex Sample", "31-Jan-2023");
            }

            return data;
        }

        public string? getCoordinationModelsData()
        {
            string? data = null;

            try
            {
                if (Controller != null && Controller.CacheDataManager != null)
                {
                    // Wrapped in an anonymous object so the page receives { "CoordinationModels":
                    // [...] }; the list is null when no current document data exists.
                    var cms = new { CoordinationModels = Controller.CacheDataManager.GetCurrentDocData()?.GetJSCoordinationModelsList() };
                    data = JsonConvert.SerializeObject(cms);
                }
            }
            catch (Exception ex)
            {
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(ex.Message, "Alex Sample", "31-Jan-2023");
            }

            return data;
        }

        /// <summary>
        /// Both version arguments arrive as JSON text and are parsed before the Controller check,
        /// so malformed JSON is caught below and yields null. Null is also returned when the
        /// Controller produces no changes; otherwise the changes come back serialized.
        /// </summary>
        public async Task<string?> getModelChangesBetweenVersions(string itemId, string prevVersion, string refVersion)
        {
            string? changesData = null;

            try
            {
                JSVersion? prevVer = JsonConvert.DeserializeObject<JSVersion>(prevVersion);
                JSVersion? refVer = JsonConvert.DeserializeObject<JSVersion>(refVersion);

                if (Controller != null && Controller.CacheDataManager != null)
                {
                    JSModelChangesBetweenVersions? changes = await Controller.GetOrRequestModelChangesBetweenVersions(Controller.CacheDataManager.CurrentDoc, itemId, prevVer, refVer);
                    if (changes != null)
                    {
                        changesData = JsonConvert.SerializeObject(changes);
                    }
                }
            }
            catch (Exception ex)
            {
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(ex.Message, "Alex Sample", "16-Feb-2023");
            }

            return changesData;
        }

        public void launchHelp(string contextID)
        {
            // Opens help by context id; launchUrl below uses the same mechanism with a Url target.
            ContextualHelp help = new ContextualHelp(ContextualHelpType.ContextId, contextID);
            help.Launch();
        }


        public void launchUrl(string url)
        {
            ContextualHelp help = new ContextualHelp(ContextualHelpType.Url, url);
            help.Launch();
        }

        public void setChangesSummaryVisibility(string? changesSummaryVisibility)
        {
            try
            {
                // A null or invalid visibility string either deserializes to null, so nothing
                // happens, or throws and is reported.
                JSChangesSummaryVisibilityChange? vis = JsonConvert.DeserializeObject<JSChangesSummaryVisibilityChange>(changesSummaryVisibility);
                if(vis != null && Controller.CacheDataManager != null)
                {
                    Autodesk.Revit.DB.Document? doc = Controller.CacheDataManager.CurrentDoc;
                    if (doc != null)
                    {
                        // Each filter flag is the negation of the page's matching "On" flag:
                        // AddedOn true, ModifiedOn false, DeletedOn true gives Added false,
                        // Modified true, Deleted false.
                        ChangesContext.Filter changesFilter = new ChangesContext.Filter()
                        {
                            Added = !vis.AddedOn,
                            Modified = !vis.ModifiedOn,
                            Deleted = !vis.DeletedOn
                        };

                        Controller.SetChangesFilterContext(doc, changesFilter);
                    }
                }                
            }
            catch(Exception ex)
            {
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(ex.Message, "Alex Sample", "09-Aug-2023");
            }
        }

        public void setSelectedItemIdForModel(string item, string modelContext)
        {
            try
            {
                // Passes the item and model context straight back to the page's registered
                // selection callback; nothing is stored on the Revit side.
                JavaScriptHelper.InvokeJavaScriptCallback(_rvtGetSelectedChangedObjectsCallback, new object[] { item, modelContext});
            }
            catch (Exception ex)
            {
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(ex.Message, "Alex Sample", "09-Aug-2023");
            }
        }

        public void setSelectedItemDataForModel(string? itemData, string? modelContext)
        {
            try
            {
                // Both arguments are JSON; modelContext may deserialize to null and is still
                // passed on to the Controller.
                JSTreeItemData? sticd = JsonConvert.DeserializeObject<JSTreeItemData>(itemData);
                JSModelVersions? smc = JsonConvert.DeserializeObject<JSModelVersions>(modelContext);
                if (sticd != null)
                {
                    List<JSChangedObject> iis = new List<JSChangedObject>();
                    if (sticd.Objects != null)
                    {
                        // Copied into a new list so an item without Objects gives an empty list
                        // instead of null.
                        iis = new List<JSChangedObject>(sticd.Objects);
                    }

                    // An item with no changed objects leaves the Controller's selection untouched.
                    if (iis.Any() && Controller.CacheDataManager != null)
                    {
                        Autodesk.Revit.DB.Document? doc = Controller.CacheDataManager.CurrentDoc;
                        if (doc != null)
                        {
                            // ToHashSet collapses duplicate objects according to JSChangedObject's
                            // equality before the Controller receives them.
                            Controller.SetSelectedObjectsContext(doc, sticd.ItemId, iis.ToHashSet(), smc);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(ex.Message, "Alex Sample", "09-Aug-2023");
            }
        }

        public void instrumentData(string data)
        {
            try
            {
                // Expects a waypoint name plus a list of name/value attributes; a missing or empty
                // waypoint ends processing here.
                JSADPWaypoint adpId = JsonConvert.DeserializeObject<JSADPWaypoint>(data);
                if (adpId != null && !string.IsNullOrEmpty(adpId.Waypoint))
                {
                    Dictionary<string, string> attrs = new Dictionary<string, string>();
                    if (adpId.Attributes != null)
                    {
                        foreach (var attr in adpId.Attributes)
                        {
                            if (!string.IsNullOrEmpty(attr.Name))
                            {
                                // Indexer assignment lets a later attribute overwrite an earlier
                                // one with the same name: [{a,1},{a,2}] leaves a=2. Attributes
                                // with empty names are dropped.
                                attrs[attr.Name] = attr.Value;
                            }
                        }
                    }
                    // A waypoint is sent only when at least one named attribute survives, so a
                    // waypoint without attributes is never recorded.
                    if (attrs.Any())
                    {
                        Controller.Instrument(adpId.Waypoint, attrs);
                    }
                }
            }
            catch (Exception ex)
            {
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(ex.Message, "Alex Sample", "05-Dec-2023");
            }
        }

        public string getSupportedFileExtensions()
        {
            List<string> supportedExts = new List<string>()
            {
                "rvt",
                "dwg",
                "ifc",
                "nwc",
                "nwd"
            };

            // Returns a JSON array of lower-case extensions without dots:
            // ["rvt","dwg","ifc","nwc","nwd"].
            return JsonConvert.SerializeObject(supportedExts);
        }

        public bool isLoginValid()
        {
            bool re = false;
            // With no web-services instance available the login counts as invalid.
            AdWebServicesBase? boss = AdWebServicesBase.GetInstance();
            if (boss != null)
            {
                // Valid only when logged in and the login has not expired.
                re = (boss.IsLoggedIn() && !boss.IsLoginExpired());
            }

            return re;
        }

        public void login()
        {
            // Skips the login prompt when isLoginValid already reports a valid session.
            if (!isLoginValid())
            {
                AdWebServicesBaseUI.GetInstance().Login();
            }
        }

        public void handleNoInternetRetry()
        {
            try
            {
                // if it has internet but the page is still not online, try loading the online page
                if (NetworkInterface.GetIsNetworkAvailable() && this.Controller != null)
                {
                    this.Controller.LoadOnlinePage();
                }
            }
            catch(Exception ex)
            {
                Application.PostInHouseDbgWarn(ex.Message, "Sam Example", "08-Jun-2023");
            }
        }

        public void onAppInitialized()
        {
            if (Controller != null)
            {
                // The page calls this once its script is ready, which lets the Controller start
                // work that needs the page.
                Controller.OnPageInitialized();
            }
        }

        public void setThemeDataUpdatedCallback(object javascriptCallback)
        {
            // Disposes the previous wrapper before replacing it, so the page can register again
            // without leaving the old callback alive; the null-conditional handles the first
            // registration. The other set...Callback methods follow the same pattern.
            _rvtThemeDataUpdatedCallback?.Dispose();
            _rvtThemeDataUpdatedCallback = _webControl.CreateJavaScriptCallback(javascriptCallback);
        }

        public void setCoordinationModelsUpdateAllCallback(object javascriptCallback)
        {
            _rvtCoordinationModelsUpdateAllCallback?.Dispose();
            _rvtCoordinationModelsUpdateAllCallback = _webControl.CreateJavaScriptCallback(javascriptCallback);
        }

        public void setCoordinationModelsAddedOrModifiedCallback(object javascriptCallback)
        {
            _rvtCoordinationModelsAddedOrModifiedCallback?.Dispose();
            _rvtCoordinationModelsAddedOrModifiedCallback = _webControl.CreateJavaScriptCallback(javascriptCallback);
        }

        public void setCoordinationModelsDeletedCallback(object javascriptCallback)
        {
            _rvtCoordinationModelsDeletedCallback?.Dispose();
            _rvtCoordinationModelsDeletedCallback = _webControl.CreateJavaScriptCallback(javascriptCallback);
        }

        public void setShowLoadingCallback(object javascriptCallback)
        {
            _rvtShowLoadingCallback?.Dispose();
            _rvtShowLoadingCallback = _webControl.CreateJavaScriptCallback(javascriptCallback);
        }

        public void setEventCallback(object javascriptCallback)
        {
            _rvtEventCallback?.Dispose();
            _rvtEventCallback = _webControl.CreateJavaScriptCallback(javascriptCallback);
        }

        public void setGetSelectedChangedObjectsCallback(object javascriptCallback)
        {
            _rvtGetSelectedChangedObjectsCallback?.Dispose();
            _rvtGetSelectedChangedObjectsCallback = _webControl.CreateJavaScriptCallback(javascriptCallback);
        }

        public void setModelVersionsContext(string? modelVersionsContext)
        {
            if(Controller != null)
            {
                JSModelVersions? context = null;
                // An empty or null string leaves context null rather than passing it to the JSON
                // parser.
                if (!string.IsNullOrEmpty(modelVersionsContext))
                {       
                    context = JsonConvert.DeserializeObject<JSModelVersions>(modelVersionsContext);
                }

                // set context in the controller no matter if context is null or not
                // if context is null, then the Changes Review was opened but no models has been selected to see the changes between versions 
                if (Controller.CacheDataManager != null)
                {
                    // The document may be null here and is passed through as is.
                    Autodesk.Revit.DB.Document? doc = Controller.CacheDataManager.CurrentDoc;
                    Controller.SetModelVersionsContext(doc, context);
                }
            }
        }
        #endregion

        /// <summary>
        /// Pushes to the page only when the theme actually changes, so repeated ThemeChanged events
        /// with the same value cause no script call.
        /// </summary>
        public void UpdateTheme(UITheme currentThemeData)
        {
            if(currentThemeData != _themeData)
            {
                _themeData = currentThemeData;
                // Sent as the enum value, which matches the integer form getCurrentTheme returns.
                JavaScriptHelper.InvokeJavaScriptCallback(_rvtThemeDataUpdatedCallback, new object[] {_themeData});
            }
        }

        public void AllCoordinationModelsUpdatedCallback(List<JSCoordinationModel> cms, JSModelVersions? ctx)
        {
            // Always sent, even with an empty list, so the page can replace its whole model set
            // together with the current version context.
            var jscmc = new { CoordinationModels = cms, Context = ctx };
            JavaScriptHelper.InvokeJavaScriptCallback(_rvtCoordinationModelsUpdateAllCallback, new object[] { JsonConvert.SerializeObject(jscmc) });
        }

        public void CoordinationModelsAddedOrUpdatedCallback(Dictionary<string, JSCoordinationModel> addedOrUpdated)
        {
            if (addedOrUpdated != null && addedOrUpdated.Count > 0)
            {
                JSChangesReviewInteropData coord = new JSChangesReviewInteropData();
                // Only the dictionary values are sent; the keys do not reach the page.
                coord.CoordinationModels = new List<JSCoordinationModel>(addedOrUpdated.Values);
                JavaScriptHelper.InvokeJavaScriptCallback(_rvtCoordinationModelsAddedOrModifiedCallback, new object[] { JsonConvert.SerializeObject(coord) });
            }
        }

        public void CoordinationModelsDeletedCallback(List<string>? deleted)
        {
            // A null or empty list sends nothing, so the page only hears about actual deletions.
            if (deleted != null && deleted.Count > 0)
            {
                JavaScriptHelper.InvokeJavaScriptCallback(_rvtCoordinationModelsDeletedCallback, new object[] { JsonConvert.SerializeObject(deleted) });
            }
        }

        public void ShowLoadingCallback(bool showLoading)
        {
            // The flag goes to the page as a plain boolean, not as JSON text like the other
            // pushes.
            JavaScriptHelper.InvokeJavaScriptCallback(_rvtShowLoadingCallback, new object[] { showLoading });
        }

    }
}
