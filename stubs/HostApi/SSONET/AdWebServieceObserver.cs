// Stand-in for the host's sign-in component: an observer of the host's web-services session, told when the user signs in
// or out and when the session moves to another server.
using System;

namespace Autodesk.Revit.SSONET
{
    public class AdWebServieceObserver
    {
        private static int s_nextId;
        private readonly int m_id = ++s_nextId;

        public delegate void onLoggedIn();
        public delegate void onLoggedOut();
        public delegate void onServerChanged();

        public event onLoggedIn LoggedInEvent;
        public event onLoggedOut LoggedOutEvent;
        public event onServerChanged ServerChangedEvent;

        public int GetId() => m_id;

        /// <summary>Stand-in plumbing: the session tells its observers.</summary>
        public void NotifyLoggedIn() => LoggedInEvent?.Invoke();
        public void NotifyLoggedOut() => LoggedOutEvent?.Invoke();
        public void NotifyServerChanged() => ServerChangedEvent?.Invoke();
    }
}
