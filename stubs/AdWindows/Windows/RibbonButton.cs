// Stand-in for the maker's ribbon library: a button of the ribbon.
namespace Autodesk.Windows
{
    public class RibbonButton : RibbonItem
    {
    }
}
