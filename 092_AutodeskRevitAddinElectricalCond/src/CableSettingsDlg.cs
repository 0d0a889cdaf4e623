/*
 * Shows a web page for editing electrical conductor and cable settings inside a child window of
 * the application's main window, and keeps a shared host object in step with the settings tab the
 * user has chosen. The constructor builds the browser control and binds it to the single
 * CableSettingsBrowserHost instance, creating it or rebinding it. It exposes that instance to the
 * page as "browserHost" and loads an index.html stored beside the assembly. The two tab-selection
 * handlers turn outer and inner tab indices into a SettingsType and call onTabChanged only when
 * the type changes. OK, Cancel and Escape close the window through a deferred dispatcher call, and
 * closing unbinds the host from this dialog.
 */
using Autodesk.Revit.UI;
using Autodesk.UI.Windows;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using Autodesk.Revit.ApplicationServices;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Application = Autodesk.Revit.ApplicationServices.Application;
using System.Windows.Controls;
using System.Drawing;

namespace Autodesk.Revit.Addin.ElectricalConductorCableUI
{
  public partial class CableSettingsDlg : ChildWindow
  {
    public bool IsModal { get; private set; } = true;
    /// <summary>
    /// Starts at ConductorMaterial, which matches outer tab 0 and inner tab 0, so the onTabChanged
    /// call in the constructor reports this starting type.
    /// </summary>
    public SettingsType CurrentSettings { get; private set; } = SettingsType.ConductorMaterial;

    private WebBrowserControl m_browser;
    /// <summary>
    /// Remembers the last inner conductor-type tab (0, 1 or 2) so that returning to outer tab 0
    /// restores it. For example, choosing inner tab 2, then outer tab 1, then outer tab 0 yields
    /// InsulationMaterial again.
    /// </summary>
    private int m_conductorTypeIndex;

    private CableSettingsDlg(UIApplication uiApp)
    {
      InitializeComponent();
      Loaded += OnLoaded;

      WebBrowserControl.EnableDevTools = Application.IsDebugModeSet("EnableDebugToolsInWebBrowserControl");

      SetParent(uiApp.MainWindowHandle);

      WebBrowserControlSettings settings = new WebBrowserControlSettings()
      {
        // For performance optimization
        CefSharpCompatibleObjectHosting = false,
      };
      m_browser = new WebBrowserControl(settings)
      {
        Name = "browser",
        Uid = "BrowserView",
        HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
        VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
        Margin = new Thickness(0, 0, 0, 0),
      };

      // One host instance is reused each time the dialog opens: the first dialog creates it and
      // later dialogs rebind it to their own window and browser. This runs before the page is
      // loaded, so the object registered below is already bound to this dialog.
      if (CableSettingsBrowserHost.Instance == null)
        CableSettingsBrowserHost.Instance = new CableSettingsBrowserHost(this, m_browser);
      else
        CableSettingsBrowserHost.Instance.SetNewDialog(this, m_browser);
      CableSettingsBrowserHost.Instance.onTabChanged();
      
      // Instance is read when the page asks for host objects, so the page receives the instance as
      // bound at that moment.
      m_browser.RegisterHostObjects += (s, e) => e.RegisterHostObject("browserHost", CableSettingsBrowserHost.Instance);
      m_browser.IsBrowserInitializedChanged += BrowserOnIsBrowserInitializedChanged;
      // Setting Address starts loading the page. The initialization handler is attached first so
      // it cannot miss the change.
      m_browser.Address = GetHomePageUrl();

      m_mainPanel.Children.Add(m_browser);

    }
    private void BrowserOnIsBrowserInitializedChanged(object sender, IsBrowerInitializedChangedEventArgs e)
    {
      // The colour is applied only once the browser reports itself initialized, and again on each
      // later change to true.
      if (e.IsBrowserInitialized)
        ResetBrowserBackgroundColor();
    }

    public void Reload()
    {
      m_browser.Address = GetHomePageUrl();
    }

    public void ResetBrowserBackgroundColor()
    {
      Autodesk.Revit.DB.Color uiBackgroundColor = UIThemeManager.GetCurrentFrameBackgroundColor();
      // Alpha is fixed at 255, so the background is always opaque, and the theme's red, green and
      // blue values are copied over unchanged.
      m_browser.BackgroundColor = Color.FromArgb(255, uiBackgroundColor.Red, uiBackgroundColor.Green, uiBackgroundColor.Blue);
    }

