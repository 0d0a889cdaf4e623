// Stand-in for the maker's WPF windows library: the Win32 extended window styles it names.
namespace Autodesk.UI.Windows
{
    public enum ExtendedWindowStyles : uint
    {
        WS_EX_CONTROLPARENT = 0x00010000,
    }
}
