// Stand-in for the viewer core library: adds associations to a project's repository.
using LightboxCore.Model;

namespace LightboxCore
{
    public static class AssociationsRepoHelper
    {
        /// <summary>False when the project holds this association (same local element, reference and outside object) already.</summary>
        public static bool AddAssociation(string projectId, Association association)
        {
            var project = Engine.Project(projectId);
            if (project.Associations.Exists(a => ProjectData.Same(a, association)))
            {
                return false;
            }
            project.Associations.Add(association);
            return true;
        }
    }
}
