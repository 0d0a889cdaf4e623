using System;
using System.Collections.Generic;

namespace AddInJournalEngine {
    public partial class ThreadWindows
{
/// <summary>
/// Lists the top-level windows of the calling thread. Where the system has no Win32 window API
/// (Windows Forms on Mono), the open forms stand for them.
/// </summary>
public void Refresh ( )
{
m_windows = new List<IntPtr> ( );
try
{
WindowUtil.NativeMethods.EnumThreadWindows ( WindowUtil.NativeMethods.GetCurrentThreadId ( ), ( hwnd, _ ) => { Add ( hwnd ); return true; }, IntPtr.Zero );
}
catch ( Exception e ) when ( e is DllNotFoundException || e is EntryPointNotFoundException )
{
foreach ( System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms )
{
Add ( form.Handle );
}
}
}
/// <summary>
/// The WPF source that sits on the host's dockable pane of the given name, searched among the
/// children of this thread's windows; IntPtr.Zero when there is none.
/// </summary>
public IntPtr FindWPFHostOnApiDockablePane ( string name )
{
IntPtr found = IntPtr.Zero;
foreach ( var window in m_windows )
{
WindowUtil.NativeMethods.EnumChildWindows ( window, ( child, _ ) =>
{
if ( WindowUtil.IsWPF ( child ) && WindowUtil.GetWPFDockablePane ( child, out var pane ) != IntPtr.Zero && name.Equals ( pane ) )
{
found = child;
}
return found == IntPtr.Zero;
}, IntPtr.Zero );
if ( found != IntPtr.Zero )
{
break;
}
}
return found;
}
}
}
