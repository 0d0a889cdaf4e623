/*
 * Helpers for reporting drive connector trouble: one shows a standard Revit task dialog titled
 * with the link-topography resource, the other maps a connector exception to a JSDCFailure that
 * the page shows with help links.
 */
using Autodesk.Revit.UI;
using System;
using System.IO;

namespace SiteLinkerUI
{
  class Util
  {
    /// <summary>
    /// Shows only a Close button, turns off the automatic title prefix, uses the error icon unless
    /// told otherwise and accepts null content.
    /// </summary>
    public static void ShowStdTaskDialg(string instruction, string content = null, TaskDialogIcon icon = TaskDialogIcon.TaskDialogIconError)
    {
      TaskDialog dlg = new TaskDialog(SiteLinkerUIResource.LinkTopography);
      dlg.TitleAutoPrefix = false;
      dlg.MainInstruction = instruction;
      dlg.MainContent = content;
      dlg.MainIcon = icon;
      dlg.CommonButtons = TaskDialogCommonButtons.Close;
      dlg.Show();
    }

    /// <summary>
    /// Convert Autodesk Drive API's Exceptions to DCFailure.
    /// Thanks to the ID not generate correctly, we have to use exception to determine the failure.
    /// </summary>
    public static JSDCFailure ConvertAutodeskDriveException(Exception e)
    {
      // use localized message for local dialog.
      if (e is Autodesk.DesktopConnector.API.DesktopConnectorApiRequiresUpdateException)
      {
        // The API update exception is checked first and gets the downgrade message with one
        // prepare-help link.
        return new JSDCFailure()
        {
          Title = SiteLinkerUIResource.DesktopConnectorNotAvailableTitle,
          Content = SiteLinkerUIResource.DesktopConnectorNeedsDowngrade,
          Helps = new JSDCFailure.JSDCFailureHelp[]{
                           new JSDCFailure.JSDCFailureHelp(){
                             Path = "HID_PrepareDC",
                               Text = SiteLinkerUIResource.DesktopConnectorPrepareHelp
                           },
                        }
        };
      }

      // Either the library's or this project's update exception gives the upgrade message.
      if (e is Autodesk.DesktopConnector.API.DesktopConnectorRequiresUpdateException || e is SiteLinker.DesktopConnectorRequiresUpdateException)
      {
        return new JSDCFailure()
        {
          Title = SiteLinkerUIResource.DesktopConnectorNeedsUpgradeTitle,
          Content = SiteLinkerUIResource.DesktopConnectorNeedsUpgradeContent,
          Helps = new JSDCFailure.JSDCFailureHelp[]{
                            new JSDCFailure.JSDCFailureHelp(){
                                Path = "HID_AUTODESK_DRIVE_UPGRADE",
                                Text = SiteLinkerUIResource.DesktopConnectorUpgradeHelp
                            }
                        }
        };
      }
      // Any other exception falls through to the not-available message with two help links, a web
      // page and the prepare topic; launchHelp opens the first as a URL because it starts with
      // "http".
      return new JSDCFailure()
      {
        Title = SiteLinkerUIResource.DesktopConnectorNotAvailableTitle,
        Content = SiteLinkerUIResource.DesktopConnectorNotAvailableContent,
        Helps = new JSDCFailure.JSDCFailureHelp[]{
                        new JSDCFailure.JSDCFailureHelp(){
                            Path = "https://help.vendor.example/vignette-connect-toast-enu",
                            Text = SiteLinkerUIResource.DesktopConnectorInstallHelp
                        },
                        new JSDCFailure.JSDCFailureHelp(){
                            Path = "HID_PrepareDC",
                            Text = SiteLinkerUIResource.DesktopConnectorPrepareHelp
                        }
                    }
      };
    }
  }
}
