/*
 * Hosts the property pages of one steel connection in a WPF window: native page windows obtained
 * from the Advance Steel connection object are wrapped in WPFControlHost controls and shown one at
 * a time through buttons, optionally arranged under expanders of which only one stays open.
 * GetConnectionPages fills parallel lists of page handles, prompts, groups and group names inside
 * a FabricationTransaction, and InitPages turns them into buttons whose Tag is an index into
 * _hosterJointPages. When the connection type has a code check engine, a JointDesignPage becomes
 * host 0, ahead of the native pages. _Rule is a native pointer kept across calls, so
 * RefreshUserPages can re-query the pages without rebuilding the buttons, and Dispose releases
 * everything through ClearPages(false).
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.Revit.DB;
using Autodesk.SteelConnectionsDB;
using RevitExternalDefinition = Autodesk.Revit.DB.ExternalDefinition;

namespace Autodesk.SteelConnectionsUI
{
  using System;
  using System.Diagnostics;
  using System.Runtime.InteropServices;
  using System.Windows;
  using System.Windows.Documents;
  using System.Windows.Media;
  using System.Windows.Navigation;
  using UserInterfaceUtility.Framework.Processes;

  /// <summary>
  /// Interaction logic for JointDialog.xaml
  /// </summary>
  public partial class JointDialog : Window, IControlHost, IDisposable
  {
    /// <summary>
    /// Height given to each expander header; InitPages subtracts one per group from 325 to cap how
    /// tall an open group may grow.
    /// </summary>
    const double EXPANDER_HEIGHT = 25.0;

    /// <summary>
    /// Native page window handles; their positions match _pagesPrompts, and the int arrays in
    /// _pagesGroups index into both.
    /// </summary>
    List<nint> _jointPages = new List<nint>();
    List<string> _pagesPrompts = new List<string>();
    /// <summary>
    /// Each entry is an int[] of page indices for one group, in display order; it stays empty when
    /// the connection reports no groups.
    /// </summary>
    List<object> _pagesGroups = new List<object>();
    List<string> _groupsNames = new List<string>();

    List<Expander> _expanders = new List<Expander>();
    List<Button> _buttons = new List<System.Windows.Controls.Button>();
    /// <summary>
    /// One host per button, in button creation order, so a button's Tag is its index here.
    /// </summary>
    List<IControlHost> _hosterJointPages = new List<IControlHost>();

    /// <summary>
    /// Native pointer handed back and forth with the connection's GetConnectionPages and
    /// FreeConnectionPages; it is zeroed only by ClearPages(false).
    /// </summary>
    nint _Rule = IntPtr.Zero;

    public bool HasGroups { get; set; }

    public bool IsValid { get; set; }

    private Document _doc = null;

    internal SteelConnectionHandler Handler { get; private set; }   

    private bool _hasCodeCheckEngine;

    private MemorySMJoint _memJoint = null;
    private bool disposedValue;

    #region constructor
    internal JointDialog(SteelConnectionHandler connHandler, Document doc)
    {
      InitializeComponent();//this will trigger LoadFramework
      Handler = connHandler;
      _doc = doc;

      {

        // A missing palette entry means no code check page is added.
        var paletteData = Handler.Connection.GetConnectionHandlerTypeData(doc);
        if (paletteData != null)
        {
          _hasCodeCheckEngine = paletteData.HasCodeCheckEngine;
        }
        else
        {
          _hasCodeCheckEngine = false;
        }

        //get connection's pages
        try
        {
          // Pages and buttons are built only when the connection returns valid pages; otherwise
          // the window opens without page buttons.
          if (GetConnectionPages(true))
          {
            InitPages();
          }
        }
        catch (System.Exception ex)
        { 
        }

        Run myRun = new Run(HelperMethods.ReadUPS_PRP(120635));
        hlHelp.Inlines.Clear();
        hlHelp.Inlines.Add(myRun);
      }
    }

    #endregion

    //refresh pages that holds prompts, tables or preview
    //e.g.: use it if no Code Check is available and user modifies some elements inside the connection subelements
    //AND also needed for code check in-place calculations
    //DO NOT RESET THE PAGES 'CAUSE SOME also counting on _Rule memory
    public void RefreshUserPages()
    {
      // refresh is true, so the code check host at index 0 survives and _Rule is kept for the next
      // query.
      ClearPages(true);
      _ = GetConnectionPages(false);

      if (!HasGroups)
      {
        // With a code check engine, index 0 of _jointPages holds IntPtr.Zero for the code check
        // page, so wrapping starts at 1 and the new hosts line up with the existing button tags.
        for (int i = _hasCodeCheckEngine ? 1 : 0; i < _jointPages.Count; i++)
        {
          WPFControlHost host = new WPFControlHost(_jointPages[i]);
          _hosterJointPages.Add(host);
        }
      }
      else
      {
        // Group 0 is then the General group holding only the code check page, so it is skipped;
        // hosts are added in the same group and page order InitPages used.
        for (int i = _hasCodeCheckEngine ? 1 : 0; i < _pagesGroups.Count; i++)
        {
          if (_pagesGroups[i] is int[] ptr)
          {
            for (int j = 0; j < ptr.Length; j++)
            {
              WPFControlHost host = new WPFControlHost(_jointPages[ptr[j]]);
              _hosterJointPages.Add(host);
            }
          }
        }
      }
    }

    public void ClearPages(bool refresh)
    {
      if (refresh)
      {
        // The reference count on _Rule is raised before the pages are freed, since refresh mode
        // keeps _Rule for the next GetConnectionPages call.
        if (_Rule != System.IntPtr.Zero)
        {
          _ = Marshal.AddRef(_Rule);
        }
      }

      var dst = SteelModelManager.Instance.GetAttachments(_doc);
      if (dst != null)
      {
        using (FabricationTransaction transaction = new FabricationTransaction(_doc, true, "find AS connection"))
        {
          RvtExtLink extLink = dst.RevitLink;
          string extHandle = extLink.GetExtHandle(Handler.ConnectionGuid);
          UserAutoConstructionObject connection = null;
          // When the connection has no handle in the Revit link, a new connection object is
          // created only to release the pages held by _Rule.
          if (!String.IsNullOrEmpty(extHandle))
          {
            FilerObject fObj = FilerObject.GetFilerObjectByHandle(extHandle);
            if (null != fObj)
            {
              connection = fObj as UserAutoConstructionObject;
            }
          }
          else
            connection = new UserAutoConstructionObject();

          if (null != connection)
          {
            connection.FreeConnectionPages(_Rule);
            connection.Dispose();
          }
        }
      }

      if (refresh)
      {
        for (int i = _hasCodeCheckEngine ? 1 : 0; i < _hosterJointPages.Count; i++)
        {
          _hosterJointPages[i].Dispose();
          _hosterJointPages[i] = null;
        }

        // Example: a code check engine and 4 hosts dispose hosts 1 to 3 and remove 3 entries from
        // index 1, leaving only the JointDesignPage.
        _hosterJointPages.RemoveRange(_hasCodeCheckEngine ? 1 : 0, _hosterJointPages.Count - (_hasCodeCheckEngine ? 1 : 0));
      }
      else
      {
        // A full clear drops _Rule, so the next GetConnectionPages starts from a zero pointer.
        _Rule = IntPtr.Zero;
        for (int i = 0; i < _hosterJointPages.Count; i++)
        {
          _hosterJointPages[i].Dispose();
          _hosterJointPages[i] = null;
        }
        _hosterJointPages.Clear();
      }
    }

    private bool GetConnectionPages(bool updateWindowSize)
    {
      nint[] jointPages = null;
      string[] promptsPages = null;
      int[][] groupsPages = null;
      string[] groupsNames = null;
      string title = String.Empty;
      UserAutoConstructionObject.GUIDimension guiDimensionVAr = UserAutoConstructionObject.GUIDimension.DIMENSION_UNKNOWN;

      bool IsValidConnectionPages = false;
      var dst = SteelModelManager.Instance.GetAttachments(_doc);

      if (dst != null)
      {
        // in order to call RvtExtLink methods, f.i. getExtHandle
        using (FabricationTransaction transaction = new FabricationTransaction(_doc, true, "get connection pages"))
        {
          RvtExtLink extLink = dst.RevitLink;
          string extHandle = extLink.GetExtHandle(Handler.ConnectionGuid);
          if (!String.IsNullOrEmpty(extHandle))
          {
            //init joint with the connection that are used to build this window
            FilerObject fObj = FilerObject.GetFilerObjectByHandle(extHandle);
            if (null != fObj)
            {
              UserAutoConstructionObject connection = fObj as UserAutoConstructionObject;
              if (null != connection)
              {
                _memJoint = new MemorySMJoint(connection, _doc, Handler);
                // _Rule is boxed so the connection can replace it through the ref parameter; the
                // new value is copied back only when it comes back as an IntPtr and the call
                // succeeded.
                ValueType vtRule = _Rule;
                IsValidConnectionPages = connection.GetConnectionPages(ref vtRule, _memJoint, ref jointPages, ref promptsPages, ref groupsPages, ref groupsNames, ref title, ref guiDimensionVAr);
                if (IsValidConnectionPages)
                {
                  if (vtRule is System.IntPtr ptr)
                  {
                    _Rule = ptr;
                  }
                }
              }
            }
          }

          // The transaction is committed even when no connection is found.
          transaction.Commit();
        }
      }

      // Lists, title and size change only when every output is present and the title is not empty;
      // the return value reflects only the connection call's result.
      if (IsValidConnectionPages && (null != jointPages) && (null != promptsPages) && (null != groupsPages) && (null != groupsNames) && !String.IsNullOrEmpty(title))
      {
        IsValid = true;

        if (updateWindowSize)
          SetDialogSize(guiDimensionVAr, jointPages);

        _pagesPrompts.Clear();
        _groupsNames.Clear();
        _pagesGroups.Clear();
        _jointPages.Clear();

        // An empty group array switches the dialog to a flat list of page buttons.
        HasGroups = (groupsPages.Length != 0);

        Title = title;

        if (HasGroups)
        {
          _pagesPrompts.AddRange(promptsPages);
          _jointPages.AddRange(jointPages);
          //if exist check code page then add it to first group

          if (_hasCodeCheckEngine)
          {
            // The code check prompt goes at the end of the prompt list, at index cnt, which the
            // new General group references so it shows first.
            _pagesPrompts.Add(HelperMethods.ReadUPS_PRP(20133));//Code Check

            int cnt = promptsPages.Length;
            _groupsNames.Add(HelperMethods.ReadUPS_PRP(20082));//General
            _pagesGroups.Add(new int[] { cnt });

            // A zero handle stands for the code check page, which is not a native window, keeping
            // _jointPages aligned with _pagesPrompts.
            _jointPages.Add(IntPtr.Zero);
          }

          _pagesGroups.AddRange(groupsPages);
          _groupsNames.AddRange(groupsNames);
        }
        else
        {
          if (_hasCodeCheckEngine)
          {
            // Without groups the code check page takes index 0 in both lists, ahead of the
            // connection's pages.
            _pagesPrompts.Add(HelperMethods.ReadUPS_PRP(20133));//Code Check
            _jointPages.Add(IntPtr.Zero);
          }

          _pagesPrompts.AddRange(promptsPages);
          _jointPages.AddRange(jointPages);
        }
      }

      return IsValidConnectionPages;
    }

    private void SetDialogSize(UserAutoConstructionObject.GUIDimension guiDimension, nint[] hwnds)
    {
      // An unknown dimension leaves the window at its current size.
      if (guiDimension == UserAutoConstructionObject.GUIDimension.DIMENSION_UNKNOWN)
        return;

      double width = 0, height = 0;

      if (guiDimension == UserAutoConstructionObject.GUIDimension.DIMENSION_DEFAULT)
      {
        height = 440; width = 800;
      }
      else
      {
        if (guiDimension == UserAutoConstructionObject.GUIDimension.DIMENSION_AUTO)
        {
          // Auto sizing starts from a 400 by 320 minimum and grows to the largest page window,
          // then adds a margin. Example: one page window of 500 by 300 gives width 500 + 140 = 640
          // and height 320 + 60 = 380.
          height = 320; width = 400;

          foreach (var hwnd in hwnds)
          {
            // The zero handle of the code check page has no window rectangle, so it is skipped.
            if (hwnd == IntPtr.Zero)
              continue;

            NativeMethods.RECT lpRect = new NativeMethods.RECT();
            if (NativeMethods.GetWindowRect(hwnd, out lpRect))
            {
              System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, lpRect.Right - lpRect.Left, lpRect.Bottom - lpRect.Top);
              height = Math.Max(height, rect.Height - rect.Y);
              width = Math.Max(width, rect.Width - rect.X);
            }
          }
          height = height + 60;
          width = width + 140;
        }
      }

      this.Width = width;
      this.Height = height;
    }

    private void InitPages()
    {
      spPanelPagesGroups.Children.Clear();
      int idBtn = 0;
      // Example: 3 groups give 325 - 3 * 25 = 250 as the most an open expander can take.
      double EXPANDERS_GROUP_HEIGHT = 325 - _pagesGroups.Count * EXPANDER_HEIGHT;

      if (!HasGroups)
      {
        var scroll = new ScrollViewer();
        scroll.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        scroll.Height = 317;

        StackPanel panel = new StackPanel();
        for (int idPage = 0; idPage < _jointPages.Count; idPage++)
        {
          Button btn = new Button();
          btn.Click += btn_Click;
          btn.Template = this.Resources["ButtonTemplate_Page"] as ControlTemplate;
          btn.Content = _pagesPrompts[idPage].Replace("&&", "&").Trim('\t', ' ');
          btn.SetResourceReference(BackgroundProperty, System.Windows.Media.Colors.White);

          // idBtn keeps counting across all groups, so with every button adding exactly one host
          // the Tag stays a valid index into _hosterJointPages.
          btn.Tag = idBtn++;
          _buttons.Add(btn);

          panel.Children.Add(btn);

          if (idPage == 0 && _hasCodeCheckEngine)
          {
            //the idPage of code should be always 0 (zero)
            _hosterJointPages.Add(new JointDesignPage(_doc, this));
          }
          else
          {
            WPFControlHost host = new WPFControlHost(_jointPages[idPage]);
            _hosterJointPages.Add(host);
          }
        }


        scroll.Content = panel;
        spPanelPagesGroups.Children.Add(scroll);
      }
      else
      {
        for (int idGroup = 0; idGroup < _pagesGroups.Count; idGroup++)
        {
          var exp = new Expander();
          exp.Expanded += exp_Expanded;
          exp.Collapsed += exp_Collapsed;
          exp.Header = _groupsNames[idGroup].Replace("&&", "&").Trim('\t', ' ');
          exp.Template = this.Resources["ExpanderTemplate"] as ControlTemplate;

          exp.MaxHeight = EXPANDERS_GROUP_HEIGHT;
          exp.Tag = idGroup;
          _expanders.Add(exp);

          var scroll = new ScrollViewer();
          scroll.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

          var panel = new StackPanel();

          int[] groupsPage = _pagesGroups[idGroup] as int[];
          if (groupsPage != null)
          {
            for (int pageIdx = 0; pageIdx < groupsPage.Length; pageIdx++)
            {

              System.Windows.Controls.Button btn = new System.Windows.Controls.Button();
              btn.Click += btn_Click;
              btn.Template = this.Resources["ButtonTemplate_Page"] as ControlTemplate;
              btn.Content = _pagesPrompts[groupsPage[pageIdx]].Replace("&&", "&").Trim('\t', ' ');
              btn.SetResourceReference(BackgroundProperty, System.Windows.Media.Colors.White);

              btn.Tag = idBtn++;
              _buttons.Add(btn);

              panel.Children.Add(btn);

              // The General group built for the code check holds a single page, so it adds exactly
              // one JointDesignPage host.
              if (idGroup == 0 && _hasCodeCheckEngine)
              {
                //should be 1 btn for code check and ...(groupsPage.Length - 1) of other pages
                if (pageIdx == 0)
                  _hosterJointPages.Add(new JointDesignPage(_doc, this));
              }
              else
              {
                WPFControlHost host = new WPFControlHost(_jointPages[groupsPage[pageIdx]]);
                _hosterJointPages.Add(host);
              }
            }
          }

          scroll.Content = panel;
          exp.Content = scroll;
          spPanelPagesGroups.Children.Add(exp);
        }
      }

      //init with first group and page
      if (spPanelPagesGroups.Children.Count > 0)
      {
        // With a code check engine and more than one page, the first connection page is selected
        // instead of the code check page. Example: grouped pages with code check expand expander 1
        // and activate button 1.
        int firstGroupIndex = _jointPages.Count > 1 && _hasCodeCheckEngine ? 1 : 0;
        int firstPageIndex = firstGroupIndex > 0 && _hasCodeCheckEngine ? 1 : 0;

        if (_expanders.Count > firstPageIndex)
          _expanders[firstPageIndex].IsExpanded = true;

        if (_buttons.Count > firstGroupIndex)
        {
          var myButton = _buttons[firstGroupIndex];

          ActivatePage(myButton);
        }
      }
    }

    private void btn_Click(object sender, RoutedEventArgs e)
    {
      var btn = sender as Button;
      ActivatePage(btn);
    }

    void exp_Collapsed(object sender, RoutedEventArgs e)
    {
      // If this collapse left every group closed, the sender is reopened, so one group always
      // stays open.
      if (_expanders.All(x => { return !x.IsExpanded; }))
      {
        (sender as Expander).IsExpanded = true;
      }

    }

    void exp_Expanded(object sender, RoutedEventArgs e)
    {
      Expander currExp = sender as Expander;
      if (currExp != null)
      {
        // Tags are separately boxed ints compared by reference, so every expander but the sender
        // is collapsed.
        var toCollapseExp = _expanders.Where(x => x.Tag != currExp.Tag);

        foreach (var exp in toCollapseExp)
        {
          exp.IsExpanded = false;
        }
      }
    }

    private void button_Click(object sender, RoutedEventArgs e)
    {
      var btn = sender as Button;

      // Toggles the expander that contains the clicked button, as found by Utils.GetParent.
      var exp = Utils.GetParent<Expander>(btn);

      if (exp != null)
      {
        var state = exp.IsExpanded;

        exp.IsExpanded = !state;
      }
    }

    private void ActivatePage(Button curBtn)
    {
      if (curBtn != null)
      {
        curBtn.Template = this.Resources["ButtonTemplatePressed_Page"] as ControlTemplate;

        // Tags are compared by reference, as boxed objects, so only the clicked button keeps the
        // pressed template.
        var toNotPressedButtons = _buttons.Where(x => x.Tag != curBtn.Tag);
        foreach (var btn in toNotPressedButtons)
        {
          btn.Template = this.Resources["ButtonTemplate_Page"] as ControlTemplate;
        }

        int tag = -1;
        // The Tag is parsed back to the host index, and that host's element replaces whatever page
        // was shown before.
        if ((curBtn.Tag != null) && Int32.TryParse(curBtn.Tag.ToString(), out tag))
        {
          spPageContent.Children.Clear();
          spPageContent.Children.Add(_hosterJointPages[tag].UIElement);
        }
      }
    }
    /// <summary>
    /// Returns the window itself for IControlHost callers.
    /// </summary>
    public UIElement UIElement
    {
      get
      {
        return this;
      }
    }
    private void HelpLink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
      ProcessUtils.ProcessStart(new ProcessStartInfo(ExtensionMethods.ApplicationHelpURL));
      // Marks the navigation as handled, so the link does no navigation of its own after the help
      // page is opened.
      e.Handled = true;
    }

    #region IDisposable Support
    protected virtual void Dispose(bool disposing)
    {
      // disposedValue makes later calls no-ops, so pages and hosts are released only once.
      if (!disposedValue)
      {
        ClearPages(false);

        disposedValue = true;
      }
    }

    // This code added to correctly implement the disposable pattern.
    public void Dispose()
    {
      // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
      Dispose(true);
    }
    #endregion

  }
}
