/*
 * Classifies window handles by their window class name and reads WPF windows from them. IsDialog,
 * IsMessageBox and IsFileDialog all require the class "#32770"; the latter two also need a type
 * from GetMessageBoxType or GetFileDialogType other than the Not_ value.
 */
using System.Windows.Interop;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Threading;

namespace AddInJournalEngine {
    public partial class WindowUtil
{
public unsafe static System.Windows.Window GetWPFWindow ( System.IntPtr hwnd )
{
// Returns null when the handle has no HwndSource or the source has no root visual.
var source = System.Windows.Interop.HwndSource.FromHwnd ( hwnd );
if ( null != ( source ) && null != ( source.RootVisual ) )
{

return System.Windows.Window.GetWindow ( source.RootVisual );
}
return null;
}
public unsafe static bool IsDialog ( System.IntPtr hwnd )
{
return ( GetClassName ( hwnd ) ).Equals ( "#32770" );
}
public unsafe static bool IsWinform ( System.IntPtr hwnd )
{
return ( GetClassName ( hwnd ) ).StartsWith ( "WindowsForms" );
}
public unsafe static bool IsWPF ( System.IntPtr hwnd )
{
return ( GetClassName ( hwnd ) ).StartsWith ( "HwndWrapper" );
}
public unsafe static bool IsMessageBox ( System.IntPtr hwnd )
{
if ( !( ( GetClassName ( hwnd ) ).Equals ( "#32770" ) ) )
{
return false;
}
if ( AddInJournalEngine.MessageBoxEnum.Not_MessageBox == ( GetMessageBoxType ( hwnd ) ) )
{
return false;
}
// A message box titled "InHouse Diagnostic" is not counted.
return ( ( ! ( ( GetTitle ( hwnd ) ).Equals ( "InHouse Diagnostic" ) ) ) );
}
public unsafe static bool IsFileDialog ( System.IntPtr hwnd )
{
if ( !( ( GetClassName ( hwnd ) ).Equals ( "#32770" ) ) )
{
return false;
}
return ( AddInJournalEngine.FileDialogEnum.Not_FileDialog != ( GetFileDialogType ( hwnd ) ) );
}
}
}
