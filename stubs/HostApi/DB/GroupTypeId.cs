// Stand-in for the host's API: the groups parameters are listed under.
namespace Autodesk.Revit.DB
{
    public static class GroupTypeId
    {
        public static ForgeTypeId Visualization { get; } = new ForgeTypeId("group:visualization");
    }
}
