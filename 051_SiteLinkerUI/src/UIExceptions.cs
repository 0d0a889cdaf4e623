using System;

namespace SiteLinkerUI
{
  /// <summary>
  /// The user declined to sign in from the dialog: it ends without linking.
  /// </summary>
  public class CancelUIException : Exception
  {
  }

  /// <summary>
  /// No one is signed in and the dialog may not ask: the builder shows the sign-in message.
  /// </summary>
  public class NotSigninException : Exception
  {
  }

  /// <summary>
  /// The signed-in account changed while the dialog was open.
  /// </summary>
  public class UserMismatchedException : Exception
  {
    public UserMismatchedException() : base("The signed-in user changed.")
    {
    }
  }
}
