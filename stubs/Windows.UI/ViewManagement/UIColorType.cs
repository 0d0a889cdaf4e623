// Stand-in for the Windows SDK: the colours of the system's UI settings.
namespace Windows.UI.ViewManagement
{
    public enum UIColorType
    {
        Background,
        Foreground,
    }
}
