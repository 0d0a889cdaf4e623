// Stand-in for the steel modelling library: the data of the steel project, its id.
namespace Autodesk.AdvanceSteel.Modelling
{
    public class ProjectData
    {
        private string m_projectId = string.Empty;

        public string GetProjectId() => m_projectId;

        public void SetProjectId(string projectId) => m_projectId = projectId ?? string.Empty;
    }
}
