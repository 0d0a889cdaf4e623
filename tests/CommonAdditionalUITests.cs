using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;
using CommonAdditionalUI;
using Host;
using Newtonsoft.Json.Linq;
using UserProfileService;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The user-profile prompt. Mono has no WPF: the startup handler and the dialog command name the dialog's window type,
    /// so Mono may fail to compile them (the host reports them failed) or fail at the window. The tests follow the handler
    /// through the code: they run the startup check that it runs before the window (RunProfileFetch) on the application
    /// the host started, and count only the queries that check makes.
    /// </summary>
    public class CommonAdditionalUITests
    {
        private const string Manifest = "CommonAdditionalUI";
        private const string Command = "ID_DEBUG_DISPLAY_PROFILE_DIALOG";
        private static readonly Type Helper = typeof(App).Assembly.GetType("CommonAdditionalUI.ProfileMFEHelper");

        private static string ProfileFile => (string)Helper.GetMethod("GetProfileFilePath").Invoke(null, null);

        private static string Date(int daysAgo) => DateTime.UtcNow.AddDays(-daysAgo).ToString("o");

        /// <summary>Serves one user's profile at the tests' setting, signs that user in, and starts from no saved profile.</summary>
        private static ProfileServer SignInAndServe(string industryLastModified, string roleLastModified, string token = "token-1")
        {
            var file = Path.Combine(Path.GetTempPath(), "userprofiles-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(file, new JObject
            {
                ["user-1"] = new JObject { ["userName"] = "Pat", ["roleId"] = "architect", ["roleLastModified"] = roleLastModified, ["industryLastModified"] = industryLastModified },
            }.ToString());
            var server = new ProfileServer(file, new Uri(ConfigurationManager.AppSettings["UserProfileEndpoint"]));
            server.Start();
            var webServices = AdWebServicesBase.GetInstance();
            webServices.LoggedIn = true;
            webServices.UserId = "user-1";
            webServices.AccessToken = token;
            NewProfileStore(null);
            return server;
        }

        /// <summary>A new host process: the profile helper reads the saved profile again; the given one is saved first.</summary>
        private static void NewProfileStore(UserProfileMFE saved)
        {
            Helper.GetField("mInstance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            File.Delete(ProfileFile);
            if (saved != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(ProfileFile));
                using (var stream = File.Create(ProfileFile))
                {
                    new XmlSerializer(typeof(UserProfileMFE)).Serialize(stream, saved);
                }
            }
        }

        private static UserProfileMFE SavedProfile()
        {
            using (var stream = File.OpenRead(ProfileFile))
            {
                return (UserProfileMFE)new XmlSerializer(typeof(UserProfileMFE)).Deserialize(stream);
            }
        }

        private static void SignOut()
        {
            AdWebServicesBase.GetInstance().LoggedIn = false;
            NewProfileStore(null);
        }

        /// <summary>What the startup handler runs before it opens the window: whether the dialog is due.</summary>
        private static bool StartupCheck(HostSession session)
        {
            var handlers = (Delegate)typeof(Application).GetField("ApplicationInitialized", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(session.Application);
            var app = handlers.GetInvocationList().Select(d => d.Target).OfType<App>().Single();
            return ((Task<bool>)typeof(App).GetMethod("RunProfileFetch", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(app, null)).Result;
        }

        [Fact]
        public void StartupAsksForTheDialogWhenTheIndustryWasSetAYearAgo()
        {
            var output = new StringWriter();
            try
            {
                using (var server = SignInAndServe(Date(400), Date(10)))
                using (var session = TestHost.Start(output, Manifest))
                {
                    var asked = server.Queries;
                    Assert.True(StartupCheck(session));
                    Assert.Equal(asked + 1, server.Queries);
                    // The dialog's close saves the profile, not the check.
                    Assert.False(File.Exists(ProfileFile));
                }
            }
            finally
            {
                SignOut();
            }
            Assert.Contains("binds command " + Command, output.ToString());
            Assert.Contains("journal: UserProfile:", output.ToString());
        }

        [Fact]
        public void RecentServerDatesAreSavedAndNoDialogIsAsked()
        {
            try
            {
                using (SignInAndServe("2099-01-01T00:00:00Z", Date(30)))
                using (var session = TestHost.Start(new StringWriter(), Manifest))
                {
                    Assert.False(StartupCheck(session));
                    var saved = SavedProfile();
                    Assert.Equal(2099, saved.IndustryLastModifiedDate.Year);
                    Assert.Equal("2025.0", saved.RevitVersion);
                    Assert.Equal(TimeSpan.FromDays(365), saved.DismissDuration);
                }
            }
            finally
            {
                SignOut();
            }
        }

        [Fact]
        public void TheDismissPeriodAndTheCachedDatesDecideWhetherTheServerIsAsked()
        {
            try
            {
                using (var server = SignInAndServe(Date(400), Date(400)))
                using (var session = TestHost.Start(new StringWriter(), Manifest))
                {
                    var asked = server.Queries;
                    UserProfileMFE Dismissed(int days, int daysAgo, int cachedDaysAgo) => new UserProfileMFE
                    {
                        DismissDuration = TimeSpan.FromDays(days), LastDismissedDate = DateTime.UtcNow.AddDays(-daysAgo),
                        IndustryLastModifiedDate = DateTime.UtcNow.AddDays(-cachedDaysAgo), RoleLastModifiedDate = DateTime.UtcNow.AddDays(-cachedDaysAgo),
                    };
                    // Dismissed for 60 days, 59 days ago: not yet.
                    NewProfileStore(Dismissed(60, 59, 400));
                    Assert.False(StartupCheck(session));
                    // 365 days, 364 days ago: not yet.
                    NewProfileStore(Dismissed(365, 364, 400));
                    Assert.False(StartupCheck(session));
                    // The period is over, but the dates cached last time are recent: no query.
                    NewProfileStore(Dismissed(60, 61, 100));
                    Assert.False(StartupCheck(session));
                    Assert.Equal(asked, server.Queries);
                    // The period is over and the cached dates are a year old: the server's dates decide.
                    NewProfileStore(Dismissed(365, 365, 400));
                    Assert.True(StartupCheck(session));
                    Assert.Equal(asked + 1, server.Queries);
                }
            }
            finally
            {
                SignOut();
            }
        }

        [Fact]
        public void SignInTheIniAndTheFederalCloudKeepThePromptAway()
        {
            var webServices = AdWebServicesBase.GetInstance();
            try
            {
                using (var server = SignInAndServe(Date(400), Date(400)))
                {
                    webServices.LoggedIn = false;
                    using (var session = TestHost.Start(new StringWriter(), Manifest))
                    {
                        Assert.False(StartupCheck(session));
                        Assert.Equal(0, server.Queries);
                        Assert.False(File.Exists(ProfileFile));
                    }
                }
                var output = new StringWriter();
                Application.IniIntegers[("Misc", "DoDEnvironment_DisableCloud")] = 1;
                TestHost.Start(output, Manifest).Dispose();
                Application.IniIntegers.Clear();
                Assert.DoesNotContain(Command, output.ToString());
                // The environment is read once per application, as it starts.
                webServices.Environment = AdWebServicesEnvironment.FederalCloud;
                output = new StringWriter();
                TestHost.Start(output, Manifest).Dispose();
                Assert.DoesNotContain(Command, output.ToString());
            }
            finally
            {
                Application.IniIntegers.Clear();
                webServices.Environment = AdWebServicesEnvironment.Production;
                SignOut();
            }
        }

        [Fact]
        public void ProfileCommandRunsUpToItsWindowAndChecksThePageFirst()
        {
            var isNetworkAvailable = typeof(App).GetMethod("IsNetworkAvailable", BindingFlags.Static | BindingFlags.NonPublic);
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                session.Open(TestHost.Model());
                // Mono has no WPF: the window's type can't load.
                Assert.Contains("PresentationFramework", session.Run(Command));
                // Which window: the profile page when it answers, else the error window.
                Assert.False((bool)isNetworkAvailable.Invoke(null, null));
                using (SignInAndServe(Date(1), Date(1)))
                {
                    Assert.True((bool)isNetworkAvailable.Invoke(null, null));
                }
            }
            SignOut();
        }

        [Fact]
        public void TheProfileQueryNeedsTheUsersTokenAndUnreadableDatesShowNothing()
        {
            var output = new StringWriter();
            try
            {
                using (SignInAndServe(Date(400), "not a date", token: ""))
                using (var session = TestHost.Start(output, Manifest))
                {
                    // The page bridge's save refetches the dates the same way.
                    var result = App.GetLastModifiedDateStrFromServerAsync().Result;
                    Assert.False(result.IsSuccess);
                    Assert.StartsWith("Error: Unauthorized", result.ErrorMessage);
                    AdWebServicesBase.GetInstance().AccessToken = "token-1";
                    result = App.GetLastModifiedDateStrFromServerAsync().Result;
                    Assert.True(result.IsSuccess);
                    Assert.Equal("not a date", result.RoleLastModifiedStr);
                    Assert.False(StartupCheck(session));
                    Assert.False(File.Exists(ProfileFile));
                }
            }
            finally
            {
                SignOut();
            }
            Assert.Contains("journal: Exception in GetLastModifiedDateStrFromServerAsync", output.ToString());
        }
    }
}
