/*
 * Observer for sign-in notifications from the web services. It answers true when asked before a
 * logout, and on login it asks the missing-cloud-links handler to reload; it ignores every other
 * notification.
 */
using System;

using Autodesk.Revit.SSONET;
using Autodesk.CoordinationModelDB;

namespace Autodesk.CoordinationModelUI
{
  public sealed class AdWebServicesObserver : IAdWebServicesObserver
  {
    /// <summary>
    /// Fixed for the life of the instance, so the registering code can later remove this observer
    /// by this id.
    /// </summary>
    private readonly Guid id = Guid.NewGuid();
    public AdWebServicesObserver()
    {
    }

    public Guid GetId()
    {
      return id;
    }
    public bool AboutToLogout()
    {
      return true;
    }
    public void AccountCreated()
    {
    }
    public void LoggedIn()
    {
      MissingCloudLinksHandler.Instance.RequestReload();
    }
    public void LoggedOut()
    {
    }
    public void LoggingOut()
    {
    }
    public void ServerChanged()
    {
    }
    public void TokenRefreshed()
    {
    }
  }
}
