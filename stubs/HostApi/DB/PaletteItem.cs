// Stand-in for the host's API: PaletteItem, with the members the steel add-ins use.
namespace Autodesk.Revit.DB
{
    public class PaletteItem
    {
        public global::System.Guid TypeId { get; set; }
        public dynamic Images { get; set; }
        public dynamic PreviewImages { get; set; }
        public bool HasCodeCheckEngine { get; set; }
        public dynamic CategoryName { get; set; }
        public dynamic CategoryImage { get; set; }
        public dynamic Command { get; set; }
        public dynamic Description { get; set; }
        public dynamic GetRvtCategory() { return default; }
        public global::System.Collections.Generic.IEnumerable<dynamic> InputPointsInfo { get; set; }
    }
}
