// Stand-in for the host's API: the host-side reply object of its cloud-collaboration calls (BimHub).
using System;

namespace Autodesk.Revit.Proxy.C4R
{
    public class BimHubProxy : IDisposable
    {
        private bool m_disposed;

        public BimHubProxy(string jsonApiData, string name, string id)
        {
            JsonApiData = jsonApiData;
            Name = name;
            Id = id;
        }

        public string JsonApiData { get; }
        public string Name { get; }
        public string Id { get; }
        public bool IsValidObject => !m_disposed;

        public void Dispose() => m_disposed = true;
    }
}
