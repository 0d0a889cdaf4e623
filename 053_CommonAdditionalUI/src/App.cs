/*
 * Adds a profile prompt to Revit when the ini value DoDEnvironment_DisableCloud is 0 and the web
 * service does not report the federal cloud. In that case it hooks application initialization and
 * binds a debug command to the profile dialog. At initialization it needs Identity.ini in the base
 * directory and a reachable profile page. It then runs RunProfileFetch on a worker thread and
 * blocks for the result. The dialog opens when a stored or freshly fetched last-modified date is
 * at least lastModified365Days old. Dates come from a GraphQL POST, are found by a recursive key
 * search, and are stored on ProfileMFEHelper.Instance.Profile. The dismiss date and duration
 * written when the dialog closes decide whether later runs check again.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UIFrameworkServices;
using UserInterfaceUtility.Framework.Locale;

namespace CommonAdditionalUI
{
    public class App : IExternalApplication
    {
        /// <summary>
        /// Raw results of one profile query. IsSuccess stays false unless a success response was
        /// read and searched, so a failed POST returns null strings and false. ErrorMessage is
        /// filled only when a non-success body could be read.
        /// </summary>
        public class LastModifiedResult
        {
            public string IndustryLastModifiedStr { get; set; }
            public string RoleLastModifiedStr { get; set; }
            public string ErrorMessage { get; set; }
            public bool IsSuccess { get; set; }
        }
        /// <summary>
        /// Cached result of IsFederalEnvironment. It stays null while undetermined, so a null
        /// service instance is asked again on the next call.
        /// </summary>
        private bool? isFedRampEnabled;
#pragma warning disable CS8618
        /// <summary>
        /// Assigned only on the cloud path in OnStartup, so it stays null when the feature is
        /// disabled. ProfileMFEDlg builds its page URLs and Accept-Language header from it.
        /// </summary>
        public static string Language
        {
            get;
            protected set;
        }

        /// <summary>
        /// Set first thing in OnStartup. Every static method here that writes a journal comment
        /// dereferences it, so they must not run before startup.
        /// </summary>
        public static UIControlledApplication UIControlApp
        {
            get;
            private set;
        }
#pragma warning restore CS8618

        /// <summary>The production profile page's host: the setting ProfilePageEndpoint, else the service's own.</summary>
        internal static string ProfilePageAddress => ConfigurationManager.AppSettings["ProfilePageEndpoint"] ?? "https://mfe.profile.example";

        public static string GetCurrentUsersAddinsDataFolderPath()
        {
            return UIControlApp.ControlledApplication.CurrentUsersAddinsDataFolderPath;
        }

        /// <summary>
        /// Returns the cached answer after the first definite result. An exception caches false and
        /// is written to the journal, so a failing service is not asked again.
        /// </summary>
        internal bool IsFederalEnvironment()
        {
            if (isFedRampEnabled.HasValue)
            {
                return isFedRampEnabled.Value;
            }

            try
            {
                AdWebServicesBase webServicesBase = AdWebServicesBase.GetInstance();
                // If GetInstance returns null, the field stays null and this call reports
                // non-federal.
                if (webServicesBase is not null)
                {
                    isFedRampEnabled = webServicesBase.Environment == AdWebServicesEnvironment.FederalCloud;
                }
            }
            catch (Exception ex)
            {
                isFedRampEnabled = false;
                JournalService.outputComment("IsFederalEnvironment failed due to " + ex.Message);
            }

            // A null service instance leaves the cache empty, and this call reports non-federal.
            return isFedRampEnabled ?? false;
        }

        public Result OnStartup(UIControlledApplication uiApp)
        {
            UIControlApp = uiApp;

            // The ini value defaults to 0 when absent. Any nonzero value skips every subscription
            // below, so neither the startup check nor the command binding exists.
            int disableCloud = Application.ReadRevitIniInteger("Misc", "DoDEnvironment_DisableCloud", 0);
            if (disableCloud == 0 && !IsFederalEnvironment())
            {
                // LocaleHelper has got supported and fallback language codes.
                Language = LocaleHelper.convertLanguage(uiApp.ControlledApplication.Language.ToString());

                // Add startup event handler
                uiApp.ControlledApplication.ApplicationInitialized += AppInitializedHandler;

                //try create profile dialog
                AddInCommandBinding profileMFECommandBinding =
                    uiApp.CreateAddInCommandBinding(Autodesk.Revit.UI.RevitCommandId.LookupCommandId("ID_DEBUG_DISPLAY_PROFILE_DIALOG"));
                // Replaces the built-in handling of ID_DEBUG_DISPLAY_PROFILE_DIALOG with
                // OnProfileMFEExecute, and CanProfileMFEExecute keeps it always enabled.
                profileMFECommandBinding.Executed += OnProfileMFEExecute;
                profileMFECommandBinding.CanExecute += CanProfileMFEExecute;
            }


            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication uiApp)
        {
            // Removes only the initialization handler; the command binding handlers are left
            // attached.
            uiApp.ControlledApplication.ApplicationInitialized -= AppInitializedHandler;

            return Result.Succeeded;
        }

        private void AppInitializedHandler(object sender, ApplicationInitializedEventArgs evtArgs)
        {
            try
            {
                bool showDlg = false;
                string startPath = AppDomain.CurrentDomain.BaseDirectory;
                // The automatic check runs only when Identity.ini sits in the process base
                // directory and the profile page answers with a success status.
                string filePath = Path.Combine(startPath, "Identity.ini");
                if (File.Exists(filePath) && IsNetworkAvailable())
                {
                    // RunProfileFetch runs inside Task.Run, so its awaits continue on pool threads
                    // and never need the thread that is blocked here by GetResult.
                    showDlg = Task.Run(async () =>
                    {
                        return await RunProfileFetch();
                    }).GetAwaiter().GetResult();

                    if (showDlg)
                    {
                        ProfileMFEDlg.ShowDlg();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from the dialog itself, is written to the journal and
                // startup carries on.
                UIControlApp.ControlledApplication.WriteJournalComment("Exception in RunProfileFetch: " + ex.Message, false);
            }
        }

        /// <summary>
        /// Returns whether to show the dialog and never shows it itself. If the user is not logged
        /// in, the result is false. With no profile file, it fetches dates and decides at once.
        /// With a file, it waits out the dismiss period and then defers to
        /// GetShowDlgLastModifiedDateAsync. SaveProfile is called here only when the dialog will
        /// not be shown; otherwise the dialog's OnClosed saves the fetched dates.
        /// </summary>
        private async Task<bool> RunProfileFetch()
        {
            //do not check here to show the dialog, just run to get profile last modify date
            bool showDlg = false;
            bool loggedIn = AdWebServicesBase.GetInstance().IsLoggedIn();
            if (loggedIn)
            {
                string version = AutoNameService.getProductReleaseSubNumber();
                string profilePathString = ProfileMFEHelper.GetProfileFilePath();
                DateTime currentTime = DateTime.UtcNow;
                if (!File.Exists(profilePathString))
                {
                    //for the first time running, fetch the profile last modify date and store to local file, do not check
                    //first time running, no previous run, does not check status
                    try
                    {
                        // A failed request leaves IsSuccess false. Nothing is saved then, so the
                        // next start still sees no profile file and tries again.
                        LastModifiedResult lastModifiedResult = await GetLastModifiedDateStrFromServerAsync();
                        if (lastModifiedResult.IsSuccess)
                        {
                            ConvertLastModifiedDateTimeFromStr(lastModifiedResult.IndustryLastModifiedStr, lastModifiedResult.RoleLastModifiedStr,
                                out DateTime industryLastModified, out DateTime roleLastModified);
                            ProfileMFEHelper.Instance.Profile.IndustryLastModifiedDate = industryLastModified;
                            ProfileMFEHelper.Instance.Profile.RoleLastModifiedDate = roleLastModified;

                            // A blank date string becomes DateTime.MinValue. MinValue plus
                            // lastModified365Days is far in the past, so a user with no recorded
                            // date always gets the dialog.
                            bool industryLMok = currentTime >= industryLastModified.AddDays(ProfileMFEHelper.lastModified365Days);
                            bool roleLMok = currentTime >= roleLastModified.AddDays(ProfileMFEHelper.lastModified365Days);
                            if (industryLMok || roleLMok)
                            {
                                showDlg = true;
                            }
                            else
                            {
                                ProfileMFEHelper.Instance.SaveProfile();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        UIControlApp.ControlledApplication.WriteJournalComment("Exception in GetLastModifiedDateStrFromServerAsync: " + ex.Message, false);
                    }
                }
                else
                {
                    // Only the two known durations trigger a check; any other DismissDuration
                    // leaves showDlg false.
                    if (ProfileMFEHelper.Instance.Profile.DismissDuration == TimeSpan.FromDays(ProfileMFEHelper.dismissDuration60Days))
                    {
                        //every 60 days, means if later than 60 days
                        if ((currentTime - ProfileMFEHelper.Instance.Profile.LastDismissedDate).TotalDays > ProfileMFEHelper.dismissDuration60Days)
                        {
                            try
                            {
                                showDlg = await GetShowDlgLastModifiedDateAsync();
                            }
                            catch (Exception ex)
                            {
                                UIControlApp.ControlledApplication.WriteJournalComment("Exception in GetShowDlgLastModifiedDateAsync: " + ex.Message, false);
                            }
                        }
                    }
                    else if (ProfileMFEHelper.Instance.Profile.DismissDuration == TimeSpan.FromDays(ProfileMFEHelper.dismissDuration365Days))
                    {
                        //every 365 days, means if later or queal to 365 days
                        if (currentTime >= ProfileMFEHelper.Instance.Profile.LastDismissedDate.AddDays(ProfileMFEHelper.dismissDuration365Days))
                        {
                            try
                            {
                                showDlg = await GetShowDlgLastModifiedDateAsync();
                            }
                            catch (Exception ex)
                            {
                                UIControlApp.ControlledApplication.WriteJournalComment("Exception in GetShowDlgLastModifiedDateAsync: " + ex.Message, false);
                            }
                        }
                    }
                }
            }
            return showDlg;
        }

        /// <summary>
        /// Checks the stored dates first and queries the server only when either is old enough, so
        /// recent dates return false with no network call and no save. Server dates then replace
        /// the stored ones. A true result leaves them unsaved for the dialog's OnClosed, while a
        /// false result saves them at once. A failed or throwing request returns false and keeps
        /// the old dates.
        /// </summary>
        public static async Task<bool> GetShowDlgLastModifiedDateAsync()
        {
            DateTime currentTime = DateTime.UtcNow;
            DateTime industryLastModified = ProfileMFEHelper.Instance.Profile.IndustryLastModifiedDate;
            DateTime roleLastModified = ProfileMFEHelper.Instance.Profile.RoleLastModifiedDate;
            bool industryLMok = currentTime >= industryLastModified.AddDays(ProfileMFEHelper.lastModified365Days);
            bool roleLMok = currentTime >= roleLastModified.AddDays(ProfileMFEHelper.lastModified365Days);
            if (industryLMok || roleLMok)
            {
                try
                {
                    LastModifiedResult lastModifiedResult = await GetLastModifiedDateStrFromServerAsync();
                    if (lastModifiedResult.IsSuccess)
                    {
                        ConvertLastModifiedDateTimeFromStr(lastModifiedResult.IndustryLastModifiedStr, lastModifiedResult.RoleLastModifiedStr,
                            out DateTime industryLastModifiedHost, out DateTime roleLastModifiedHost);
                        ProfileMFEHelper.Instance.Profile.IndustryLastModifiedDate = industryLastModifiedHost;
                        ProfileMFEHelper.Instance.Profile.RoleLastModifiedDate = roleLastModifiedHost;
                        bool industryLMokHost = currentTime >= industryLastModifiedHost.AddDays(ProfileMFEHelper.lastModified365Days);
                        bool roleLMokHost = currentTime >= roleLastModifiedHost.AddDays(ProfileMFEHelper.lastModified365Days);

                        if (industryLMokHost || roleLMokHost)
                        {
                            return true;
                        }
                        ProfileMFEHelper.Instance.SaveProfile();
                    }
                }
                catch (Exception ex)
                {
                    UIControlApp.ControlledApplication.WriteJournalComment("Exception in GetLastModifiedDateStrFromServerAsync: " + ex.Message, false);
                }
            }
            return false;
        }

        /// <summary>
        /// Posts a GraphQL query for the current user's profile to the UserProfileEndpoint setting,
        /// or to the staging server when the service reports staging. Without a service instance,
        /// userId and token stay null and production is used. Failures during the POST or the body
        /// read are written to the journal and returned as IsSuccess false rather than thrown.
        /// </summary>
        public static async Task<LastModifiedResult> GetLastModifiedDateStrFromServerAsync()
        {
            string prdServer = ConfigurationManager.AppSettings["UserProfileEndpoint"] ?? "https://api.userprofile.example/userprofile";
            string stgServer = "https://api.userprofile-stg.example/userprofile";
            LastModifiedResult result = new LastModifiedResult();
            AdWebServicesBase webServicesBase = AdWebServicesBase.GetInstance();
            string? userId = null;
            string? token = null;
            if (webServicesBase is not null)
            {
                userId = webServicesBase.GetUserId();
                token = webServicesBase.GetOAuth2AccessToken();
            }

            var requestPayload = new
            {
                query = @"query GetUserProfile($filter: UserProfileInput!) {
                userProfile(filter: $filter) {
                    userId
                    userName
                    personalInfo {
                      professionalInfo {
                        additionalProfessionalInfo {
                          roleId
                          roleLastModified
                          industryLastModified
                        }
                      }
                    }
                }
            }
            ",
                variables = new
                {
                    filter = new
                    {
                        userIds = new[] { userId }
                    }
                }
            };

            HttpClient client = new HttpClient();
            var jsonContent = new StringContent(JsonConvert.SerializeObject(requestPayload), Encoding.UTF8, "application/json");

            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            // The staging address is hard-coded; only the production one can be overridden in
            // configuration.
            string server = webServicesBase is not null && webServicesBase.IsUsingStagingServer() ? stgServer : prdServer;
            try
            {
                HttpResponseMessage httpResponse = await client.PostAsync(server, jsonContent);

                if (httpResponse.IsSuccessStatusCode)
                {
                    try
                    {
                        string responseString = await httpResponse.Content.ReadAsStringAsync();

                        JObject jsonObject = JsonConvert.DeserializeObject<JObject>(responseString);
                        //print request response
                        UIControlApp.ControlledApplication.WriteJournalComment("UserProfile:", false);
                        UIControlApp.ControlledApplication.WriteJournalComment(responseString, false);

                        // A missing key yields null, yet IsSuccess is still set true.
                        // ConvertLastModifiedDateTimeFromStr then turns that null into
                        // DateTime.MinValue, so an empty profile counts as out of date.
                        result.IndustryLastModifiedStr = FindValueByKey(jsonObject, "industryLastModified");
                        result.RoleLastModifiedStr = FindValueByKey(jsonObject, "roleLastModified");
                        result.IsSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        UIControlApp.ControlledApplication.WriteJournalComment("Exception in ReadAsStringAsync: " + ex.Message, false);
                    }
                }
                else
                {
                    UIControlApp.ControlledApplication.WriteJournalComment($"Error: {httpResponse.StatusCode}", false);
                    try
                    {
                        string responseString = await httpResponse.Content.ReadAsStringAsync();

                        //print request response
                        UIControlApp.ControlledApplication.WriteJournalComment(responseString, false);

                        // The status and body are kept for callers, which only check IsSuccess.
                        result.ErrorMessage = $"Error: {httpResponse.StatusCode} - {responseString}";
                        result.IsSuccess = false;
                    }
                    catch (Exception ex)
                    {
                        UIControlApp.ControlledApplication.WriteJournalComment("Exception in ReadAsStringAsync: " + ex.Message, false);
                    }
                }
            }
            catch (Exception ex)
            {
                UIControlApp.ControlledApplication.WriteJournalComment("Exception in PostAsync: " + ex.Message, false);
            }

            return result;
        }

        /// <summary>
        /// A null or whitespace string maps to DateTime.MinValue. Other strings are parsed with
        /// RoundtripKind, so a value ending in "Z" comes back with Kind Utc and compares directly
        /// with DateTime.UtcNow. Malformed text throws FormatException, which each caller catches
        /// around its call.
        /// </summary>
        public static void ConvertLastModifiedDateTimeFromStr(string industryLastModifiedStr, string roleLastModifiedStr, out DateTime industryLastModified, out DateTime roleLastModified)
        {
            industryLastModified = string.IsNullOrWhiteSpace(industryLastModifiedStr) ? DateTime.MinValue : DateTime.Parse(industryLastModifiedStr, null, DateTimeStyles.RoundtripKind);
            roleLastModified = string.IsNullOrWhiteSpace(roleLastModifiedStr) ? DateTime.MinValue : DateTime.Parse(roleLastModifiedStr, null, DateTimeStyles.RoundtripKind);
            UIControlApp.ControlledApplication.WriteJournalComment($"industryLastModified: {industryLastModified}", false);
            UIControlApp.ControlledApplication.WriteJournalComment($"roleLastModified: {roleLastModified}", false);
        }

        /// <summary>
        /// Searches depth-first in document order for the first property with this exact,
        /// case-sensitive name. A property's own name is tested before descending into its value,
        /// so an outer match wins over a nested one. Array items are searched in order. Scalars and
        /// a null token give null. The match is returned as its value's ToString, so an object
        /// value comes back as JSON text.
        /// </summary>
        public static string? FindValueByKey(JToken? token, string key)
        {
            if (token == null)
                return null;

            if (token.Type == JTokenType.Object)
            {
                foreach (var property in token.Children<JProperty>())
                {
                    if (property.Name == key)
                    {
                        return property.Value.ToString();
                    }

                    var result = FindValueByKey(property.Value, key);
                    if (result != null)
                        return result;
                }
            }
            else if (token.Type == JTokenType.Array)
            {
                foreach (var item in token.Children())
                {
                    var result = FindValueByKey(item, key);
                    if (result != null)
                        return result;
                }
            }

            return null;
        }

        private void CanProfileMFEExecute(object sender, CanExecuteEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// The manual command opens the dialog regardless of login state and stored dates, but only
        /// when the profile page answers. Otherwise it shows the error dialog.
        /// </summary>
        private void OnProfileMFEExecute(object sender, ExecutedEventArgs e)
        {
            if (IsNetworkAvailable())
            {
                ProfileMFEDlg.ShowDlg();
            }
            else {
                ProfileErrorDlg.ShowDlg();
            }
        }

        /// <summary>
        /// Makes a synchronous GET to the profile page and treats any non-success status or any
        /// exception, including a timeout, as offline. The calling thread is blocked until
        /// HttpClient answers or its timeout expires.
        /// </summary>
        private static bool IsNetworkAvailable()
        {
            try
            {
                using (var client = new HttpClient())
                {
                    using (var response = client.GetAsync(ProfilePageAddress).Result)
                    {
                        return response.IsSuccessStatusCode;
                    }
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
