// Stand-in for the maker's ribbon library: what its task dialog tells its callback.
namespace Autodesk.Windows
{
    public enum TaskDialogNotification
    {
        Created,
        ButtonClicked,
        HyperlinkClicked,
        Destroyed,
    }
}
