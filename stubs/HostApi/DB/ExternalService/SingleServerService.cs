// Stand-in for the host's API: an external service that calls one active server of those added to it.
using System;

namespace Autodesk.Revit.DB.ExternalService
{
    public class SingleServerService : ExternalService, ISingleServerService
    {
        private Guid m_activeServerId;

        public SingleServerService(ExternalServiceId serviceId) : base(serviceId) { }

        public void SetActiveServer(Guid serverId)
        {
            if (!IsRegisteredServerId(serverId))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("No server of this id is registered.");
            }
            m_activeServerId = serverId;
        }

        public Guid GetActiveServerId() => IsRegisteredServerId(m_activeServerId) ? m_activeServerId : Guid.Empty;
    }
}
