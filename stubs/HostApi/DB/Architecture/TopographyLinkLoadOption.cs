// Stand-in for the host's API: the load options of a topography link request.
namespace Autodesk.Revit.DB.Architecture
{
    public class TopographyLinkLoadOption
    {
        public TopographyLinkLoadType LoadType { get; set; } = TopographyLinkLoadType.Load;
        /// <summary>The toposolid type and level of the link's toposolids.</summary>
        public ElementId ToposolidTypeId { get; set; } = ElementId.InvalidElementId;
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;
    }
}
