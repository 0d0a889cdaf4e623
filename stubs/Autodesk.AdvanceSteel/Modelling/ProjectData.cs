// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.ProjectData, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class ProjectData
    {
        public string GetProjectId() { return default; }
        public void SetProjectId(string p0) { }
    }
}
