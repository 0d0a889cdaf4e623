using System;
using Autodesk.Revit.ApplicationServices;
using System.IO;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
#if REVIT2026_OR_GREATER
using UserInterfaceUtility.Framework.Processes;
#else
using DBManagedServices;
#endif
using System.Threading;
using System.Net.NetworkInformation;

namespace SharedViews
{
    class RetryHelper
    {
        public static async Task<T> Retry<T1, T2, T3, T>(Func<T1, T2, T3, Task<T>> taskFunc, T1 arg1, T2 arg2, T3 arg3, int retryCount = 2)
        {
            int interval = 2;
            while (true)
            {
                try
                {
                    return await taskFunc(arg1, arg2, arg3);
                }
                catch (AggregateException ae)
                {
                    HandleException(ae.InnerException, ref retryCount, ref interval);
                }
                catch (Exception e)
                {
                    HandleException(e, ref retryCount, ref interval);
                }
            }
        }
      
        private static void HandleException(Exception ex, ref int retryCount, ref int interval)
        {
            if (ex is TaskCanceledException || ex is OperationCanceledException || retryCount-- <= 0)
            {
                    throw ex;
            }

            Thread.Sleep(TimeSpan.FromSeconds(interval));
            interval = interval * 2;
            
            Utility.LogJournal("Retry...");
        }
    }

    class Utility
    {
        public static bool IsAdSSOLoginValid()
        {
            Autodesk.Revit.AdWebServicesBase adAuth = Autodesk.Revit.AdWebServicesBase.GetInstance();
            return adAuth != null && adAuth.IsLoggedIn() && !adAuth.IsLoginExpired();
        }

        public static string getAdSSOOAuth2AccessToken()
        {
            string oAuthToken = Autodesk.Revit.AdWebServicesBase.GetInstance().GetOAuth2AccessToken();
            SharedViews.Utility.LogJournal($"Token size = {oAuthToken?.Length}");
            return oAuthToken;
        }

        // true if the current active view is a 3DView
        public static bool Is3dView(Autodesk.Revit.UI.UIApplication uiApp)
        {
            return (uiApp.ActiveUIDocument.ActiveGraphicalView is View3D);
        }

        public static bool CheckFileSave(Document document)
        {
            bool needSave = false;
            
            if (document.IsModelInCloud)
            {
                needSave = isModified(document);
            }
            else
            {
                needSave = isNewRevitFile(document) || isModified(document) || isUpgradedFile(document);
            }

            return !needSave;
        }

        private static bool isNewRevitFile(Document document)
        {
            // e.g. empty project has no path name
            return document.PathName == "";
        }

        private static bool isModified(Document document)
        {
            // when new content is added, e.g. a new wall is introduced, isModified property becomes true.
            return document.IsModified;
        }

        private static bool isUpgradedFile(Document document)
        {
            // NOTE: cannot use isModified to detect upgraded file
            // because isModified is false for upgraded file if only the upgraded file is opened.
            string fileName = document.PathName;
            if (!File.Exists(fileName))
            {
                return false;
            }

            try
            {
                BasicFileInfo info = BasicFileInfo.Extract(fileName);
                DocumentVersion fileVersion = info.GetDocumentVersion();
                DocumentVersion documentVersion = Document.GetDocumentVersion(document);
                return !documentVersion.IsEqual(fileVersion);
            }
            catch (Exception e)
            {
                SharedViews.Utility.LogJournal("SharedViews isUpgradedFile Compare File Version Exception : " + e.Message);
                return true;
            }
        }

        public static async Task<bool> IsConnectionAvailable()
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                using (HttpResponseMessage response = await httpClient.GetAsync(new Uri(@"https://www.gstatic.com/generate_204")))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
            
        public static void LogJournal(string message, bool verboseModeOnly = false)
        {
            if (!verboseModeOnly || Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("VerboseSharedViews"))
            {
                UIFrameworkServices.JournalService.outputComment(message);
            }
        }

        /// <summary>
        /// Return true if the debug mode is expected to keep the intermediate files.
        /// </summary>
        /// <returns>True if the debug mode ReserveIntermediateOutput is turned on</returns>
        public static bool ShouldReserveIntermediateOutput()
        {
            return Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("ReserveIntermediateOutput");
        }

        public static string GetContactSupportUrl(Document document)
        {
            string localCode = ProductionHelper.getLanguageCode(document.Application.Language, ProductionHelper.LanguageTag.Custom_BCP47_lc);

            // base url
            string url = "https://knowledge.vendor.example/";

            // add language code except English
            if (localCode != "en")
                url += $"{localCode}/contact-support";
            else
                url += "contact-support";

            return url;
        }
    }

    internal class HttpException : System.Exception
    {
        public HttpStatusCode HttpStatusCode { get; set; }

        public HttpException(HttpStatusCode httpStatusCode)
        {
            HttpStatusCode = httpStatusCode;
        }
    }

    internal class ExtractInternalException : System.Exception
    {
        public ExtractInternalException(string msg) : base(msg)
        {

        }
    }
}