    void OnLoaded(Object sender, RoutedEventArgs e)
    {
      run_Helplink.Text = Properties.Resources.String_Hyperlink_Help;
    }

    // This is the only public interface exposed from this class
    // called by the PropertiesPalette class
    public static bool? ShowDialog(UIApplication app)
    {
      CableSettingsDlg dlg = new CableSettingsDlg(app);
      return dlg.ShowDialog();
    }

    private void closeDialog(bool result)
    {
      // The close is queued on the dispatcher rather than run inline, so it happens after the
      // current click or key handler has returned.
      Dispatcher.BeginInvoke(new Action(() =>
      {
        DialogResult = result;
        Close();
      }));
    }

    private void BtnOK_Click(object sender, RoutedEventArgs e)
    {
      closeDialog(true);
    }

    void BtnCancel_Click(Object sender, RoutedEventArgs e)
    {
      closeDialog(false);
    }

    protected override bool OnContextHelp()
    {
      ContextualHelp ch =
        new ContextualHelp(ContextualHelpType.ChmFile,
        "HDialog_BuildingSystems_RbsElectricalConductors");
      ch.Launch();

      return true;
    }

    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed(e);
      // Clears the host's link to this closed window and browser. The next dialog relinks it
      // through SetNewDialog in its constructor.
      CableSettingsBrowserHost.Instance?.SetNewDialog(null, null);
    }

    private void SettingsType_SelectionChanged(Object sender, SelectionChangedEventArgs e)
    {
      var prevSettingsType = CurrentSettings;
      // Selection events bubble up from controls nested in the tab control; only those that the
      // tab control raised itself (e.OriginalSource) change the settings type.
      TabControl tabControl = e.OriginalSource == sender ? e.OriginalSource as TabControl : null;
      if (tabControl != null)
      {
        // The inner conductor-type tabs are shown only while outer tab 0 is selected.
        m_conductorTypeTabControl.Visibility = tabControl.SelectedIndex == 0 ? Visibility.Visible : Visibility.Collapsed;
        switch (tabControl.SelectedIndex)
        {
          case 0:
            {
              CurrentSettings = SettingsType.ConductorMaterial;
              if (m_conductorTypeIndex == 1)
                CurrentSettings = SettingsType.TemperatureRating;
              else if (m_conductorTypeIndex == 2)
                CurrentSettings = SettingsType.InsulationMaterial;

              break;
            }
          case 1:
            {
              CurrentSettings = SettingsType.ConductorSize;
              break;
            }
          case 2:
            {
              CurrentSettings = SettingsType.CableSize;
              break;
            }
          case 3:
            {
              CurrentSettings = SettingsType.CableType;
              break;
            }
        }

        if (prevSettingsType != CurrentSettings)
          CableSettingsBrowserHost.Instance.onTabChanged();
      }
    }

    private void ConductorType_SelectionChanged(Object sender, SelectionChangedEventArgs e)
    {
      var prevSettingsType = CurrentSettings;
      // Unlike the outer handler, this one does not compare the source with the sender, so any
      // TabControl raising the event is accepted. An index outside 0 to 2 leaves CurrentSettings
      // and m_conductorTypeIndex unchanged.
      TabControl tabControl = e.OriginalSource as TabControl;
      if (tabControl != null)
      {
        switch (tabControl.SelectedIndex)
        {
          case 0:
            {
              CurrentSettings = SettingsType.ConductorMaterial;
              m_conductorTypeIndex = 0;
              break;
            }
          case 1:
            {
              CurrentSettings = SettingsType.TemperatureRating;
              m_conductorTypeIndex = 1;
              break;
            }
          case 2:
            {
              CurrentSettings = SettingsType.InsulationMaterial;
              m_conductorTypeIndex = 2;
              break;
            }
        }

        if (prevSettingsType != CurrentSettings)
          CableSettingsBrowserHost.Instance.onTabChanged();
      }
    }

    private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      //  during editing, user may press Esc to end the input,
      //  but it would also close the dialog at the same time.
      if (CableSettingsBrowserHost.Instance != null && CableSettingsBrowserHost.Instance.IsEditingUI)
        return;

      // ESC key gets blocked by browser in Revit2025. Since it is difficult to 
      // overwrite the behavior in js side, just handle it in c# side.
      if (e.Key == Key.Escape)
        closeDialog(false);
    }

    private string GetHomePageUrl()
    {
      // The page path is always the resource folder next to the running assembly. For an assembly
      // in folder F, the result is F\resource\index.html.
      return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "resource\\index.html");
    }
  }
}
