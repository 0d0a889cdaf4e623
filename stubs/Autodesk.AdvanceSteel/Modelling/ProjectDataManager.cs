// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.ProjectDataManager, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class ProjectDataManager
    {
        public static global::Autodesk.AdvanceSteel.Modelling.ProjectData GetProjectData() { return default; }
    }
}
