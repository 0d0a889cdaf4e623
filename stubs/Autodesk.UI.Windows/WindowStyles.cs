// Stand-in for the maker's WPF windows library: the Win32 window styles it names.
namespace Autodesk.UI.Windows
{
    public enum WindowStyles : uint
    {
        WS_TABSTOP = 0x00010000,
        WS_VISIBLE = 0x10000000,
        WS_CHILD = 0x40000000,
    }
}
