// Stand-in for the host's API: what the site linker dialog picked: the file, the toposolid type and level.
namespace Autodesk.Revit.DB
{
    public class SiteLinkerUIData
    {
        public string FilePath { get; set; } = string.Empty;
        public ElementId ElemTypeId { get; set; } = ElementId.InvalidElementId;
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;
    }
}
