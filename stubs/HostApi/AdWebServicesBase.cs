// Stand-in for the host's API: the host's web-services (sign-in) session; only the environment it signs in to.
using System.Linq;

namespace Autodesk.Revit
{
    public class AdWebServicesBase
    {
        private static readonly AdWebServicesBase s_instance = new AdWebServicesBase();

        public static AdWebServicesBase GetInstance() => s_instance;

        /// <summary>Stand-in plumbing: settable, so a run or a test can sign in to another environment.</summary>
        public AdWebServicesEnvironment Environment { get; set; } = AdWebServicesEnvironment.Production;

        /// <summary>Stand-in plumbing: the user starts signed out; the sign-in dialog (a run that names a user) or a test's own call signs in; only a test lets the session expire.</summary>
        public bool LoggedIn { get; set; }
        public bool LoginExpired { get; set; }

        public bool IsLoggedIn() => LoggedIn;

        public bool IsLoginExpired() => LoginExpired;

        /// <summary>Stand-in plumbing: who is signed in, with which access token, on the staging servers or not.</summary>
        public string UserName { get; set; } = string.Empty;
        public string AccessToken { get; set; } = string.Empty;
        public bool UsingStagingServer { get; set; }

        /// <summary>The signed-in user's access token; empty when signed out.</summary>
        public string GetOAuth2AccessToken() => LoggedIn ? AccessToken : string.Empty;

        public string GetLoginUserName() => LoggedIn ? UserName : string.Empty;

        /// <summary>Stand-in plumbing: the signed-in user's id.</summary>
        public string UserId { get; set; } = string.Empty;

        /// <summary>The signed-in user's id; empty when signed out.</summary>
        public string GetUserId() => LoggedIn ? UserId : string.Empty;

        public bool IsUsingStagingServer() => UsingStagingServer;

        private readonly System.Collections.Generic.List<Autodesk.Revit.SSONET.AdWebServieceObserver> m_observers = new System.Collections.Generic.List<Autodesk.Revit.SSONET.AdWebServieceObserver>();

        public void AddObserver(Autodesk.Revit.SSONET.AdWebServieceObserver observer) => m_observers.Add(observer);

        public void RemoveObserver(int observerId) => m_observers.RemoveAll(o => o.GetId() == observerId);

        private readonly System.Collections.Generic.List<Autodesk.Revit.SSONET.IAdWebServicesObserver> m_addInObservers = new System.Collections.Generic.List<Autodesk.Revit.SSONET.IAdWebServicesObserver>();

        public void AddObserver(Autodesk.Revit.SSONET.IAdWebServicesObserver observer) => m_addInObservers.Add(observer);

        public void RemoveObserver(System.Guid observerId) => m_addInObservers.RemoveAll(o => o.GetId() == observerId);

        /// <summary>Stand-in plumbing: the user signs in or out, or the session moves to the staging servers or back; the observers are told.</summary>
        public void SignIn(bool loggedIn)
        {
            LoggedIn = loggedIn;
            m_observers.ForEach(o => { if (loggedIn) o.NotifyLoggedIn(); else o.NotifyLoggedOut(); });
            m_addInObservers.ToList().ForEach(o => { if (loggedIn) o.LoggedIn(); else o.LoggedOut(); });
        }

        public void ChangeServer(bool staging)
        {
            UsingStagingServer = staging;
            m_observers.ForEach(o => o.NotifyServerChanged());
            m_addInObservers.ToList().ForEach(o => o.ServerChanged());
        }
    }
}
