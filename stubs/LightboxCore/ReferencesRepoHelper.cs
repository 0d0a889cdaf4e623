// Stand-in for the viewer core library: the reference of a project to itself, which associations between its own elements
// use; it has no cloud project, and its lineage is the project's id.
using System.Linq;
using LightboxCore.Model;

namespace LightboxCore
{
    public static class ReferencesRepoHelper
    {
        /// <summary>-1 when the project has no reference to itself yet.</summary>
        public static int GetLocalProjectReferenceId(string projectId) =>
            Engine.Project(projectId).References.FirstOrDefault(r => string.IsNullOrEmpty(r.ProjectId) && r.LineageId == projectId)?.Id ?? -1;

        public static Reference FindReference(string projectId, int referenceId) => Engine.Project(projectId).FindById(referenceId);

        /// <summary>The project's reference to itself, made when it has none.</summary>
        public static Reference AddReferenceForLocalProject(string projectId)
        {
            var id = GetLocalProjectReferenceId(projectId);
            return id > -1 ? FindReference(projectId, id) : Engine.Project(projectId).AddReference(string.Empty, projectId);
        }
    }
}
