// Stand-in for the maker's ribbon library: the host's ribbon, which add-ins search for the host's own buttons.
namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = new RibbonControl();
    }
}
