/*
 * Answers GetProject by asking the parent, so the lookup climbs to the nearest ProjectResource;
 * GetHub climbs further, to the hub root.
 */
using Autodesk.Gateway.Client.Entities.Generic;

namespace Autodesk.Revit.DB.Collaborate.Entities
{
    public abstract class ProjectBasedResource : HubBasedResource
    {
        protected ProjectBasedResource(CloudResource parent)
            : base(parent)
        {
        }

        public override Project GetProject()
        {
            return (Parent as CloudResource)?.GetProject();
        }
    }
}
