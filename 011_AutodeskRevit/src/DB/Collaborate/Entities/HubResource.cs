/*
 * Root node of the resource tree: it has no parent and returns its own wrapped hub, which ends
 * every upward GetHub walk started below it.
 */
using Autodesk.Gateway.Client.Entities.Generic;

namespace Autodesk.Revit.DB.Collaborate.Entities
{
    public sealed class HubResource : HubBasedResource
    {
        #region Fields
        private readonly Hub _hub;
        #endregion

        #region Constructors
        public HubResource(Hub hub) : base(null)
        {
            _hub = hub;
        }
        #endregion

        #region Methods
        public override Hub GetHub()
        {
            return _hub;
        }

        public override string GetId()
        {
            return _hub.Id;
        }

        public override string GetName()
        {
            return _hub.Name;
        }
        #endregion
    }
}
