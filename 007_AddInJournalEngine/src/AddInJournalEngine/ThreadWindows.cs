/*
 * Keeps a list of window handles and looks windows up in it. The constructor calls Refresh, and
 * Add appends further handles; every Find method walks the list from the start and returns the
 * first handle that matches, or IntPtr.Zero when none does. Title, name and kind tests come from
 * WindowUtil, and all string comparisons are case-sensitive ordinal ones.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace AddInJournalEngine {
    public partial class ThreadWindows
{
/// <summary>
/// Order matters: the earliest matching handle wins in every lookup.
/// </summary>
IList<System.IntPtr> m_windows = default;
/// <summary>
/// 初始化 ThreadWindows 类的新实例。
/// </summary>
public ThreadWindows ( )
{
Refresh ( );
}
/// <summary>
/// Matches the window title only, for any kind of window; a null title throws here rather than
/// returning IntPtr.Zero.
/// </summary>
public unsafe System.IntPtr FindByTitle ( string title )
{
int i = default;
i = 0;
if ( i < m_windows.Count )
{
do
{
var windowTitle = WindowUtil.GetTitle ( this.m_windows [ i ] );
if ( title.Equals ( windowTitle ) )
{
nint hwnd = this.m_windows [ i ];
System.GC.KeepAlive ( this );
return hwnd;
}
i = i + 1;
}
while ( i < m_windows.Count );
}
System.GC.KeepAlive ( this );
return System.IntPtr.Zero;
}
/// <summary>
/// Same scan as FindByTitle but compares WindowUtil.GetWinFormName instead of the title.
/// </summary>
public unsafe System.IntPtr FindByName ( string name )
{
int i = default;
i = 0;
if ( i < m_windows.Count )
{
do
{
var windowName = WindowUtil.GetWinFormName ( this.m_windows [ i ] );
if ( name.Equals ( windowName ) )
{
nint hwnd = this.m_windows [ i ];
System.GC.KeepAlive ( this );
return hwnd;
}
i = i + 1;
}
while ( i < m_windows.Count );
}
System.GC.KeepAlive ( this );
return System.IntPtr.Zero;
}
/// <summary>
/// Both tests must hold: a dialog with the right title that IsMessageBox rejects is skipped.
/// </summary>
public unsafe System.IntPtr FindMessageBox ( string title )
{
int i = default;
i = 0;
while ( i < m_windows.Count )
{
if ( WindowUtil.GetTitle ( this.m_windows [ i ] ).Equals ( title ) && WindowUtil.IsMessageBox ( this.m_windows [ i ] ) )
{
nint hwnd = this.m_windows [ i ];
System.GC.KeepAlive ( this );
return hwnd;
}
i = i + 1;
}
System.GC.KeepAlive ( this );
return System.IntPtr.Zero;
}
public unsafe System.IntPtr FindFileDialog ( string title )
{
int i = default;
i = 0;
while ( i < m_windows.Count )
{
if ( WindowUtil.GetTitle ( this.m_windows [ i ] ).Equals ( title ) && WindowUtil.IsFileDialog ( this.m_windows [ i ] ) )
{
nint hwnd = this.m_windows [ i ];
System.GC.KeepAlive ( this );
return hwnd;
}
i = i + 1;
}
System.GC.KeepAlive ( this );
return System.IntPtr.Zero;
}
public unsafe System.IntPtr FindFolderBrowser ( string title )
{
int i = default;
i = 0;
while ( i < m_windows.Count )
{
if ( WindowUtil.GetTitle ( this.m_windows [ i ] ).Equals ( title ) && WindowUtil.IsFolderBrowser ( this.m_windows [ i ] ) )
{
nint hwnd = this.m_windows [ i ];
System.GC.KeepAlive ( this );
return hwnd;
}
i = i + 1;
}
System.GC.KeepAlive ( this );
return System.IntPtr.Zero;
}
/// <summary>
/// Name first, then the WindowsForms class check; FindByName alone would also accept other windows
/// with that name.
/// </summary>
public unsafe System.IntPtr FindWinformWindow ( string name )
{
int i = default;
i = 0;
while ( i < m_windows.Count )
{
if ( WindowUtil.GetWinFormName ( this.m_windows [ i ] ).Equals ( name ) && WindowUtil.IsWinform ( this.m_windows [ i ] ) )
{
nint hwnd = this.m_windows [ i ];
System.GC.KeepAlive ( this );
return hwnd;
}
i = i + 1;
}
System.GC.KeepAlive ( this );
return System.IntPtr.Zero;
}
/// <summary>
/// The two WPF lookups differ only in matching GetWPFName or GetWPFTitle; both also require IsWPF.
/// </summary>
public unsafe System.IntPtr FindWPFWindowByName ( string name )
{
int i = default;
i = 0;
while ( i < m_windows.Count )
{
if ( WindowUtil.GetWPFName ( this.m_windows [ i ] ).Equals ( name ) && WindowUtil.IsWPF ( this.m_windows [ i ] ) )
{
nint hwnd = this.m_windows [ i ];
System.GC.KeepAlive ( this );
return hwnd;
}
i = i + 1;
}
System.GC.KeepAlive ( this );
return System.IntPtr.Zero;
}
public unsafe System.IntPtr FindWPFWindowByTitle ( string title )
{
int i = default;
i = 0;
while ( i < m_windows.Count )
{
if ( WindowUtil.GetWPFTitle ( this.m_windows [ i ] ).Equals ( title ) && WindowUtil.IsWPF ( this.m_windows [ i ] ) )
{
nint hwnd = this.m_windows [ i ];
System.GC.KeepAlive ( this );
return hwnd;
}
i = i + 1;
}
System.GC.KeepAlive ( this );
return System.IntPtr.Zero;
}
public unsafe System.IntPtr FindWPFPopupWindow ( string name )
{
int i = default;
i = 0;
while ( i < m_windows.Count )
{
var wnd = this.m_windows [ i ];
// Handles without a WPF HwndSource give null and are skipped; the match is on the Name of the
// Popup that parents the root element, not on window text.
var source = System.Windows.Interop.HwndSource.FromHwnd ( wnd );
if ( ! ( source == null ) )
{
var element = ( source.RootVisual ) as System.Windows.FrameworkElement;
System.Windows.Controls.Primitives.Popup popup;
if ( ! ( element == null) )
{
popup = ( element.Parent ) as System.Windows.Controls.Primitives.Popup;
if ( ! ( popup == null ) && popup.Name.Equals ( name ) )
{
return wnd;
}
}
}
i = i + 1;
}
System.GC.KeepAlive ( this );
return System.IntPtr.Zero;
}
internal void Add ( System.IntPtr hwnd )
{
m_windows.Add ( hwnd );
System.GC.KeepAlive ( this );
}
}
}
