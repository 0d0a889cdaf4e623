/*
 * Points a browser control at locally cached web content served under a virtual host, and checks
 * whether HTTP services respond. SetUri only subscribes a handler, and the real work happens
 * later, when the browser reports that it is initialized. The handler then finds the web-resources
 * folder, picks a version folder if none was given, and maps the virtual host onto that folder.
 * Depending on mode, it then clears browsing data or injects a script that registers the
 * ServiceWorker with the remote host, and sets the page address. IsFedRamp keeps its answer in a
 * static field shared by all calls.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Security.AccessControl;
using System.Threading.Tasks;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using System.Security.Cryptography;
namespace Autodesk.Revit.WebUI
{
    public class RevitWebUIWebBrowserControlHelper
    {
        public const string virtualHost = "https://webui.revit";
        public const string serviceWorkerScriptName = "ServiceWorker.js";
        /// <summary>
        /// Sends a GET and blocks on its result; true only for a success status, while any
        /// exception, such as an unreachable host or a malformed address, yields false.
        /// </summary>
        public static bool ServiceIsAlive(string address)
        {
            var result = false;
            try
            {
                using (var httpClient = new HttpClient())
                {
                    var task = httpClient.GetAsync(address);
                    var response = task.Result;
                    if (response.IsSuccessStatusCode)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception)
            {
                // swallow all exceptions
            }

            return result;
        }
        /// <summary>
        /// True only means a handler was attached, not that anything loaded; each call adds one
        /// more handler capturing its own arguments.
        /// </summary>
        public static bool SetUri(WebBrowserControl browser, 
            string serviceName, 
            string version = "",
            string entryPoint = "index.html",
            string queryParams = "",
            bool useLocalFile = false)
        {
            var webView2 = WebBrowserControl.Implementation == BrowserImplementation.WebView2;
            if (webView2)
            {
                // register event handler for WebView2 based WebBrowserControl
                browser.IsBrowserInitializedChanged += async (sender, args) => await OnIsBrowserInitializedChanged(sender, args, serviceName, version, entryPoint, queryParams, useLocalFile);
            }
            else
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Runs on every initialization change but acts only once the browser reports it is
        /// initialized; without the local folder, no address is set at all.
        /// </summary>
        private static async Task OnIsBrowserInitializedChanged(object sender, IsBrowerInitializedChangedEventArgs args, string serviceName, string version, string entryPoint, string queryParams, bool useLocalFile)
        {
            var browser = sender as WebBrowserControl;

            if (args.IsBrowserInitialized)
            {
                var configProvider = new RevitWebUIConfigurationProvider();
                var remoteHost = configProvider.GetBaseUri();
                if (remoteHost.EndsWith("/"))
                    remoteHost = remoteHost.Substring(0, remoteHost.Length - 1);

                var cachePath = "";
                if(GetLocalDirectory(out cachePath))
                {
                    if (version == "")
                        version = GetVersion(cachePath, serviceName);
                    browser.SetVirtualHostNameToFolderMapping(virtualHost, cachePath);

                    // If the ServiceWorker script fails its integrity check, local mode is forced,
                    // so that script is never registered.
                    if (!SwIntegrityChecker.VerifyFileIntegrity(System.IO.Path.Combine(cachePath, serviceWorkerScriptName)))
                        useLocalFile = true;

                    // queryParams is appended as is, so a caller must include its leading "?".
                    var uriLoc = $"{virtualHost}/{serviceName}/{version}/{entryPoint}{queryParams}";

                    // clear cache to older versions of the locally cached items
                    if (useLocalFile)
                        await browser.ClearBrowsingDataAsync();

                    // add ServiceWorker script to hanlder the requests to external web sites
                    else
                    {
                        var swScriptUri = $"{virtualHost}/{serviceWorkerScriptName}";
                        // The script runs for every new document, registering the worker as a
                        // module with scope '/' and the remote host as a query parameter; success
                        // or failure is only logged to the console.
                        await browser.AddScriptToExecuteOnDocumentCreated(
$@"   if(navigator.serviceWorker) {{
         navigator.serviceWorker.register(""{swScriptUri}?remoteHost={remoteHost}"", {{
               type: 'module', 
               scope: '/'
         }})
         .then(function(registration) {{
               console.log('ServiceWorker registration successful with scope: ', registration.scope);
         }})
         .catch(function(err) {{
               console.log('ServiceWorker registration failed: ', err);
         }});
   }}");
                    }

                    browser.Address = uriLoc;
                    // In local-file mode the mapped local page address is kept.
                    if (useLocalFile)
                    {
                        browser.Address = uriLoc;
                    }
                }
            }
        }
        /// <summary>
        /// Returns false, leaving cachePath null, when the folder beside the application base
        /// directory is missing or reading its access control throws.
        /// </summary>
        private static bool GetLocalDirectory(out string cachePath)
        {
            cachePath = null;
            var dirPath = AppDomain.CurrentDomain.BaseDirectory + "web-resources";
            try
            {
                var dirExists = Directory.Exists(dirPath);
                if (dirExists)
                {
                    DirectorySecurity securityDirectory = new DirectoryInfo(dirPath).GetAccessControl();
                }
                else
                {
                    // if the directory is not existing
                    return false;
                }
            }
            // catch Unauthorized
            catch (UnauthorizedAccessException unAuthEx)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }

            cachePath = dirPath;
            return true;
        }
        /// <summary>
        /// Uses the name of the first subfolder listed under the service folder; returns an empty
        /// string when that folder is missing or has no subfolders.
        /// </summary>
        private static string GetVersion(string cachePath, string serviceName)
        {
            var version = "";
            String servicePath = Path.Combine(cachePath, serviceName);
            if (Directory.Exists(servicePath))
            {
                var versionList = Directory.GetDirectories(servicePath);
                if (versionList.Length > 0)
                {
                    // take the first as a temporary approach.

                    version = Path.GetFileName(versionList[0]);
                }
            }
            return version;
        }
        /// <summary>
        /// If no web-services instance exists, the field stays null, so false is returned now and
        /// the lookup is retried next call; an exception caches false for good.
        /// </summary>
        public static bool IsFedRamp()
        {
            if (_isFedRampEnabled.HasValue)
                return _isFedRampEnabled.Value;

            try
            {
                var adWebServices = AdWebServicesBase.GetInstance();
                if (adWebServices != null)
                    _isFedRampEnabled = adWebServices.Environment == AdWebServicesEnvironment.Fedramp;
            }
            catch (Exception)
            {
                _isFedRampEnabled = false;
            }


            if (_isFedRampEnabled == null)
                return false;
            else
                return _isFedRampEnabled.Value;
        }
        /// <summary>
        /// Null means the environment has not been determined yet.
        /// </summary>
        private static bool? _isFedRampEnabled;
    }
}
