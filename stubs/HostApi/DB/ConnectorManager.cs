// Stand-in for the host's API: the connectors of one element.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ConnectorManager
    {
        /// <summary>Stand-in plumbing: a manager of the given connectors.</summary>
        public ConnectorManager(IList<Connector> connectors) { Connectors = connectors; }

        public IList<Connector> Connectors { get; }
    }
}
