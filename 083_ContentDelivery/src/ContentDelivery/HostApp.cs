using System;
using System.Collections.Generic;

using System.Windows;
using System.Runtime.InteropServices;

using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;

using AddInJournalClient;

using Newtonsoft.Json;
using UIFrameworkServices;
using UserInterfaceUtility.Framework.APIHandlers;
using UserInterfaceUtility.Framework.Auth;

// declaration of exposed COM member funcitons.
namespace ContentDelivery
{
    /// <summary>
    /// No class interface is generated, so the web browser reaches these methods through late
    /// binding by name. Renaming a public method breaks the script calls that use it.
    /// </summary>
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [ComVisibleAttribute(true)]
    public class HostApp
    {
        //////////////////////////////////////////////////////////////////////////////
        /// Fields
        //////////////////////////////////////////////////////////////////////////////
        private ExternalEventsManager m_extEventsMgr;
        // Kept as an object, so that HostApp loads where the window's WPF base can't.
        private object m_mainWindowObject;
        private ContentDeliveryUI.ContentDeliveryDialog m_mainWindow => (ContentDeliveryUI.ContentDeliveryDialog)m_mainWindowObject;

        private static HostApp _instance;

        private string m_appStorage = "";

        private string m_homePage = "";
        private object syncHome = new object();

        //////////////////////////////////////////////////////////////////////////////
        /// Properties
        //////////////////////////////////////////////////////////////////////////////

        public string HomePage
        {
            get
            {
                // The home page may be read and written from different threads, so both accessors
                // take the same lock. The other properties have no lock.
                lock (syncHome) { return m_homePage; }
            }
            set
            {
                lock (syncHome) { m_homePage = value; }
            }
        }

        public string Language { get; set; }
        public string ProductType { get; set; }
        public string VersionBuild { get; set; }
        public Dictionary<string, string> Categories { get; set; }

        /// <summary>
        /// -1 means no startup time has been set yet.
        /// </summary>
        public long StartupTime { get; set; } = -1;

        //////////////////////////////////////////////////////////////////////////////
        /// Exposed member functions
        //////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Get Revit feature context. Used to determine which cloud instance will be used.
        /// </summary>
        /// <returns>Feature name</returns>
        public string getRevitFeature()
        {
            // One of values defined in Revit Config\ServiceSettings.xml
            return "laf";
        }

        /// <summary>
        /// Checks whether specified debug mode has been set
        /// </summary>
        /// <returns>bool isDebugModeEnabled</returns>
        public bool isDebugModeEnabled(String debugModeName)
        {
            // return when debug mode has been set
            return Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet(debugModeName);
        }

        /// <summary>
        /// Get OAuth2 token
        /// </summary>
        /// <returns>OAuth2 token as string</returns>
        public string getOAuth2Token()
        {
            // Each call signs in again if the session is missing or expired, and throws rather
            // than returning an empty token, so the web page sees a failure instead of an unusable
            // empty token.
            Autodesk.Revit.AdWebServicesBase awsBase = Autodesk.Revit.AdWebServicesBase.GetInstance();
            if (awsBase == null)
            {
                throw new System.Exception("No AdWebServicesBase instance");
            }
            if (!awsBase.IsLoggedIn() || awsBase.IsLoginExpired())
            {
                if (!AuthWorkflows.HandleSSOForCloudWorkflow())
                    throw new System.Exception("Login failure");
            }
            string token = awsBase.GetOAuth2AccessToken();
            if (string.IsNullOrEmpty(token))
                throw new Exception("GetOAuth2Token failed");

            return token;
        }

        /// <summary>
        /// Checks whether AWS is using staging server
        /// </summary>
        /// <returns></returns>
        public bool isUsingStagingServer()
        {
            // Stays false when there is no AdWebServicesBase instance, so a missing instance
            // counts as the production server instead of throwing as getOAuth2Token does.
            bool isUsingStagingServer = false;

            Autodesk.Revit.AdWebServicesBase awsBase = Autodesk.Revit.AdWebServicesBase.GetInstance();
            if ( awsBase != null )
            {
                isUsingStagingServer = awsBase.IsUsingStagingServer();
            }

            return isUsingStagingServer;
        }

        public bool isNotificationPermanentlyDismissed()
        {
            // Only the exact ini value "1" counts as dismissed. A missing key or any other value
            // keeps the banner.
            string hideBannerConfigState = Autodesk.Revit.ApplicationServices.Application.ReadRevitIniString("Misc", "LoadAutodeskFamilyHideContentDownloadBanner");
            return hideBannerConfigState == "1";
        }
        public void setNotificationDismissed()
        {
            Autodesk.Revit.ApplicationServices.Application.WriteRevitIniString("Misc", "LoadAutodeskFamilyHideContentDownloadBanner", "1");
        }
        /// <summary>
        /// Gets language for localization (e.g. en-US)
        /// </summary>
        /// <returns></returns>
        public string getLanguage()
        {
            return Language;
        }

        /// <summary>
        /// Gets product type (e.g. PROD3, PROD4 or PROD18)
        /// </summary>
        /// <returns></returns>
        public string getProductType()
        {
            return ProductType;
        }

        /// <summary>
        /// Gets a string representing the version and build number of this application instance (e.g. 26.0.60.11)
        /// </summary>
        /// <returns></returns>
        public string getVersionBuild()
        {
            return VersionBuild;
        }

