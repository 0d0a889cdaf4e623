// Stand-in for the host's API: DefaultsProvider, with the members the steel add-ins use.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Every member returns null or an empty list, and removing from the cache does nothing.
    /// </summary>
    public class DefaultsProvider
    {
        public global::Autodesk.Revit.DB.ElementId GetDefaultMaterialId(global::Autodesk.Revit.DB.Steel.GeomObjectType p0) { return default; }
        public global::System.Collections.Generic.ICollection<global::Autodesk.Revit.DB.ElementId> GetAllRevitMaterialIds() { return new global::System.Collections.Generic.List<global::Autodesk.Revit.DB.ElementId>(); }
        public void RemoveMaterialFromCache(global::Autodesk.Revit.DB.ElementId p0) { }
        public dynamic DefaultMaterial { get; set; }
        public dynamic DefaultMaterialId { get; set; }
    }
}
