/*
 * Shows the profile web page in a single non-modal child window parented to Revit's main window,
 * using the staging or production URL the web service selects. Only requests for that exact page
 * get the language, no-cache and bearer-token headers, and links that open new windows go to the
 * system browser. The page can reach the shared ProfileHost object. SaveDialog refetches the
 * profile dates and marks the profile as changed. OnClosed records either that save or a
 * dismissal, toggling DismissDuration, and always saves the profile that App.RunProfileFetch reads
 * on later starts.
 */
using System;
using System.Diagnostics;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit;
using Autodesk.UI.Windows;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using CommonAdditionalUI.Properties;

namespace CommonAdditionalUI
{
    public partial class ProfileMFEDlg : ChildWindow
    {
        /// <summary>
        /// Holds the only open dialog. It is cleared in OnClosed so the next ShowDlg builds a fresh
        /// window.
        /// </summary>
        private static ProfileMFEDlg? m_instance = null;
        /// <summary>
        /// Both URLs are fixed when the dialog is constructed from App.Language. CustomizeRequest
        /// matches addresses against these same strings, so any change must keep the navigation URL
        /// and the comparison identical.
        /// </summary>
        private readonly string prdUrl = $"{App.ProfilePageAddress}/?appId=YOUR_APP_ID&isCompanyHidden=true&browserView=fullpage&locale={ProfileMFEHelper.ConvertLanguageToMFE(App.Language)}&cancelText={Properties.Resources.String_Profile_Skip}";
        private readonly string stgUrl = $"https://mfe.profile-stg.example/?appId=YOUR_APP_ID&isCompanyHidden=true&browserView=fullpage&locale={ProfileMFEHelper.ConvertLanguageToMFE(App.Language)}&cancelText={Properties.Resources.String_Profile_Skip}";
        /// <summary>
        /// Set by a successful SaveDialog. It tells OnClosed that this close is not a dismissal.
        /// </summary>
        private bool isProfileModified = false;
        private ProfileMFEDlg()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            if (App.UIControlApp is not null)
            {
                SetParent(App.UIControlApp.MainWindowHandle);
            }

            // The first dialog creates the host, and later dialogs rebind the existing host to
            // themselves, so the page always talks to the current window.
            if (ProfileHost.Instance == null)
            {
                var dlghost = new ProfileHost(this);
            }
            else
            {
                ProfileHost.Instance.SetHostDlg(this);
            }

            BrowserView.RegisterHostObjects += (s, e) =>
            {
                e.RegisterHostObject("ProfileHost", ProfileHost.Instance);
            };

            BrowserView.FrameLoaded += (s, e) =>
            {
                BrowserView.Dispatcher.Invoke(new Action(() =>
                {
                    AddInJournalClient.JournalWriter.WriteAsyncEvent($"ProfileMFEDlg page navigation completed.", () => { }, -1);
                }));
            };

