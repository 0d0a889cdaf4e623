/*
 * Wraps a gateway Project and returns it directly from GetProject, which ends that upward walk,
 * while GetHub still asks its parent. For example, a model under a folder under this project gets
 * this project, and it gets the hub from the root.
 */
using Autodesk.Gateway.Client.Entities.Generic;

namespace Autodesk.Revit.DB.Collaborate.Entities
{
    public sealed class ProjectResource : ProjectBasedResource
    {
        #region Fields
        private readonly Project _project;
        #endregion

        #region Constructors
        public ProjectResource(CloudResource parent, Project project)
            : base(parent)
        {
            _project = project;
        }
        #endregion

        #region Methods
        public override Project GetProject()
        {
            return _project;
        }

        public override string GetId()
        {
            return _project.Id;
        }

        public override string GetName()
        {
            return _project.Name;
        }
        #endregion
    }
}
