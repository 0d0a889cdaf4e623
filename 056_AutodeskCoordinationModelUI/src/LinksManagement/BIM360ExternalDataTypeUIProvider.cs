/*
 * Hosts the WPF external data management window as a child of a native parent window.
 * ShowExternalDataManagementWindow builds the window, sizes it to the parent's rectangle through
 * UpdateWindowSize, wraps it in a journalable HwndSource and installs HwndSourceHook. The hook
 * then handles keyboard dialog codes and two custom messages that resize the window or focus its
 * Add button. Both messages rely on the window and parent handle stored by the show call.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using ExternalServices = Autodesk.Revit.DB.ExternalService.ExternalServices;
using System.Windows.Interop;
using Autodesk.UI.Windows;
using AddInJournalEngine;
using System.Windows.Input;

namespace Autodesk.CoordinationModelUI.LinksManagement
   {
   public class BIM360ExternalDataTypeUIProvider : IExternalUIServer
      {
      #region Member Variables
      const string HwndSourceName = "BIM360ExternalDataManagementInterop";
      /// <summary>
      /// Fixed server id reported by GetServerId.
      /// </summary>
      Guid m_id = new Guid("0D9DB45A-8683-4EBC-93B3-7556F29B8BF3");
      IntPtr m_parentHwnd = IntPtr.Zero;
      // Kept as an object, so the provider loads where WPF is absent (the window is made only when shown).
      object m_uiEdmWinObject;
      BIM360ExternalDataManagementWindow m_uiEdmWin { get => (BIM360ExternalDataManagementWindow)m_uiEdmWinObject; set => m_uiEdmWinObject = value; }
      #endregion

      #region Windows Messages
      /// <summary>
      /// Private messages in the WM_USER range (0x0400). The hook resizes the window on the first
      /// and focuses the Add button on the second.
      /// </summary>
      public const UInt32 WM_UPDATE_WPF_SIZE = 0x0400 + 3;
      public const UInt32 WM_ACTIVATE_WPF = 0x0400 + 4;
      #endregion

      #region Exernal Data Management
      public void ShowExternalDataManagementWindow(Document doc, Guid serverId, IntPtr parentHWnd)
         {
         // Without a parent handle, nothing is created and the stored window and handle stay as
         // they were.
         if (IntPtr.Zero == parentHWnd)
            {
            return;
            }

         m_uiEdmWin = new BIM360ExternalDataManagementWindow(doc, serverId);
         m_parentHwnd = parentHWnd;
         // Must run after both fields are set and before the parameters read Width and Height, so
         // the child starts at the parent's size.
         UpdateWindowSize();

         HwndSourceParameters hwndParams = new HwndSourceParameters(HwndSourceName)
               {
               ParentWindow = parentHWnd,
               PositionX = 0,
               PositionY = 0,
               Width = (int)m_uiEdmWin.Width,
               Height = (int)m_uiEdmWin.Height,
               WindowStyle = ((int)WindowStyles.WS_VISIBLE |
                              (int)WindowStyles.WS_CHILD |
                              (int)WindowStyles.WS_TABSTOP),
               ExtendedWindowStyle = (int)ExtendedWindowStyles.WS_EX_CONTROLPARENT,
               RestoreFocusMode = System.Windows.Input.RestoreFocusMode.Auto
               };

         JournalableHwndSource hwndSource = new JournalableHwndSource(hwndParams);

         hwndSource.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
         hwndSource.RootVisual = m_uiEdmWin;

         hwndSource.AddHook(HwndSourceHook);
         }

      nint HwndSourceHook(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
         {
         IntPtr handledResult = System.IntPtr.Zero;

         switch (msg)
            {
            case 0x0102: // WM_CHAR
               // A space character (0x20) is marked handled so it goes no further.
               if (((IntPtr)wParam).ToInt32() == 0x20) // VK_SPACE
                  {
                  handled = true;
                  }
               break;
            case 0x0087: // WM_GETDLGCODE
               handled = true;
               // Asks the host dialog to pass arrows, all keys and characters to the WPF content
               // instead of using them for navigation. This is the only case that returns a
               // nonzero result.
               handledResult = new IntPtr(0x0001 | 0x0004 | 0x0008 | 0x0080); // DLGC_WANTARROWS | DLGC_WANTALLKEYS | DLGC_HASSETSEL | DLGC_WANTCHARS
               break;
            case (int)WM_UPDATE_WPF_SIZE:
               {
               handled = true;
               // Layout is redone only when the size actually changed.
               if (UpdateWindowSize())
                  {
                  m_uiEdmWin.UpdateLayout();
                  }
               break;
               }
            case (int)WM_ACTIVATE_WPF:
               {
               handled = true;
               m_uiEdmWin.btnAdd.Focus();
               break;
               }
            }

         return handledResult;
         }

      #endregion

      #region Private Implementation
      private bool UpdateWindowSize()
         {
         bool sizeChanged = false;
         // Returns false while no window exists or no parent is stored. For example, with a parent
         // of 800x600 and a window of 640x480, both values are set and true is returned; a second
         // call then returns false.
         if (m_uiEdmWin != null && IntPtr.Zero != m_parentHwnd)
            {
            int width = 0;
            int height = 0;
            var rect = WindowsUtils.GetWindowRectAsLogicalUnits(m_parentHwnd);
            width = (int)rect.Width;
            height = (int)rect.Height;

            if (width != m_uiEdmWin.Width || height != m_uiEdmWin.Height)
               {
               m_uiEdmWin.Width = width;
               m_uiEdmWin.Height = height;

               sizeChanged = true;
               }
            }

         return sizeChanged;
         }

      #endregion

      #region IExternalServer Implementation

      public string GetName()
         {
         return @"External UI Provider";
         }

      public string GetDescription()
         {
         return @"External UI Provider";
         }

      public Guid GetServerId()
         {
         return m_id;
         }

      public ExternalServiceId GetServiceId()
         {
         return ExternalServices.BuiltInExternalServices.ExternalUIService;
         }

      public string GetVendorId()
         {
         return @"Autodesk";
         }

      #endregion
      }
   }