            // Only absolute http or https links are opened in the default browser. Every request
            // is marked handled, so no pop-up window is ever created inside the view.
            BrowserView.NewWindowRequested += (s, e) =>
            {
                if (e is not null)
                {
                    var requestEvent = e as Autodesk.UI.Windows.WebOnDesktop.Controls.NewWindowRequestedEventArgs;
                    var uri = requestEvent.Uri;
                    if (Uri.TryCreate(uri, UriKind.Absolute, out Uri? parsedUri)
                        && (parsedUri.Scheme == Uri.UriSchemeHttp || parsedUri.Scheme == Uri.UriSchemeHttps))
                    {
                        Process.Start(new ProcessStartInfo { FileName = uri, UseShellExecute = true });
                    }
                    requestEvent.Handled = true;
                }
            };
            BrowserView.CustomizeRequest += (s, e) =>
            {
                if (string.IsNullOrEmpty(e.Address))
                {
                    return;
                }
                // The address is unescaped before comparison, so an encoded form of the locale and
                // cancel text still matches. Sub-resource and other page requests return
                // untouched.
                string addr = Uri.UnescapeDataString(e.Address);
                if (!addr.Equals(prdUrl, StringComparison.OrdinalIgnoreCase)
                    && !addr.Equals(stgUrl, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                e.Headers.Set("Accept-Language", App.Language);                
                e.Headers.Set("Cache-Control", "no-cache, no-store, must-revalidate");
                e.Headers.Set("Pragma", "no-cache");
                e.Headers.Set("Expires", "0");

                var webService = AdWebServicesBase.GetInstance();
                if (webService is not null)
                {
                    // The Authorization header is added only when a non-empty token is available;
                    // the page request still goes out without it.
                    string token = webService.GetOAuth2AccessToken();
                    if (!string.IsNullOrEmpty(token))
                    {
                        var authentication = new AuthenticationHeaderValue("Bearer", token);
                        var authValue = authentication.ToString();
                        e.Headers.Add("Authorization", authValue);
                    }
                }

                e.Handled = true;
            };
            // Navigation starts only after every handler is attached, so the first request already
            // passes through CustomizeRequest.
            BrowserView.Address = GetHomePageUrl();
        }

        void OnLoaded(Object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// A second call only brings the open window forward. Show returns at once, so callers do
        /// not wait for the user.
        /// </summary>
        public static void ShowDlg()
        {
            //if there is one existing dlg opened, just we cannot open another
            if (m_instance != null)
            {
                m_instance.Activate();
                return;
            }
            m_instance = new ProfileMFEDlg();

            m_instance.Show();
        }

        /// <summary>
        /// Fetches the dates again on a worker thread and blocks until they arrive. On success it
        /// updates the stored dates, moves a 60-day duration to 365, and flags the close as a save.
        /// It neither saves nor closes; OnClosed does the save. If the fetch fails, the flag stays
        /// false and the eventual close counts as a dismissal.
        /// </summary>
        public void SaveDialog()
        {
            try
            {
                var lastModifiedResult = Task.Run(async () => 
                {
                    return await App.GetLastModifiedDateStrFromServerAsync();
                }).GetAwaiter().GetResult();
                
                if (lastModifiedResult.IsSuccess)
                {
                    App.ConvertLastModifiedDateTimeFromStr(lastModifiedResult.IndustryLastModifiedStr, lastModifiedResult.RoleLastModifiedStr,
                        out DateTime industryLastModified, out DateTime roleLastModified);
                    ProfileMFEHelper.Instance.Profile.IndustryLastModifiedDate = industryLastModified;
                    ProfileMFEHelper.Instance.Profile.RoleLastModifiedDate = roleLastModified;

                    if (ProfileMFEHelper.Instance.Profile.DismissDuration == TimeSpan.FromDays(ProfileMFEHelper.dismissDuration60Days))
                    {
                        ProfileMFEHelper.Instance.Profile.DismissDuration = TimeSpan.FromDays(ProfileMFEHelper.dismissDuration365Days);
                    }
                    isProfileModified = true;
                }
            }
            catch (Exception ex)
            {
                App.UIControlApp.ControlledApplication.WriteJournalComment("Exception in GetLastModifiedDateStrFromServerAsync: " + ex.Message, false);
            }
        }

        public void CloseDialog()
        {
            // Closes whichever dialog is currently registered, which is the one OnClosed will
            // clear.
            m_instance?.Close();
        }

        /// <summary>
        /// A close without a successful save stamps LastDismissedDate with the current UTC time and
        /// toggles the duration. A 60-day duration becomes 365, and a 365-day or any other duration
        /// becomes 60. The profile is saved either way, and the singleton is cleared so the next
        /// ShowDlg builds a new window.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (!isProfileModified)
            {
                //if we closed not by save and click change, update the dialog dismiss duration
                ProfileMFEHelper.Instance.Profile.LastDismissedDate = DateTime.UtcNow;
                if (ProfileMFEHelper.Instance.Profile.DismissDuration == TimeSpan.FromDays(ProfileMFEHelper.dismissDuration60Days))
                {
                    ProfileMFEHelper.Instance.Profile.DismissDuration = TimeSpan.FromDays(ProfileMFEHelper.dismissDuration365Days);
                }
                else
                {
                    ProfileMFEHelper.Instance.Profile.DismissDuration = TimeSpan.FromDays(ProfileMFEHelper.dismissDuration60Days);
                }
            }
            ProfileMFEHelper.Instance.SaveProfile();
            base.OnClosed(e);
            isProfileModified = false;
            m_instance = null;
        }

        void OnKeyDown(Object sender, KeyEventArgs e)
        {
            // Escape closes through the same OnClosed path, so it counts as a dismissal unless
            // SaveDialog succeeded first.
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
        
        private string GetHomePageUrl()
        {
            var webService = AdWebServicesBase.GetInstance();
            // Staging is chosen only when a service instance exists and reports staging; otherwise
            // the production URL is used.
            return webService is not null && webService.IsUsingStagingServer() ? stgUrl : prdUrl;
        }
    }
}
