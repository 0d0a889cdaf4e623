// Stand-in for the host's UI framework services: a modeless window that the host grants access to the model when it is idle.
namespace UIFrameworkServices
{
    public interface IModelessUI
    {
        void AccessGranted();
        void SelectionChanged();
    }
}
