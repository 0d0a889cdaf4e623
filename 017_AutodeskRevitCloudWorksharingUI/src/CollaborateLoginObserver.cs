using Autodesk.Revit.SSONET;

namespace Autodesk.Revit.CloudWorksharing.UI
{
    /// <summary>
    /// Follows the user's sign-in: starts from the state at start-up, then the web services tell it of
    /// each sign-in and sign-out.
    /// </summary>
    internal class CollaborateLoginObserver : AdWebServieceObserver
    {
        private volatile bool _isLoginValid;

        public CollaborateLoginObserver(bool isLoginValid)
        {
            _isLoginValid = isLoginValid;
            LoggedInEvent += () => _isLoginValid = true;
            LoggedOutEvent += () => _isLoginValid = false;
        }

        public bool GetIsLoginValid()
        {
            return _isLoginValid;
        }
    }
}
