/*
 * Answers GetHub by asking the parent, so the lookup climbs until some node returns its own hub; a
 * null parent yields null.
 */
using Autodesk.Gateway.Client.Entities.Generic;

namespace Autodesk.Revit.DB.Collaborate.Entities
{
    public abstract class HubBasedResource : CloudResource
    {
        public HubBasedResource(CloudResource parent)
            : base(parent)
        {
        }

        public override Hub GetHub()
        {
            return (Parent as CloudResource)?.GetHub();
        }
    }
}
