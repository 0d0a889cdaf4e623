/*
 * Lazily created singleton that sends Shared Views usage attributes to Revit through
 * ControlledApplication.SendAdpData. SetApplication must run first, and Application.OnStartup does
 * this. Before then every collect call returns silently. Each collect call builds one Core holding
 * a single Component facet named Rvt.SharedViews of type waypoint, carrying the given key/value
 * attributes. Failures are written to the journal and not thrown. The named helpers each map an
 * event to a fixed attribute key, and CollectViewTypeNum turns per-ViewType view counts into
 * attributes.
 */
#region Namespaces

using Autodesk.ADPDesktopSDK;
using Autodesk.ADPDesktopSDK.Facets;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace SharedViews
{
  class SharedViewsAdpAnalytics
  {
    #region Static Methods

    /// <summary>
    /// Created on first access to Instance.
    /// </summary>
    private static SharedViewsAdpAnalytics s_instance;

    /// <summary>
    /// Singleton Instance
    /// </summary>
    public static SharedViewsAdpAnalytics Instance
    {
      get
      {
        if (s_instance == null)
        {
          s_instance = new SharedViewsAdpAnalytics();
        }
        return s_instance;
      }
    }
    #endregion

    #region Class Members

    /// <summary>
    /// Both fields stay null until SetApplication, and CollectADPData checks them to skip sending.
    /// </summary>
    private ControlledApplication m_application;

    private AddInId m_addInId;
    #endregion

    #region Class Constants

    private const string ComponentTypeWayPoint = "waypoint";
    private const string SharedViewsWayPoint = "Rvt.SharedViews";

    private const string AttrCopyFileException = "Rvt.Attr.SharedViews.CopyFileException";
    private const string AttrExtractException = "Rvt.Attr.SharedViews.ExtractException";
    private const string AttrPackageException = "Rvt.Attr.SharedViews.PackageException";
    private const string AttrUploadException = "Rvt.Attr.SharedViews.UploadException";
    private const string AttrClickNewSharedViewButton = "Rvt.Attr.SharedViews.ClickNewSharedViewButton";

    #endregion

    #region Sedd Application, Collcect data

    /// <summary>
    /// Sets the Autodesk Revit application.
    /// </summary>
    public void SetApplication(ControlledApplication application)
    {
      // The add-in id is captured now and passed with every later SendAdpData call.
      m_application = application;
      m_addInId = application.ActiveAddInId;
    }

    /// <summary>
    /// Use this function to collect Analytics Data
    /// </summary>
    public void CollectADPData(string key, string value = "")
    {
      // Wraps one key/value pair in a list and sends it as a single record. The value defaults to
      // an empty string.
      List<Tuple<string, string>> attributes = new List<Tuple<string, string>>();
      attributes.Add(new Tuple<string, string>(key, value));
      CollectADPData(attributes);
    }

    /// <summary>
    /// Use this function to collect Analytics Data
    /// </summary>
    public void CollectADPData(List<Tuple<string, string>> attributes)
    {
      // Returns without sending when SetApplication has not run.
      if (m_application == null || m_addInId == null)
      {
        return;
      }

      try
      {
        // A new Core is built for every call, so each collect sends its own record.
        Core core = new Core(null);
        core.Scope = Core.ScopeEnum.AdpScopeAspects;
        core.Type = Core.TypeEnum.AdpTypeUsage;

        Component facet = core.Facet<Component>();
        facet.ComponentName = SharedViewsWayPoint;
        facet.ComponentType = ComponentTypeWayPoint;

        // Each tuple becomes one component attribute, and with duplicate keys
        // SetComponentAttribute decides which value remains.
        foreach (var attribute in attributes)
        {
          facet.SetComponentAttribute(attribute.Item1, attribute.Item2);
        }

        m_application.SendAdpData(m_addInId, core);
      }
      catch (Exception ex)
      {
        Utility.LogJournal($"SharedViews: Collect ADP analytical data failed: {ex.Message}");
      }
    }
    #endregion

    #region Collect events data
    /// <summary>
    /// Collect the file copy failed event.
    /// </summary>
    public void CollectCopyFileException(string value)
    {
      CollectADPData(AttrCopyFileException, value);
    }

    /// <summary>
    /// Collect the extract failed event.
    /// </summary>
    public void CollectExtractException(string value)
    {
      CollectADPData(AttrExtractException, value);
    }

    /// <summary>
    /// Collect the upload failed event.
    /// </summary>
    public void CollectUploadException(string value)
    {
      CollectADPData(AttrUploadException, value);
    }

    /// <summary>
    /// Collect the package failed event.
    /// </summary>
    public void CollectPackageException(string value)
    {
      CollectADPData(AttrPackageException, value);
    }

    /// <summary>
    /// Collect the click New Shared View event.
    /// </summary>
    public void CollectClickNewSharedViewButton()
    {
      // Sends only the key, with an empty value.
      CollectADPData(AttrClickNewSharedViewButton, "");
    }

    /// <summary>
    /// Collect the number of view types.
    /// </summary>
    public void CollectViewTypeNum(Document document, IList<ElementId> view3dIds, IList<ElementId> view2dIds)
    {
      // 2D ids come first, then 3D ids. An id listed in both lists is counted twice.
      List<ElementId> viewIds = new List<ElementId>();
      viewIds = viewIds.Concat(view2dIds).ToList();
      viewIds = viewIds.Concat(view3dIds).ToList();

      Dictionary<ViewType, int> viewTypeMap = new Dictionary<ViewType, int>();
      foreach (var id in viewIds)
      {
        Autodesk.Revit.DB.View view = (Autodesk.Revit.DB.View)document.GetElement(id);
        // Ids whose element is not found are skipped.
        if (view != null)
        {
          int count = 0;
          // A missing key leaves count at 0, so the Add branch creates the entry with 1. Later
          // views of the same type increment it.
          viewTypeMap.TryGetValue(view.ViewType, out count);
          if (count > 0)
          {
            viewTypeMap[view.ViewType] = count + 1;
          }
          else
          {
            viewTypeMap.Add(view.ViewType, 1);
          }
        }
      }

      List<Tuple<string, string>> attributes = new List<Tuple<string, string>>();
      foreach (var outerPair in viewTypeMap)
      {
        // One attribute per ViewType. For example, three FloorPlan views and one ThreeD view send
        // Rvt.Attr.SharedViews.FloorPlan = "3" and Rvt.Attr.SharedViews.ThreeD = "1". With no
        // views, a record is still sent but has no attributes.
        attributes.Add(new Tuple<string, string>("Rvt.Attr.SharedViews." + outerPair.Key.ToString(),
          outerPair.Value.ToString()));
      }
      CollectADPData(attributes);
    }
    #endregion

    /// <summary>
    /// Holds message text as a public static field.
    /// </summary>
    public class ErrorStrings
    {
      public static string NoInternetConnection = "No Internet Connection";
    }
  }
}