        /// <summary>
        /// Gets a stringified copy of the Categories array sent on intialization
        /// </summary>
        /// <returns></returns>
        public string getCategories()
        {
            // Null Categories serializes to the JSON text "null", not an empty object.
            return JsonConvert.SerializeObject(Categories);
        }
        /// <summary>
        /// returns planned startup time in milliseconds (for performance measuring)
        /// </summary>
        /// <returns></returns>
        public long getStartupTime()
        {
            return StartupTime;
        }

        /// <summary>
        /// Gets absolute folder path of where downloaded content should be stored.
        /// </summary>
        /// <returns>Absolute folder path of where downloaded content should be stored.</returns>
        public string getAppStorage()
        {
            return m_appStorage;
        }

        public void setAppStorage(string appStorage)
        {
            m_appStorage = appStorage;
        }

        public void onCancel()
        {
            if (this.m_mainWindow == null)
            {
                return;
            }
            // The web browser calls in from outside the dialog's thread, so the close is queued on
            // the window's dispatcher. The null check inside runs again because the reference may
            // be cleared between queuing and running.
            this.m_mainWindow.Dispatcher.BeginInvoke(
                new Action(() => {
                    if (null == m_mainWindow)
                    {
                        logJournalComment("m_mainWindow was null");
                        return;
                    }

                    m_mainWindow.Close();
                }),
                null);
        }

        public void onLoad(string contentData)
        {
            if (this.m_mainWindow == null)
            {
                return;
            }

            this.m_mainWindow.Dispatcher.BeginInvoke(
                new Action(() => {

                    if (null == m_mainWindow)
                    {
                        logJournalComment("m_mainWindow was null");
                        return;
                    }
                    //set to false at the beginning of the download
                    //change it to true when executing the actual load
                    m_mainWindow.ContentData = contentData;
                    // The dialog reads ExecuteLoad after it closes to decide whether to load
                    // ContentData, so both must be set before Close is called.
                    m_mainWindow.ExecuteLoad = true;
                    m_mainWindow.Close();

                }), null);
        }

        public void onLoadMulti()
        {
            if (this.m_mainWindow == null)
            {
                return;
            }

            this.m_mainWindow.Dispatcher.BeginInvoke(
                new Action(() => {

                    if (null == m_mainWindow)
                    {
                        logJournalComment("m_mainWindow was null");
                        return;
                    }
                    // Closing waits for the journal event callback, so the dialog only closes once
                    // the download-finished entry is written.
                    JournalWriter.WriteAsyncEvent("Content Delivery: Download finished.", () => {
                        //set to false at the beginning of the download
                        //change it to true when executing the actual load
                        m_mainWindow.ExecuteLoad = true;
                        m_mainWindow.Close();
                    }, -1);
                }), null);
        }

        public void onClearDownloaded()
        {
            // Runs directly on the calling thread, without the null check or dispatcher hop used
            // by the other callbacks.
            m_mainWindow.ClearDownloadFolder();
        }

        /// <summary>
        /// Writes to the journal file
        /// </summary>
        /// <param name="eventStr">Event string</param>
        public void journalEvent(string eventStr)
        {
            // Unlike the other callbacks this blocks the caller until the journal write is queued
            // on the window's thread, and it assumes the main window has been set.
            this.m_mainWindow.Dispatcher.Invoke(
                new Action(() => {
                    JournalWriter.WriteAsyncEvent(string.Format("Content Delivery: {0}", eventStr), () => { }, -1);
                }));
        }

        /// <summary>
        /// Writes one piece of ADP data.
        /// </summary>
        /// <param name="key">Key to write</param>
        /// <param name="value">Value to associate with the key being written</param>
        public void collectADPData(string key, string value)
        {
            // One key and value are wrapped in a one-entry dictionary so single and batch writes
            // go through the same analytics call.
            ContentDeliveryAnalytics.Instance.collectADPData(new Dictionary<string, string> { { key, value } });
        }

        /// <summary>
        /// Writes multiple pieces of ADP data.
        /// </summary>
        /// <param name="strJSON">Dictionary of values to write</param>
        public void collectADPDataEx(string strJSON)
        {
            Dictionary<string, string> ADPDictionary = null;

            try
            {
                // Bad JSON is logged to the journal and ignored. A null result or an empty object
                // sends nothing to analytics.
                ADPDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(strJSON);
            }
            catch (Exception e)
            {
                logJournalComment(string.Format("JsonConvert exception: {0}", e.Message));
                return;
            }

            //add to AfUsage
            if (ADPDictionary != null && ADPDictionary.Count > 0)
                ContentDeliveryAnalytics.Instance.collectADPData(ADPDictionary);
        }

        public void onHelp()
        {
            if (this.m_mainWindow == null)
            {
                return;
            }
            this.m_mainWindow.Dispatcher.BeginInvoke(
                new Action(() => {
                    if (null == m_mainWindow)
                    {
                        logJournalComment("m_mainWindow was null");
                        return;
                    }

                    m_mainWindow.LaunchHelp();
                }),
                null);
        }

        public void logJournalComment(string comment)
        {
            JournalService.outputComment(comment);
        }

        //declaration of the setter method for the reference of the main window.
        public ContentDeliveryUI.ContentDeliveryDialog MainWindow { set { this.m_mainWindowObject = value; } }

        //implements the singleton design pattern for the HostApp class.
        public static HostApp Instance
        {
            // Creation is not locked, so the first call should come from a single thread.
            // Otherwise two instances could be built.
            get
            {
                if (_instance == null)
                {
                    _instance = new HostApp();

                    //initialize the external event Manager.
                    _instance.m_extEventsMgr = ExternalEventsManager.Instance;
                }
                return _instance;
            }
        }

        public HostApp()
        {

        }
    }
}
