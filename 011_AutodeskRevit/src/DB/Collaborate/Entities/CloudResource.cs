/*
 * Base of a tree of cloud resources in which each node keeps its parent and names itself through
 * GetId and GetName; GetHub and GetProject return null unless a subclass overrides them.
 */
using Autodesk.Gateway.Client.Entities.Generic;

namespace Autodesk.Revit.DB.Collaborate.Entities
{
    public abstract class CloudResource : ICloudResource
    {
        #region ICloudResource Implementation
        public ICloudResource Parent { get; }

        public abstract string GetId();

        public abstract string GetName();
        #endregion

        #region Constructors
        public CloudResource(CloudResource parent)
        {
            Parent = parent;
        }
        #endregion

        #region Methods
        public virtual Hub GetHub()
        {
            return null;
        }

        public virtual Project GetProject()
        {
            return null;
        }
        #endregion
    }
}
