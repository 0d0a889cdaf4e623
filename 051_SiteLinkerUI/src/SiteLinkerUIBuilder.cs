/*
 * Registers this add-in with Revit's SiteLinkerUIService and, when Revit asks for the dialog, runs
 * it and copies the choices back. OnStartup defers registration to ApplicationInitialized, and
 * SiteLinkerUIServer then answers ShowLinkDlg by handing off to SiteLinkerUIBuilder. The builder
 * creates the window and interop, fills the options from the incoming data, shows the modal page
 * and writes the chosen file, type and level into that data.
 */
using Autodesk.Revit.UI;
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB;
using SiteLinker;
using ADP = SiteLinker.ADP;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using Autodesk.Revit.Attributes;

namespace SiteLinkerUI
{
  public class SiteLinkerUIApp : IExternalApplication
  {
    public Result OnShutdown(
        UIControlledApplication application)
    {
      return Result.Succeeded;
    }

    public Result OnStartup(
        UIControlledApplication application)
    {
      // Hands the add-in id and application to ADPWorker, which listDCHubs later reports through.
      ADP.ADPWorker.SetAddinId(application.ActiveAddInId);
      ADP.ADPWorker.SetControlledApplication(application.ControlledApplication);
      // Server registration waits for ApplicationInitialized; if the service is not found then, no
      // server is added.
      application.ControlledApplication.ApplicationInitialized += OnApplicationInitialized;
      return Result.Succeeded;
    }

    private void OnApplicationInitialized(object sender, Autodesk.Revit.DB.Events.ApplicationInitializedEventArgs e)
    {
      var dimensionService = Autodesk.Revit.DB.ExternalService.ExternalServiceRegistry.GetService(Autodesk.Revit.DB.ExternalService.ExternalServices.BuiltInExternalServices.SiteLinkerUIService);
      if (dimensionService != null)
      {
        var dimensionServer = new SiteLinkerUIServer();
        if (dimensionService != null)
        {
          dimensionService.AddServer(dimensionServer);
        }
      }
    }
  }

  /// <summary>
  /// Identifies itself to the service through fixed Guids and strings; ShowLinkDlg is its only
  /// member with behavior.
  /// </summary>
  internal class SiteLinkerUIServer : ISiteLinkerUIServer
  {
    public Guid GetDBServerId()
    {
      return new Guid("C6C190C2-458E-48EA-BA79-722F26A87B45");
    }

    public string GetDescription()
    {
      return "New link topography UI";
    }

    public string GetName()
    {
      return "SiteLinkerUI";
    }

    public Guid GetServerId()
    {
      return new Guid("3CDA4D0D-F24F-45A1-965D-A4A26A9801A6");
    }

    public Autodesk.Revit.DB.ExternalService.ExternalServiceId GetServiceId()
    {
      return Autodesk.Revit.DB.ExternalService.ExternalServices.BuiltInExternalServices.SiteLinkerUIService;
    }

    public string GetVendorId()
    {
      return "JALRANIX";
    }

    /// <summary>
    /// Any exception escaping the builder is journaled and returned as false, the same result as a
    /// cancel, so it is never thrown back to Revit.
    /// </summary>
    public bool ShowLinkDlg(Document document, bool popSignin, SiteLinkerUIData data)
    {
      try
      {
        return new SiteLinkerUIBuilder().Show(document, popSignin, ref data);
      }
      catch (Exception e)
      {
        document.Application.WriteJournalComment("SiteLinkerUI: " + e.Message, true);
        return false;
      }
    }
  }

  class SiteLinkerUIBuilder
  {
    /// <summary>
    /// Returns true only when the page chose a file. The sign-in exceptions thrown by the interop
    /// constructor end here: CancelUIException returns false quietly, while NotSigninException
    /// first shows a task dialog; other exceptions go on to ShowLinkDlg.
    /// </summary>
    public bool Show(Document document, bool popSignin, ref SiteLinkerUIData data)
    {
      try
      {
        var w = new SiteLinkerBrowser();
        var interop = new SiteLinkerUIInterop(w, document, popSignin, GetLanguage(document.Application));

        // Must come before Show, since the page reads the options while the modal dialog is open.
        interop.SetTopographyOptions(data);

        w.Show(interop);  // It's modal, so can use interop

        if (WebBrowserControl.Implementation != BrowserImplementation.WebView2) // cant dispose browser, it has no window now
          w.browser.CloseBrowser(true);  // dispose native CEF objects

        if (string.IsNullOrEmpty(w.SelectedPath))
          return false; // cancelled

        data.FilePath = w.SelectedPath;
        // Both ids must parse or neither is applied; a parsed type with an unparsable level leaves
        // data's original type and level in place.
        if (ElementId.TryParse(w.SelectedTypeId, out var typeId) && ElementId.TryParse(w.SelectedLevelId, out var levelId))
        {
          data.ElemTypeId = typeId;
          data.LevelId = levelId;
        }

        return true;
      }
      catch (CancelUIException)
      {
        return false;
      }
      catch (NotSigninException)
      {
        Util.ShowStdTaskDialg(SiteLinkerUIResource.NotSigninInstruction);
        return false;
      }
    }

    /// <summary>
    /// Convert Revit language to language code.
    /// </summary>
    private string GetLanguage(Autodesk.Revit.ApplicationServices.Application app)
    {
      // Languages without a case fall back to "en"; the code is what the page later reads through
      // getLanguage.
      switch (app.Language)
      {
        case Autodesk.Revit.ApplicationServices.LanguageType.German:
          return "de";
        case Autodesk.Revit.ApplicationServices.LanguageType.Spanish:
          return "es";
        case Autodesk.Revit.ApplicationServices.LanguageType.French:
          return "fr";
        case Autodesk.Revit.ApplicationServices.LanguageType.Italian:
          return "it";
        case Autodesk.Revit.ApplicationServices.LanguageType.Chinese_Simplified:
          return "zh-hans";
        case Autodesk.Revit.ApplicationServices.LanguageType.Chinese_Traditional:
          return "zh-hant";
        case Autodesk.Revit.ApplicationServices.LanguageType.Japanese:
          return "ja";
        case Autodesk.Revit.ApplicationServices.LanguageType.Korean:
          return "ko";
        case Autodesk.Revit.ApplicationServices.LanguageType.Russian:
          return "ru";
        case Autodesk.Revit.ApplicationServices.LanguageType.Czech:
          return "cs";
        case Autodesk.Revit.ApplicationServices.LanguageType.Polish:
          return "pl";
        case Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese:
          return "pt-br";
        case Autodesk.Revit.ApplicationServices.LanguageType.English_GB:
          return "en-gb";
        default:
          return "en";
      }
    }
  }
}
