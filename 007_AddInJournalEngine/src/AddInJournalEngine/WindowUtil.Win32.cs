using System;
using System.Runtime.InteropServices;
using System.Text;

namespace AddInJournalEngine {
    /// <summary>
    /// What the engine reads from and sets in the windows of this thread, through the Win32 window API.
    /// </summary>
    public partial class WindowUtil
{
const int IDOK = 1, IDCANCEL = 2, IDABORT = 3, IDRETRY = 4, IDIGNORE = 5, IDYES = 6, IDNO = 7;
/// <summary>The static text of a message box.</summary>
const int IDMESSAGETEXT = 0xFFFF;
/// <summary>The file name box (combo) and the file type combo of a file dialog.</summary>
const int IDFILENAMECOMBO = 0x47C, IDFILENAMEEDIT = 0x480, IDFILETYPE = 0x470;
const uint WM_SETTEXT = 0x000C, WM_GETTEXT = 0x000D, WM_GETTEXTLENGTH = 0x000E, WM_USER = 0x0400;
const uint CB_GETCURSEL = 0x0147, CB_GETLBTEXT = 0x0148, CB_SELECTSTRING = 0x014D;
const uint BFFM_SETSELECTIONW = WM_USER + 103;
const uint TVM_GETNEXTITEM = 0x110A, TVM_GETITEMW = 0x113E, TVGN_PARENT = 0x3, TVGN_CARET = 0x9, TVIF_TEXT = 0x1;
const uint GA_PARENT = 1;

public static string GetClassName ( IntPtr hwnd )
{
var name = new StringBuilder ( 256 );
NativeMethods.GetClassNameW ( hwnd, name, name.Capacity );
return name.ToString ( );
}
public static string GetTitle ( IntPtr hwnd )
{
var title = new StringBuilder ( NativeMethods.GetWindowTextLengthW ( hwnd ) + 1 );
NativeMethods.GetWindowTextW ( hwnd, title, title.Capacity );
return title.ToString ( );
}
/// <summary>
/// The Name of the Windows Forms control that owns the handle in this process, else an empty string.
/// </summary>
public static string GetWinFormName ( IntPtr hwnd )
{
return System.Windows.Forms.Control.FromHandle ( hwnd )?.Name ?? string.Empty;
}
public static string GetWPFName ( IntPtr hwnd )
{
return ( System.Windows.Interop.HwndSource.FromHwnd ( hwnd )?.RootVisual as System.Windows.FrameworkElement )?.Name ?? string.Empty;
}
public static string GetWPFTitle ( IntPtr hwnd )
{
return GetWPFWindow ( hwnd )?.Title ?? string.Empty;
}
/// <summary>
/// The layout of a message box's buttons; a dialog without a message text is no message box.
/// </summary>
public static MessageBoxEnum GetMessageBoxType ( IntPtr hwnd )
{
if ( !Has ( hwnd, IDMESSAGETEXT ) )
{
return MessageBoxEnum.Not_MessageBox;
}
if ( Has ( hwnd, IDABORT ) && Has ( hwnd, IDRETRY ) && Has ( hwnd, IDIGNORE ) )
{
return MessageBoxEnum.AbortRetryIgnore;
}
if ( Has ( hwnd, IDYES ) && Has ( hwnd, IDNO ) )
{
return Has ( hwnd, IDCANCEL ) ? MessageBoxEnum.YesNoCancel : MessageBoxEnum.YesNo;
}
if ( Has ( hwnd, IDRETRY ) && Has ( hwnd, IDCANCEL ) )
{
return MessageBoxEnum.RetryCancel;
}
if ( Has ( hwnd, IDOK ) && Has ( hwnd, IDCANCEL ) )
{
return MessageBoxEnum.OKCancel;
}
// A message box with one OK button gives that button the id of Cancel, so Escape closes it.
return Has ( hwnd, IDOK ) || Has ( hwnd, IDCANCEL ) ? MessageBoxEnum.OK : MessageBoxEnum.Not_MessageBox;
}
/// <summary>
/// A dialog with a file name box is a file dialog: the old style keeps it as its own child, the
/// newer style inside its item view, where a Save dialog hosts it in a float sink.
/// </summary>
public static FileDialogEnum GetFileDialogType ( IntPtr hwnd )
{
if ( NativeMethods.FindWindowExW ( hwnd, IntPtr.Zero, "DUIViewWndClassName", null ) != IntPtr.Zero )
{
return NativeMethods.FindWindowExW ( hwnd, IntPtr.Zero, "FloatNotifySink", null ) != IntPtr.Zero ? FileDialogEnum.Win7Save : FileDialogEnum.Win7Open;
}
return Has ( hwnd, IDFILENAMECOMBO ) || Has ( hwnd, IDFILENAMEEDIT ) ? FileDialogEnum.OldStyle : FileDialogEnum.Not_FileDialog;
}
/// <summary>
/// A dialog holding a folder tree and no file name box.
/// </summary>
public static bool IsFolderBrowser ( IntPtr hwnd )
{
return IsDialog ( hwnd ) && FindTree ( hwnd ) != IntPtr.Zero && GetFileDialogType ( hwnd ) == FileDialogEnum.Not_FileDialog;
}
public static void GetFileDialogFileName ( IntPtr hwnd, ref string fileName, ref string fileType )
{
fileName = GetText ( FileNameBox ( hwnd ) );
var typeBox = FindDescendant ( hwnd, IDFILETYPE );
var index = NativeMethods.SendMessageW ( typeBox, CB_GETCURSEL, IntPtr.Zero, IntPtr.Zero );
var type = new StringBuilder ( 512 );
if ( typeBox != IntPtr.Zero && index.ToInt64 ( ) >= 0 )
{
NativeMethods.SendMessageW ( typeBox, CB_GETLBTEXT, index, type );
}
fileType = type.ToString ( );
}
/// <summary>
/// Types the name into the file name box and picks the file type when the dialog lists it.
/// </summary>
public static void SetFileDialogFileName ( IntPtr hwnd, string fileName, string fileType )
{
NativeMethods.SendMessageW ( FileNameBox ( hwnd ), WM_SETTEXT, IntPtr.Zero, new StringBuilder ( fileName ) );
var typeBox = FindDescendant ( hwnd, IDFILETYPE );
if ( typeBox != IntPtr.Zero )
{
NativeMethods.SendMessageW ( typeBox, CB_SELECTSTRING, new IntPtr ( -1 ), new StringBuilder ( fileType ) );
}
}
/// <summary>
/// Reads the selected folder from the folder tree: the path starts at the drive item, whose text ends with "(X:)".
/// </summary>
public static bool GetFolderBrowserPath ( IntPtr hwnd, ref string folder )
{
var tree = FindTree ( hwnd );
var names = new System.Collections.Generic.List<string> ( );
for ( var item = NativeMethods.SendMessageW ( tree, TVM_GETNEXTITEM, new IntPtr ( TVGN_CARET ), IntPtr.Zero ); item != IntPtr.Zero; item = NativeMethods.SendMessageW ( tree, TVM_GETNEXTITEM, new IntPtr ( TVGN_PARENT ), item ) )
{
var text = GetTreeItemText ( tree, item );
var drive = text.LastIndexOf ( ":)" );
if ( drive > 0 )
{
names.Insert ( 0, text.Substring ( drive - 1, 2 ) + "\\" );
folder = System.IO.Path.Combine ( names.ToArray ( ) );
return true;
}
names.Insert ( 0, text );
}
return false;
}
public static void SetFolderBrowserPath ( IntPtr hwnd, string folder )
{
NativeMethods.SendMessageW ( hwnd, BFFM_SETSELECTIONW, new IntPtr ( 1 ), new StringBuilder ( folder ) );
}
/// <summary>
/// The host's dockable pane that a WPF source sits on: its nearest native ancestor with a title,
/// named by that title; IntPtr.Zero for a top-level source.
/// </summary>
public static IntPtr GetWPFDockablePane ( IntPtr hwnd, out string name )
{
name = null;
for ( var parent = NativeMethods.GetAncestor ( hwnd, GA_PARENT ); parent != IntPtr.Zero && parent != NativeMethods.GetDesktopWindow ( ); parent = NativeMethods.GetAncestor ( parent, GA_PARENT ) )
{
if ( !IsWPF ( parent ) && GetTitle ( parent ).Length > 0 )
{
name = GetTitle ( parent );
return parent;
}
}
return IntPtr.Zero;
}
public static bool IsWPFOnDockablePane ( IntPtr hwnd )
{
return GetWPFDockablePane ( hwnd, out _ ) != IntPtr.Zero;
}
static bool Has ( IntPtr hwnd, int id )
{
return NativeMethods.GetDlgItem ( hwnd, id ) != IntPtr.Zero;
}
static IntPtr FindTree ( IntPtr hwnd )
{
IntPtr tree = IntPtr.Zero;
NativeMethods.EnumChildWindows ( hwnd, ( child, _ ) => { tree = GetClassName ( child ) == "SysTreeView32" ? child : IntPtr.Zero; return tree == IntPtr.Zero; }, IntPtr.Zero );
return tree;
}
static IntPtr FindDescendant ( IntPtr hwnd, int id )
{
IntPtr found = IntPtr.Zero;
NativeMethods.EnumChildWindows ( hwnd, ( child, _ ) => { found = NativeMethods.GetDlgCtrlID ( child ) == id ? child : IntPtr.Zero; return found == IntPtr.Zero; }, IntPtr.Zero );
return found;
}
/// <summary>
/// The edit box of the file name combo, or the old style's own edit box.
/// </summary>
static IntPtr FileNameBox ( IntPtr hwnd )
{
var combo = FindDescendant ( hwnd, IDFILENAMECOMBO );
if ( combo == IntPtr.Zero )
{
return FindDescendant ( hwnd, IDFILENAMEEDIT );
}
IntPtr edit = combo;
NativeMethods.EnumChildWindows ( combo, ( child, _ ) => { edit = GetClassName ( child ) == "Edit" ? child : combo; return edit == combo; }, IntPtr.Zero );
return edit;
}
static string GetText ( IntPtr hwnd )
{
var text = new StringBuilder ( NativeMethods.SendMessageW ( hwnd, WM_GETTEXTLENGTH, IntPtr.Zero, IntPtr.Zero ).ToInt32 ( ) + 1 );
NativeMethods.SendMessageW ( hwnd, WM_GETTEXT, new IntPtr ( text.Capacity ), text );
return text.ToString ( );
}
static unsafe string GetTreeItemText ( IntPtr tree, IntPtr item )
{
var buffer = stackalloc char [ 260 ];
var tvItem = new TreeItem { mask = TVIF_TEXT, hItem = item, pszText = ( IntPtr ) buffer, cchTextMax = 260 };
NativeMethods.SendMessageW ( tree, TVM_GETITEMW, IntPtr.Zero, ref tvItem );
return new string ( buffer );
}
[StructLayout ( LayoutKind.Sequential )]
internal struct TreeItem
{
public uint mask;
public IntPtr hItem;
public uint state, stateMask;
public IntPtr pszText;
public int cchTextMax, iImage, iSelectedImage, cChildren;
public IntPtr lParam;
}
internal delegate bool EnumWindowsProc ( IntPtr hwnd, IntPtr lParam );
internal static class NativeMethods
{
[DllImport ( "user32.dll", CharSet = CharSet.Unicode )] internal static extern int GetClassNameW ( IntPtr hwnd, StringBuilder name, int count );
[DllImport ( "user32.dll", CharSet = CharSet.Unicode )] internal static extern int GetWindowTextW ( IntPtr hwnd, StringBuilder text, int count );
[DllImport ( "user32.dll" )] internal static extern int GetWindowTextLengthW ( IntPtr hwnd );
[DllImport ( "user32.dll" )] internal static extern IntPtr GetDlgItem ( IntPtr hwnd, int id );
[DllImport ( "user32.dll" )] internal static extern int GetDlgCtrlID ( IntPtr hwnd );
[DllImport ( "user32.dll", CharSet = CharSet.Unicode )] internal static extern IntPtr FindWindowExW ( IntPtr parent, IntPtr after, string className, string title );
[DllImport ( "user32.dll" )] internal static extern IntPtr GetAncestor ( IntPtr hwnd, uint flags );
[DllImport ( "user32.dll" )] internal static extern IntPtr GetDesktopWindow ( );
[DllImport ( "user32.dll" )] internal static extern bool EnumChildWindows ( IntPtr parent, EnumWindowsProc callback, IntPtr lParam );
[DllImport ( "user32.dll" )] internal static extern bool EnumThreadWindows ( int threadId, EnumWindowsProc callback, IntPtr lParam );
[DllImport ( "kernel32.dll" )] internal static extern int GetCurrentThreadId ( );
[DllImport ( "user32.dll", CharSet = CharSet.Unicode )] internal static extern IntPtr SendMessageW ( IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam );
[DllImport ( "user32.dll", CharSet = CharSet.Unicode )] internal static extern IntPtr SendMessageW ( IntPtr hwnd, uint msg, IntPtr wParam, StringBuilder lParam );
[DllImport ( "user32.dll", CharSet = CharSet.Unicode )] internal static extern IntPtr SendMessageW ( IntPtr hwnd, uint msg, IntPtr wParam, ref TreeItem lParam );
}
}
}
