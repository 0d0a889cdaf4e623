// Stand-in for the host's API: one of the host's external services; it keeps the servers that add-ins add to it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExternalService
{
    public class ExternalService : IExternalService
    {
        private readonly List<IExternalServer> m_servers = new List<IExternalServer>();

        public ExternalService(ExternalServiceId serviceId) { ServiceId = serviceId; }

        public ExternalServiceId ServiceId { get; }

        public void AddServer(IExternalServer server)
        {
            // A null server throws ArgumentException in this stub, unlike the host, which throws
            // ArgumentNullException.
            if (server == null || !ServiceId.Equals(server.GetServiceId()) || IsRegisteredServerId(server.GetServerId()))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The server is null, of another service, or already registered.");
            }
            m_servers.Add(server);
        }

        public void RemoveServer(Guid serverId)
        {
            if (m_servers.RemoveAll(s => s.GetServerId() == serverId) == 0)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("No server of this id is registered.");
            }
        }

        public bool IsRegisteredServerId(Guid serverId) => m_servers.Any(s => s.GetServerId() == serverId);

        public IExternalServer GetServer(Guid serverId) => m_servers.FirstOrDefault(s => s.GetServerId() == serverId);

        public IList<Guid> GetRegisteredServerIds() => m_servers.Select(s => s.GetServerId()).ToList();
    }
}
