// Stand-in for the host's API: a reference to a resource that an external resource server provides: the server's id
// and the server's own keys for the resource.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ExternalResourceReference
    {
        private readonly Dictionary<string, string> m_referenceInformation;

        public ExternalResourceReference(Guid serverId, IDictionary<string, string> referenceInformation, string version, string inSessionPath)
        {
            ServerId = serverId;
            m_referenceInformation = new Dictionary<string, string>(referenceInformation);
            Version = version;
            InSessionPath = inSessionPath;
        }

        public Guid ServerId { get; }
        public string Version { get; }
        public string InSessionPath { get; }

        public IDictionary<string, string> GetReferenceInformation() => new Dictionary<string, string>(m_referenceInformation);
    }
}
