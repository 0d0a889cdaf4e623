// Stand-in for the host's API: a connector of an element (here a hub's end that joins one member), with the connectors it references.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class Connector
    {
        /// <summary>Stand-in plumbing: a connector of the given element.</summary>
        public Connector(Element owner) { Owner = owner; }

        public Element Owner { get; }

        /// <summary>The connectors this one is joined to.</summary>
        public IList<Connector> AllRefs { get; } = new List<Connector>();
    }
}
