/*
 * Connects the settings dialog's embedded web page to six settings pages. A single host object
 * answers the page's requests for schema, data, details and style by forwarding them to the active
 * page, or returns "{}" when no page is active. The dialog picks the active page through
 * onTabChanged, which rebuilds that page and posts events to the browser. An edit arrives as
 * onValidateValue and then onValueChange. The host remembers which page started the edit so the
 * commit reaches that page even after a tab switch, and it runs commits and commands on the
 * dialog's dispatcher thread. Wires and circuits of the active document are collected when a
 * dialog attaches and cleared when it detaches.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using ExternalDataMgrUI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.UI.Windows;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using System.Windows.Threading;
using System.Windows;
using UIFrameworkServices;

namespace Autodesk.Revit.Addin.ElectricalConductorCableUI
{
  /// <summary>
  /// The dialog registers the instance with the browser as a host object; these attributes expose
  /// it to COM without a generated class interface.
  /// </summary>
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  public class CableSettingsBrowserHost : BrowserHost
  {
    Guid m_guid = Guid.NewGuid();
    public Guid Id { get { return m_guid; } }

    static CableSettingsBrowserHost s_instance = null;
    /// <summary>
    /// Once the instance is set, it can't be replaced or reset to null: later assignments only emit
    /// a debug warning and return, so later dialogs reuse it through SetNewDialog.
    /// </summary>
    public static CableSettingsBrowserHost Instance 
    { 
      get { return s_instance; } 
      set 
      {
        if (s_instance != null)
        {
          DebugWarnService.warn("Should not create dialog multiple times!", "Sam Example", "07/23/2024");
          return;
        }
        s_instance = value; 
      } 
    }

    CableSizeSettingsPage m_cableSizePage;
    CableTypeSettingsPage m_cableTypePage;
    ConductorSizeSettingsPage m_conductorSizePage;
    ConductorPropertySettingsPage m_conductorMaterialPage;
    ConductorPropertySettingsPage m_conductorTemperaturePage;
    ConductorPropertySettingsPage m_conductorInsulationPage;
    /// <summary>
    /// Snapshot of the active document's circuits and wires, taken in initializeContainers and
    /// exposed read-only to the pages.
    /// </summary>
    IList<ElectricalSystem> m_allCircuits;
    public IList<ElectricalSystem> AllCircuits { get { return m_allCircuits; } }
    IList<Wire> m_allWires;
    public IList<Wire> AllWires { get { return m_allWires; } }

    public bool IsDirty { get; set; } = true;
    
    // Used to check whether the current frontend is in an editing process.
    // This is needed because datamgr only handles editing message in frontend. 
    // The frontend doesn't notify us when it enters/leaves an editing process.
    SettingsPageBase m_activePage = null;
    SettingsPageBase m_inEditingPage = null;  // the one that is requested to start the editing process
    /// <summary>
    /// Set by onValidateValue and cleared by onValueChange; the dialog reads it through IsEditingUI
    /// so Esc does not close the window mid-edit.
    /// </summary>
    bool m_isEditing = false;
    public bool IsEditingUI { get { return m_isEditing; } }

    CableSettingsDlg m_hostDlg;
    WebBrowserControl m_browserControl;
    ExternalDataMgrUI.CustomizeStyle m_customizeStyle;

    public CableSettingsBrowserHost(CableSettingsDlg dlg, WebBrowserControl browserControl) 
    {
      // All six pages are built once and live as long as the host; the three property pages share
      // one class and differ only by ConductorPropertyType.
      m_cableSizePage = new CableSizeSettingsPage(this);
      m_cableTypePage = new CableTypeSettingsPage(this);
      m_conductorSizePage = new ConductorSizeSettingsPage(this);
      m_conductorMaterialPage = new ConductorPropertySettingsPage(this, ConductorPropertyType.Material);
      m_conductorTemperaturePage = new ConductorPropertySettingsPage(this, ConductorPropertyType.TemperatureRating);
      m_conductorInsulationPage = new ConductorPropertySettingsPage(this, ConductorPropertyType.InsulationMaterial);
      m_activePage = m_conductorMaterialPage;

      m_customizeStyle = new ExternalDataMgrUI.CustomizeStyle();
      m_customizeStyle.enableCellDividerLine = true;
      m_customizeStyle.enableErrorNotification = false;

      // Creates the lists before SetNewDialog runs, because SetNewDialog clears them when dlg is
      // null.
      initializeContainers();
      SetNewDialog(dlg, browserControl);
    }

    /// <summary>
    /// Attaches the host to a new dialog and browser, or detaches it when both are null. In both
    /// cases the active page is reset to null, so the getters return "{}" until onTabChanged
    /// selects a page. Detaching calls onClose on every page and empties the wire and circuit
    /// lists; attaching collects them again from the active document.
    /// </summary>
    public void SetNewDialog(CableSettingsDlg dlg, WebBrowserControl browserControl)
    {
      m_hostDlg = dlg;
      m_browserControl = browserControl;
      m_activePage = null;

      if (dlg == null)
      {
        m_cableSizePage.onClose();
        m_cableTypePage.onClose();
        m_conductorSizePage.onClose();
        m_conductorMaterialPage.onClose();
        m_conductorTemperaturePage.onClose();
        m_conductorInsulationPage.onClose();

        m_allCircuits.Clear();
        m_allWires.Clear();
      }
      else
      {
        initializeContainers();
      }
    }

    private void initializeContainers()
    {
      // Each collector filters by element class, and the results are then type-checked and cast to
      // build typed lists.
      var wireColl = new FilteredElementCollector(ServerApp.Instance.ActiveDocument).WherePasses(new ElementClassFilter(typeof(Wire))).ToElements();
      m_allWires = wireColl.Where(wireElem => wireElem is Wire).Select(wireElem => wireElem as Wire).ToList();

      var circuitColl = new FilteredElementCollector(ServerApp.Instance.ActiveDocument).WherePasses(new ElementClassFilter(typeof(ElectricalSystem))).ToElements();
      m_allCircuits = circuitColl.Where(circuitElem => circuitElem is ElectricalSystem).Select(circuitElem => circuitElem as ElectricalSystem).ToList();
    }

    public override bool getIsLT()
    {
      return ServerApp.Instance.UIApp.Application.Product == ProductType.LT;
    }

    public override string getLanguage()
    {
      return ServerApp.Instance.Language;
    }

    /// <summary>
    /// Returns the theme enum as an int. If reading the current theme throws a Revit
    /// ApplicationException, the failure is written to the journal and Dark is returned.
    /// </summary>
    public override int getCurrentTheme()
    {
      // The initial theme is Dark
      UITheme uiTheme = UITheme.Dark;

      try
      {
        uiTheme = UIThemeManager.CurrentTheme;
      }
      catch (Autodesk.Revit.Exceptions.ApplicationException appException)
      {
        ServerApp.Instance.UIApp.Application.WriteJournalComment("Failed to getCurrentTheme: " + appException.Message, false);
      }
      return (int)uiTheme;
    }

    /// <summary>
    /// Maps the dialog's CurrentSettings to a page. Only CableType turns on the side panel, and the
    /// type filter is always off here. With no dialog attached, the switch sees null and takes the
    /// default branch.
    /// </summary>
    public void onTabChanged()
    {
      bool enableSidePanel = false;
      bool enableTypeFilter = false;
      switch (m_hostDlg?.CurrentSettings)
      {
        case SettingsType.ConductorSize:
          m_activePage = m_conductorSizePage;
          break;
        case SettingsType.ConductorMaterial:
          m_activePage = m_conductorMaterialPage;
          break;
        case SettingsType.TemperatureRating:
          m_activePage = m_conductorTemperaturePage;
          break;
        case SettingsType.InsulationMaterial:
          m_activePage = m_conductorInsulationPage;
          break;
        case SettingsType.CableSize:
          m_activePage = m_cableSizePage;
          break;
        case SettingsType.CableType:
          enableSidePanel = true;
          m_activePage = m_cableTypePage;
          break;
        default:
          DebugWarnService.warn("Invalid settings tab type!", "Sam Example", "08/23/2024");
          break;
      }

      // The schemas are set up and the page cache is cleared before updateRowData(true)
      // regenerates the rows. Only after that is SchemaUpdated posted, followed by the style
      // change.
      m_activePage.setUpColumnSchema();
      m_activePage.setUpDetailsSchema();
      m_activePage.clearCachedData();
      m_activePage.updateRowData(true);
      HandleEvent("SchemaUpdated");

      m_customizeStyle.enableSidePanel = enableSidePanel;
      m_customizeStyle.enableTypeFilter = enableTypeFilter;
      HandleEvent("CustomizeStyleUpdated");
    }

    /// <summary>
    /// Runs the action synchronously on the dialog's dispatcher. With no dialog attached, the
    /// action is dropped.
    /// </summary>
    void HandleOnMainThread(Action action)
    {
      if (m_hostDlg != null)
      {
        m_hostDlg.Dispatcher.Invoke(DispatcherPriority.Normal, action);
      }
    }

    public override string getSchema()
    {
      if (m_activePage == null)
        return "{}";
      return m_activePage.getSchema();
    }

    public override string getData()
    {
      if (m_activePage == null)
        return "{}";
      return m_activePage.getData();
    }

    /// <summary>
    /// Runs the command on the UI thread, refreshes rows without a full rebuild, and then notifies
    /// the web page.
    /// </summary>
    public override void onCommand(string cmdId, string rowsJson)
    {
      HandleOnMainThread(() =>
        {
          m_activePage.onCommand(cmdId, rowsJson);
          m_activePage.updateRowData(false);    // only update is allowed when onValueChange is called from main thread.

          postDataChangedEvent();
        });
    }

    public override string getContentToolsConfig(string rowsJson)
    {
      if (m_activePage == null)
        return "{}";
      return m_activePage.getContentToolsConfig(rowsJson);
    }

    /// <summary>
    /// An edit starts here: the host records the page that owns the cell being validated.
    /// </summary>
    public override string onValidateValue(string rowId, string columnId, string value)
    {
      m_isEditing = true;
      m_inEditingPage = m_activePage;
      return m_activePage.onValidateValue(rowId, columnId, value);
    }

    public override string getCustomizeStyle()
    {
      return JsonConvert.SerializeObject(m_customizeStyle);
    }

    /// <summary>
    /// Example: a user edits a cell on the Material tab and switches to Cable Size before
    /// committing. m_inEditingPage is then Material and the active page is Cable Size. The value is
    /// committed to Material, and Cable Size's columns and rows are rebuilt with SchemaUpdated
    /// posted instead of DataChanged.
    /// </summary>
    public override void onValueChange(string rowId, string columnId, string value)
    {
      m_isEditing = false;

      bool pageSwitched = m_inEditingPage != null && m_inEditingPage != m_activePage;
      SettingsPageBase commitPage = pageSwitched ? m_inEditingPage : m_activePage;

      // It needs some time to do the validation after the finish value input.
      HandleOnMainThread(() => 
      {
        commitPage.onValueChange(rowId, columnId, value);
        commitPage.updateRowData(false);    // only update is allowed when onValueChange is called from main thread.

        if (pageSwitched)
        {
          m_activePage.setUpColumnSchema();
          m_activePage.updateRowData(true);
          HandleEvent("SchemaUpdated");
        }
        else
        {
          postDataChangedEvent();
        }
      });
      // Dispatcher.Invoke is synchronous, so the commit has already run when the editing page is
      // cleared. The page is also cleared when no dialog exists and the commit was skipped.
      m_inEditingPage = null;
    }

    /// <summary>
    /// If the active page queued rows to focus, their ids go out as a second JSON string parameter.
    /// The list is then cleared so the next DataChanged doesn't repeat them.
    /// </summary>
    private void postDataChangedEvent()
    {
      if (m_activePage.RowIdsToFocusAfterEditing.Count > 0)
      {
        HandleEvent("DataChanged", JsonConvert.SerializeObject(m_activePage.RowIdsToFocusAfterEditing));
        m_activePage.RowIdsToFocusAfterEditing.Clear();
      }
      else
        HandleEvent("DataChanged");
    }

    public override string getDetailsSchema(string rowsJson)
    {
      if (m_activePage == null)
        return "{}";
      return m_activePage.getDetailsSchema();
    }

    public override string getDetailsData(string rowsJson)
    {
      if (m_activePage == null)
        return "{}";
      return m_activePage.getDetailsData(rowsJson);
    }

    /// <summary>
    /// The parameters are serialized as one JSON array and posted to the page; for example,
    /// HandleEvent("SchemaUpdated") posts ["SchemaUpdated"]. The call does nothing without a
    /// browser control, and an InvalidOperationException from posting only produces a debug
    /// warning.
    /// </summary>
    public void HandleEvent(params object[] parameters)
    {
      if (m_browserControl != null)
      {
        try
        {
          string script = JsonConvert.SerializeObject(parameters);
          m_browserControl.PostWebMessage(script);
        }
        catch (System.InvalidOperationException invalidOpEx)
        {
          DebugWarnService.warn("Error when executing js callback: " + invalidOpEx.Message, "Sam Example", "08/23/2024");
        }
      }
    }
  }

  /// <summary>
  /// Row shape for the cable size grid. Each column id comes from Utils.GetFieldName applied to a
  /// lambda that selects the matching field.
  /// </summary>
  struct CableSizeData
  {
    public string id;
    public string name;
    public string comments;
    public int numberOfHotConductors;
    public string hotConductorSize;
    public int numberOfNeutralConductors;
    public string neutralConductorSize;
    public int numberOfGroundConductors;
    public string groundConductorSize;
    public int numberOfOtherConductors;
    public string otherConductorSize;

    public static readonly string CommentsColumnId = Utils.GetFieldName<CableSizeData>((data) => data.comments);
    public static readonly string NumberOfHotConductorsColumnId = Utils.GetFieldName<CableSizeData>((data) => data.numberOfHotConductors);
    public static readonly string HotConductorSizeColumnId = Utils.GetFieldName<CableSizeData>((data) => data.hotConductorSize);
    public static readonly string NumberOfNeutralConductorsColumnId = Utils.GetFieldName<CableSizeData>((data) => data.numberOfNeutralConductors);
    public static readonly string NeutralConductorSizeColumnId = Utils.GetFieldName<CableSizeData>((data) => data.neutralConductorSize);
    public static readonly string NumberOfGroundConductorsColumnId = Utils.GetFieldName<CableSizeData>((data) => data.numberOfGroundConductors);
    public static readonly string GroundConductorSizeColumnId = Utils.GetFieldName<CableSizeData>((data) => data.groundConductorSize);
    public static readonly string NumberOfOtherConductorsColumnId = Utils.GetFieldName<CableSizeData>((data) => data.numberOfOtherConductors);
    public static readonly string OtherConductorSizeColumnId = Utils.GetFieldName<CableSizeData>((data) => data.otherConductorSize);
  }
}
