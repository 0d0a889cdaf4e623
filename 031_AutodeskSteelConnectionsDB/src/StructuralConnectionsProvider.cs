using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>The provider of the host's structural connections; it propagates a connection to the similar nodes of the model.</summary>
    internal class StructuralConnectionsProvider : IStructuralConnectionsProvider
    {
        /// <summary>
        /// Gives the connection's type to the connections that join as many elements and have no
        /// type yet; returns how many connections took it.
        /// </summary>
        internal static int PropagateJoint(Document document, ElementId connectionId)
        {
            if (!(document.GetElement(connectionId) is StructuralConnectionHandler source))
                return 0;
            var typeId = source.GetTypeId();
            int inputCount = source.GetConnectedElementIds().Count;
            int propagated = 0;
            foreach (var other in document.AllElements.OfType<StructuralConnectionHandler>())
            {
                if (other.Id == source.Id || other.GetTypeId() != ElementId.InvalidElementId || other.GetConnectedElementIds().Count != inputCount)
                    continue;
                other.ChangeTypeId(typeId);
                propagated++;
            }
            return propagated;
        }
    }
}
