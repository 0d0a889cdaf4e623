// Stand-in for the maker's ribbon library: an item of the ribbon.
namespace Autodesk.Windows
{
    public class RibbonItem
    {
        public string Id { get; set; }
        public bool IsEnabled { get; set; } = true;
        public object Tag { get; set; }
    }
}
