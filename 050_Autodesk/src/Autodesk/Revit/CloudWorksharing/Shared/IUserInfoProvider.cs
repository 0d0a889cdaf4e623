namespace Autodesk.Revit.CloudWorksharing.Shared
{
  /// <summary>
  /// Provide all UserInformation that is needed by the cloud worksharing classes.
  /// </summary>
  public interface IUserInfoProvider
  {
    /// <summary>
    /// Gets the current user's login name.
    /// </summary>
    string GetUserName();
    /// <summary>
    /// Gets the current user's SSO id.
    /// </summary>
    string GetSsoUserId();
    /// <summary>
    /// Gets the current user's login token.
    /// </summary>
    string GetOAuth2Header();
    /// <summary>
    /// Verifies that login is still valid.
    /// </summary>
    bool IsLoginValid();
  }
}
