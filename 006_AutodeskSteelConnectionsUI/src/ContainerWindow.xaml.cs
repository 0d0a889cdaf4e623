/*
 * Hosts one or more native child-window pages inside a WPF dialog. In property-sheet style it
 * shows one tab button per prompt in a left column; otherwise it shows a single page sized to its
 * native window. The constructor stores the pages and prompts, sizes the window, builds the
 * buttons and shows the first page, and each tab click swaps which host control sits in spContent.
 * OK and Cancel send WM_OK or WM_CANCEL to the first page's child window before closing, and
 * Escape closes with a false result. Each button's Tag holds the index that links a prompt to its
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Autodesk.SteelConnectionsDB;

namespace Autodesk.SteelConnectionsUI
{
  public partial class ContainerWindow : Window
  {

    #region "Methods"

    /// <summary>
    /// Custom message codes sent to the hosted child window so it can react to OK or Cancel.
    /// </summary>
    private const int WM_OK = 0x0802;
    private const int WM_CANCEL = 0x0801;

    private List<WPFControlHost> _HostControlPages;
    private List<Button> _Buttons = new List<Button>();
    private List<string> _Prompts = new List<string>();
    private bool _DisplayPropSheetStyle = true;
    private double _DpiScale = 1;

    public ContainerWindow(IntPtr owner, List<WPFControlHost> hostControl, List<string> prompts, string title, double height, double width, bool bDisplayPropSheetStyle)
    {
      InitializeComponent();
      // Stored once here so InitializePages can convert native pixel sizes into device-independent
      // units.
      _DpiScale = VisualTreeHelper.GetDpi(this).PixelsPerDip;

      _DisplayPropSheetStyle = bDisplayPropSheetStyle;
      _Prompts = prompts;
      _HostControlPages = hostControl;

      spContent.Children.Clear();
      if (!string.IsNullOrEmpty(title))
      {
        this.Title = title;
      }

      if (!Double.IsNaN(height))
      {
        // NaN keeps the XAML height. Property-sheet style adds room for the tab column and the
        // dialog buttons.
        this.Height = height + ((_DisplayPropSheetStyle) ? 45 : 0);
      }

      if (!Double.IsNaN(width))
      {
        this.Width = width + ((_DisplayPropSheetStyle) ? 90 : 0);
      }

      // Attach the window to the Revit application
      if (owner != IntPtr.Zero)
      {
        // Setting Owner on the interop helper parents this WPF window to the native owner handle.
        // The helper itself is not kept.
        WindowInteropHelper helper = new WindowInteropHelper(this) { Owner = owner };
      }

      this.KeyDown += new KeyEventHandler(OnKeyDown);
      // Runs after the sizing above because the single-page path may enlarge Height and Width to
      // fit the native page.
      InitializePages();

      // Button captions come from a resource lookup by number.
      btnOK.Content = HelperMethods.ReadUPS_PRP(21016);
      btnCancel.Content = HelperMethods.ReadUPS_PRP(21017);

    }

    private void InitializePages()
    {
      if (_DisplayPropSheetStyle)
      {
        var sContainer = new ScrollViewer();
        sContainer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

        for (var iPage = 0; iPage < _Prompts.Count; iPage += 1)
        {
          var tabBtn = new Button();

          tabBtn.Click += new RoutedEventHandler(btn_Click);
          tabBtn.Template = this.Resources["ButtonTemplate_Page"] as ControlTemplate;
          // Prompts write a literal ampersand as a doubled one, so it is collapsed here for
          // display.
          tabBtn.Content = _Prompts[iPage].Replace("&&", "&");
          // This index ties the button to the matching entry in _HostControlPages.
          tabBtn.Tag = iPage;

          _Buttons.Add(tabBtn);
          spPanelPagesGroups.Children.Add(tabBtn);
        }

        sContainer.Content = spPanelPagesGroups;

        if (_Buttons.Count > 0)
        {
          // Because of hosting control's width already determined by properties initially, we want tab width does not influence window width
          var btn = _Buttons[0];
          gcLeftColumn.Width = new GridLength(btn.ActualWidth + 50);

          // Highlights the first tab and shows page 0 at startup.
          ActivatePage(btn);

        }

      } else
        {
          // Collapses the tab column and splitter so only the single page is visible.
          gcLeftColumn.MinWidth = 0;
          gcLeftColumn.Width = new GridLength(0, GridUnitType.Auto);
          gsSplitter.Visibility = Visibility.Collapsed;

          if (_HostControlPages != null)
          {
            NativeMethods.RECT rect;
            NativeMethods.GetWindowRect(_HostControlPages[0].ChildHwnd, out rect);
            // The native rect is in physical pixels, and dividing by PixelsPerDip gives WPF units.
            // For example, 300 px at a scale of 1.5 becomes 200.
            int width = (int)(rect.Width / _DpiScale);
            int height = (int)(rect.Height / _DpiScale);

            _HostControlPages[0].Width = width;
            _HostControlPages[0].Height = height;

            // The extra 85 leaves room below the page for the dialog buttons. The window only
            // grows here and never shrinks.
            if ((height + 85) > this.Height)
              this.Height = height + 85;

            if (width > this.Width)
              this.Width = width;

            spContent.Children.Add(_HostControlPages[0]);

          }
        }
    }

    private void btn_Click(object sender, RoutedEventArgs e)
    {
      var btn = sender as Button;
      ActivatePage(btn);
    }

    private void OnKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
      {
        this.DialogResult = false;
        this.Close();
        e.Handled = true;
      }
    }

    /// <summary>
    /// Shared handler for OK and Cancel, whose Tag holds 0 for OK and another number for Cancel.
    /// </summary>
    private void ButtonClick(object sender, RoutedEventArgs e)
    {
      var btn = sender as Button;
      var r = true;

      if (btn != null && _HostControlPages != null)
      {
        var nCode = -1;

        if (btn.Tag != null && int.TryParse(btn.Tag.ToString(), out nCode))
        {
          // Only a Tag of 0 gives a true result. A missing or non-numeric Tag sends no message and
          // leaves the result true. The message always goes to the first page's child window,
          // whichever page is showing.
          r = nCode == 0;
          // Press button wm_ok if 0, wm_cancel otherwise
          NativeMethods.SendMessage(_HostControlPages[0].ChildHwnd, nCode == 0 ? WM_OK : WM_CANCEL, IntPtr.Zero, IntPtr.Zero);
        }
      }

      this.DialogResult = r;
      this.Close();
    }

    /// <summary>
    /// Gives the clicked button the pressed template, resets the others, and swaps its page into
    /// spContent.
    /// </summary>
    private void ActivatePage(Button curBtn)
    {
      if (curBtn != null)
      {
        curBtn.Template = this.Resources["ButtonTemplatePressed_Page"] as ControlTemplate;
        var btns = _Buttons.Where(x => x.Tag != curBtn.Tag);
        foreach (var btn in btns)
        {
          btn.Template = this.Resources["ButtonTemplate_Page"] as ControlTemplate;
        }

        var pageIndex = -1;
        if (curBtn.Tag != null && int.TryParse(curBtn.Tag.ToString(), out pageIndex))
        {
          spContent.Children.Clear();
          // Page height follows the window height. For example, a 500-unit window gives a 395-unit
          // page.
          _HostControlPages[pageIndex].Height = this.Height * 0.79;
          spContent.Children.Add(_HostControlPages[pageIndex]);
        }
      }
    }
    #endregion
  }
}
