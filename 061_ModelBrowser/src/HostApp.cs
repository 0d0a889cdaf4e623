/*
 * Exposes host methods to JavaScript running in an embedded browser control, routing page calls to
 * Revit application services, sign-in, recent files and cloud model versioning and management
 * clients. Calls that touch the browser or the UI are queued onto the browser's dispatcher with
 * BeginInvoke, so they return to the script before the work runs. Asynchronous service calls go
 * through PromiseHelper, which receives script callback objects that the browser control has
 * turned into callbacks and is given the tasks to report on. Settings and URLs mostly come from
 * ModelBrowserApplication.Utility or ProductInfo, and maps and lists reach the script as JSON
 * strings. Instance state is the browser control, a per-instance Guid and a settable product info
 * property.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using System.Windows;
using Newtonsoft.Json;
using UIFrameworkServices;
using ModelBrowser.Journal;
using Autodesk.Revit.UI;
using Autodesk.Revit.Config.Client;
using System.Collections;
using Autodesk.Revit.ApplicationServices;
using UserInterfaceUtility.Framework.APIHandlers;
using System.Windows.Controls;
using System.Threading.Tasks;
using ApplicationException = Autodesk.Revit.Exceptions.ApplicationException;
using Autodesk.UI.Windows.WebOnDesktop;

namespace ModelBrowser
{
    // The public COM visible class. It provides a general way of accessing Revit API for javascript
    // callers because Revit API has been implemented in native .Net dll (RevitAPI.dll).
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public sealed class HostApp
    {
        /// <summary>
        /// Set once in the constructor. Dispatching methods use the null-conditional operator, so a
        /// null browser turns them into no-ops, while the publish and query methods call it without
        /// a check and so need a non-null browser.
        /// </summary>
        private readonly WebBrowserControl browser;

        /// <summary>
        /// Generated once when the instance is created, so each HostApp instance carries its own
        /// value.
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();
        // Ctor
        public HostApp(WebBrowserControl webBrowserControl)
        {
            browser = webBrowserControl;
        }

        public bool isLoginValid()
        {
            // During journal playback the answer is always false, whatever the live sign-in state
            // is, so playback does not depend on it.
            if (JournalService.filePlaying())
                return false;
            return ModelBrowserApplication.Utility.IsLoginValid();

        }

        // Login if logged in state is not valid
        public void login()
        {
            // Because isLoginValid is false during journal playback, Login is called on every
            // invocation while a journal plays.
            if (!isLoginValid())
            {
                Autodesk.Revit.AdWebServicesBaseUI.GetInstance().Login();
            }
        }

        public void saveAsDialogOnOK(string jsonString)
        {
            // The JSON is parsed on the calling thread before dispatching, so malformed input
            // throws back to the script caller instead of failing later on the dispatcher.
            var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);
            // BeginInvoke only queues the handler and returns at once. If browser is null nothing
            // is queued and the parsed parameters are dropped.
            browser?.Dispatcher.BeginInvoke(new Action(() =>
            {
                SaveAsDialogHelper.OnOK(browser, parameters);
            }));
        }

        public void saveAsDialogOnCancel()
        {
            // Queued the same way as the OK handler, so the script returns before the cancel
            // handling runs.
            browser?.Dispatcher.BeginInvoke(new Action(() =>
            {
                SaveAsDialogHelper.OnCancel(browser);
            }));
        }

        public string getOAuth2Token()
        {
            string token = null;
            Autodesk.Revit.AdWebServicesBase adws = Autodesk.Revit.AdWebServicesBase.GetInstance();
            if (adws != null)
            {
                token = adws.GetOAuth2AccessToken();
            }
            // A null or empty token becomes an exception, and so does a missing service instance,
            // because token then stays null. The script never receives an empty token.
            if (token == null || token.Length == 0)
            {
                throw new System.Exception("GetOAuth2Token failed");
            }
            return token;
        }

        public string getUserId()
        {
            string userId = null;
            Autodesk.Revit.AdWebServicesBase adws = Autodesk.Revit.AdWebServicesBase.GetInstance();
            if (adws != null)
            {
                userId = adws.GetUserId();
            }
            else
            {
                // The exception is raised only when the service instance is missing. A null user
                // id returned by the service is passed through unchanged.
                throw new System.Exception("GetUserId failed");
            }
            return userId;
        }

        // Check if CS is Staging server
        public bool isUsingStagingServer()
        {
            // Defaults to false when the service instance is unavailable. The insight URL methods
            // below use this result to choose between the staging and production addresses.
            bool isUsingStagingServer = false;
            Autodesk.Revit.AdWebServicesBase adws = Autodesk.Revit.AdWebServicesBase.GetInstance();
            if (adws != null)
            {
                isUsingStagingServer = adws.IsUsingStagingServer();
            }
            return isUsingStagingServer;
        }

        public string getC4RStackType()
        {
            // The value is converted with ToString, so the script receives the value's name for a
            // named enum value, not its number.
            return ModelBrowserApplication.Utility.GetC4RStackType().ToString();
        }

        // Returns the string of ADP gateway URL
        public string getC4RGatewayUrl()
        {
            return ModelBrowserApplication.Utility.getC4RGatewayUrl();
        }

        // Returns the string of ADP versioning URL
        public string getC4RVersioningUrl()
        {
            return ModelBrowserApplication.Utility.getC4RVersioningUrl();
        }

        public string getC4RGatewayUrlPerRegionMap()
        {
            // The map is serialized to a JSON string because the script side receives plain
            // strings. The three map methods below follow the same pattern.
            return JsonConvert.SerializeObject(ModelBrowserApplication.Utility.getC4RGatewayUrlPerRegionMap());
        }

        public string getC4RVersioningUrlPerRegionMap()
        {
            return JsonConvert.SerializeObject(ModelBrowserApplication.Utility.getC4RVersioningUrlPerRegionMap());
        }

        public string getC4RModelUrlPerRegionMap()
        {
            return JsonConvert.SerializeObject(ModelBrowserApplication.Utility.getC4RModelUrlPerRegionMap());
        }

        public string getDocsUrlPerRegionMap()
        {
            return JsonConvert.SerializeObject(ModelBrowserApplication.Utility.getDocsUrlPerRegionMap());
        }

        public void checkUserAuthorization()
        {
            ModelBrowserApplication.Utility.CheckUserAuthorization();
        }

        // Open a version or model
        // action: possible actions v: open version (version list), m: open model (model details)
        // item: the item identifier of the corresponding data. e.g. version id, model id
        public void openModel(string action, string item)
        {
            // OpenModelWorker reports failure with false, which is turned into an exception so the
            // script caller sees the failure. Per the comment above, action is "v" for a version
            // or "m" for a model.
            if (!OpenModelWorker.OpenModel(browser, action, item))
                throw new System.Exception("Open cloud model failed");
        }

        public void postCommand(string cmd)
        {
            // The command runs later on the dispatcher, so any exception it throws is raised there
            // and does not reach the script caller.
            browser?.Dispatcher.BeginInvoke(new Action(() =>
            {
                PostCommandHelper.Execute(cmd);
            }));
        }


        public void launchHelp(string contextID)
        {
            // The help target is treated as a context id here, while launchUrl below passes a URL
            // to the same helper.
            ContextualHelp basicHelp = new ContextualHelp(ContextualHelpType.ContextId, contextID);
            basicHelp.Launch();
        }

        public void launchUrl(string url)
        {
            ContextualHelp helpViaUrl = new ContextualHelp(ContextualHelpType.Url, url);
            helpViaUrl.Launch();
        }

        public string getAllRecentFiles(bool byGroup = true)
        {
            // The dispatcher may be null when browser is null and is passed through as is. The
            // result is indented JSON.
            var list = RecentFilesUtil.GetAllRecentFiles(browser?.Dispatcher, byGroup);
            return JsonConvert.SerializeObject(list, Formatting.Indented);
        }

        public void togglePin(string name)
        {
            RecentFilesUtil.TogglePin(name);
        }

        // The host app Revit product info
        public RevitProductInfo RevitProductInfo { get; set; }

        public string getRevitProductInfo()
        {
            // Returns an empty string rather than "null" when no product info is available. This
            // reads ModelBrowserApplication.ProductInfo, not the RevitProductInfo property above.
            string jsonString = String.Empty;

            if (ModelBrowserApplication.ProductInfo != null)
            {
                jsonString = JsonConvert.SerializeObject(ModelBrowserApplication.ProductInfo);
            }

            return jsonString;
        }

        public bool isDebugModeEnabled(string debugModeName)
        {
            return Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet(debugModeName);
        }

        public int getRevitIniInteger(string section, string entry, int defaultValue)
        {
            return Autodesk.Revit.ApplicationServices.Application.ReadRevitIniInteger(section, entry, defaultValue);
        }

        public string getLanguage()
        {
            // Falls back to "en" when either the product info or its language is null.
            return ModelBrowserApplication.ProductInfo?.Language ?? "en";
        }

        public int getModelHistoryPageSize()
        {
            return ModelBrowserApplication.Utility.ModelHistoryPageSize;
        }

        public string getProductVersion()
        {
            // Falls back to the string "2021" when the product info or its version is null.
            return ModelBrowserApplication.ProductInfo?.ProductVersion ?? "2021";
        }

        public string getDefaultLocalSavingFolder()
        {
            return RecentFileProvider.GetDefaultLocalSavingFolder();
        }
        public bool isRecentFilePageDisabled()
        {
            return RecentFileProvider.IsRecentFilePageDisabled();
        }

        public bool isShowProjectsAllVersions()
        {
            const string sectionName = "CloudModel";
            const string entryName = "ShowProjectsAllVersions";
            string value = Autodesk.Revit.ApplicationServices.Application.ReadRevitIniString(sectionName, entryName);

            // Only the exact string "1" counts as enabled. "true", " 1" or a missing entry all
            // give false.
            return value == "1";
        }

        // Check if the environment is Federal environment(CA)
        public bool isFederalEnvironment()
        {
            return ModelBrowserApplication.Utility.IsFederalEnvironment();
        }

        #region publishEvent API
        // Publish a cloud model
        public void publishModelLatestVersion(string region, string projectId, string modelId, object onSuccess, object onFailure)
        {
            // Both script callbacks are wrapped synchronously, before the asynchronous work is
            // handed to PromiseHelper.
            var onSuccessCallback = browser.CreateJavaScriptCallback(onSuccess);
            var onFailureCallback = browser.CreateJavaScriptCallback(onFailure);

            // The Guids are parsed inside the async lambda, so a malformed id faults the returned
            // task instead of throwing from this method. Analytics is recorded right after
            // Promisify returns, before the publish outcome is known.
            PromiseHelper.Promisify(onSuccessCallback, onFailureCallback, async () =>
        {
            var rcmProjectGuid = new Guid(projectId);
            var rcmModelGuid = new Guid(modelId);

            // Always use WithLinks for now
            return await ModelBrowserApplication.RcmVersioningServiceClient.publishModelLatestVersionWithLinks(region, rcmProjectGuid, rcmModelGuid).ConfigureAwait(false);
        });

            // collect analytics data
            ModelBrowserAdpAnalytics.Instance.collectPulbishCloudModelData();
        }

        public void publishModelLatestVersionWithoutLinks(string region, string projectId, string modelId, object onSuccess, object onFailure)
        {
            var onSuccessCallback = browser.CreateJavaScriptCallback(onSuccess);
            var onFailureCallback = browser.CreateJavaScriptCallback(onFailure);

            // Same flow as publishModelLatestVersion, but it calls the variant without links.
            // Analytics is again recorded without waiting for the result.
            PromiseHelper.Promisify(onSuccessCallback, onFailureCallback, async () =>
            {
                var rcmProjectGuid = new Guid(projectId);
                var rcmModelGuid = new Guid(modelId);

                return await ModelBrowserApplication.RcmVersioningServiceClient.publishModelLatestVersionWithoutLinks(region, rcmProjectGuid, rcmModelGuid).ConfigureAwait(false);
            });

            // collect analytics data
            ModelBrowserAdpAnalytics.Instance.collectPulbishCloudModelData();
        }

        public void getModelLatestVersionPublishInfo(string region, string projectId, string modelId, object onSuccess, object onFailure)
        {
            var onSuccessCallback = browser.CreateJavaScriptCallback(onSuccess);
            var onFailureCallback = browser.CreateJavaScriptCallback(onFailure);

            PromiseHelper.Promisify(onSuccessCallback, onFailureCallback, async () =>
            {
                var rcmProjectGuid = new Guid(projectId);
                var rcmModelGuid = new Guid(modelId);

                // Passes -1 as the version argument, the same value the batch method
                // getModelsPublishInfo uses.
                return await ModelBrowserApplication.RcmVersioningServiceClient.getModelVersionPublishInfo(region, rcmProjectGuid, rcmModelGuid, -1).ConfigureAwait(false);
            });
        }

        public void getModelSWCStatusAsync(string region, string projectId, string modelId, object onSuccess, object onFailure)
        {
            var onSuccessCallback = browser.CreateJavaScriptCallback(onSuccess);
            var onFailureCallback = browser.CreateJavaScriptCallback(onFailure);

            // Unlike the versioning calls, this await has no ConfigureAwait(false), so the
            // continuation resumes on the captured context if there is one.
            PromiseHelper.Promisify(onSuccessCallback, onFailureCallback, async () =>
            {
                var rcmProjectGuid = new Guid(projectId);
                var rcmModelGuid = new Guid(modelId);

                // WithGuidRegion
                return await ModelBrowserApplication.RcmManagementServiceClient.getModelSWCStatusAsync(region, rcmProjectGuid, rcmModelGuid);
            });
        }

        public void getModelsPublishInfo(string jsonString, object onSuccess, object onFailure)
        {
            IList<Task<string>> tasks = new List<Task<string>>();

            // Here the Guids are parsed synchronously in the loop. A malformed id therefore throws
            // from this method, and the entries after it get no task.
            IList<RevitFileInfo> modelPublishInfoList = JsonConvert.DeserializeObject<IList<RevitFileInfo>>(jsonString);
            foreach(RevitFileInfo modelInfo in modelPublishInfoList)
            {
                var rcmProjectGuid = new Guid(modelInfo.ProjectGuid);
                var rcmModelGuid = new Guid(modelInfo.ModelGuid);
                tasks.Add(ModelBrowserApplication.RcmVersioningServiceClient.getModelVersionPublishInfo(modelInfo.Region, rcmProjectGuid, rcmModelGuid, -1));
            }

            var onSuccessCallback = browser.CreateJavaScriptCallback(onSuccess);
            // All per-model tasks go to the list overload of Promisify together with the success
            // callback only.
            PromiseHelper.Promisify(tasks, onSuccessCallback);
        }

        public void getModelsSWCStatus(string jsonString, object onSuccess, object onFailure)
        {
            IList<Task<string>> tasks = new List<Task<string>>();

            IList<RevitFileInfo> modelPublishInfoList = JsonConvert.DeserializeObject<IList<RevitFileInfo>>(jsonString);
            foreach (RevitFileInfo modelInfo in modelPublishInfoList)
            {
                var rcmProjectGuid = new Guid(modelInfo.ProjectGuid);
                var rcmModelGuid = new Guid(modelInfo.ModelGuid);
                // Same batching as getModelsPublishInfo, using the management client's SWC status
                // call for each model.
                tasks.Add(ModelBrowserApplication.RcmManagementServiceClient.getModelSWCStatusAsync(modelInfo.Region, rcmProjectGuid, rcmModelGuid));
            }

            var onSuccessCallback = browser.CreateJavaScriptCallback(onSuccess);
            PromiseHelper.Promisify(tasks, onSuccessCallback);
        }
        #endregion publishEvent API

        // Log a comment into Revit Journal file
        public void logJournalComment(string comment)
        {
            // Writes the script's text to the Revit journal. The same service is used by
            // isLoginValid to detect playback.
            JournalService.outputComment(comment);
        }

        // This API is to avoid the error of "missing property 'setJavaScriptCallback' of dispose"
        // which will appear when debugging in chrome
        public void setJavaScriptCallback(object eventStub)
        {
        }

        public void toggleHomePage()
        {
            browser?.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The option must be toggled before the home URL is read, because GetHomePageUrl
                // gives the address for the new state. Both steps run on the dispatcher with
                // browser already known to be non-null.
                AddressHelper.ToggleUDAOption();
                browser.Address = AddressHelper.GetHomePageUrl();

                // The analytics label is taken from the resulting address. For example, an address
                // containing "udabrowser.html" is recorded as "UDA", and any other address as
                // "classic".
                if (browser.Address.Contains("udabrowser.html"))
                {
                    ModelBrowserAdpAnalytics.Instance.collectToggleHomeData("UDA");
                }
                else
                {
                    ModelBrowserAdpAnalytics.Instance.collectToggleHomeData("classic");
                }
            }));
        }

        public void collectData(string jsonString, long duration = 0)
        {
            ModelBrowserAdpAnalytics.Instance.collectData(jsonString, duration);
        }

        public int getCurrentTheme()
        {
            // Dark is kept as the fallback when reading the theme throws an ApplicationException,
            // and the failure is logged to the journal. Other exception types still propagate.
            UITheme currentTheme = UITheme.Dark;
            try
            {
                currentTheme = UIThemeManager.CurrentTheme;
            }
            catch (ApplicationException ex)
            {
                JournalService.outputComment("Failed to GetCurrentTheme: " + ex.Message);
            }

            // The theme goes to the script as its integer enum value.
            return ((int)currentTheme);
        }

        public bool isInsightEnabled()
        {
            return ModelBrowserApplication.Utility.IsInsightEnabled();
        }

        private bool SkipFetchInsightURL
        {
            get
            {
                // When this debug mode is set, the insight methods use fixed addresses and do not
                // ask Utility for them.
                return isDebugModeEnabled("TestMyinsightsForPackageBuild");
            }
        }

        public string getInsightUrl()
        {
            string url;
            // The fixed address is picked by isUsingStagingServer, so it falls back to production
            // when the sign-in service is unavailable.
            if (SkipFetchInsightURL)
            {
                url = isUsingStagingServer()? "https://insights-stg.example/mfe-inproduct-insights/current/index.html" : "https://insights.example/mfe-inproduct-insights/current/index.html";
            }
            else
            {
                url = ModelBrowserApplication.Utility.GetInsightUrl();
            }

            // Before returning, the main URL and each support URL are registered as allowed web
            // resources, skipping null or empty entries. A null or empty main URL is still
            // returned as is.
            if (!string.IsNullOrEmpty(url))
            {
                WebViewer.RegisterAllowedWebResource(url);
            }

            var urls = getInsightSupportURLs();
            foreach (var url2 in urls)
            {
                if (!string.IsNullOrEmpty(url2))
                {
                    WebViewer.RegisterAllowedWebResource(url2);
                }
            }

            return url;
        }

        public string getInsighthealthUrl()
        {
            if (SkipFetchInsightURL)
            {
                // Chosen the same way as the insight URL, but nothing is registered as an allowed
                // resource here.
                return isUsingStagingServer() ? "https://reporting-stg.example/insights/v1/health" : "https://reporting.example/insights/v1/health";
            }
            else
            {
                return ModelBrowserApplication.Utility.GetInsighthealthUrl();
            }
        }

        private IEnumerable<string> getInsightSupportURLs()
        {
            if (SkipFetchInsightURL)
            {
                // Three fixed entries, and only the third depends on the staging check.
                return new[] { 
                    "https://damassets-net.example",
                    "https://damassets-com.example",
                    isUsingStagingServer() ? "https://cfp-mfe-stg.example" : "https://cfp-mfe-prd.example" };
            }
            else
            {
                // Outside the debug mode the support URLs come from Utility. getInsightUrl skips
                // any null or empty entries among them.
                return ModelBrowserApplication.Utility.GetInsightSupportURLs();
            }
        }
    }
}
