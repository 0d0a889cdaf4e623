// Stand-in for the host's API: an analytical hub (a node where analytical members meet). Its origin is its location point; the members
// it joins are kept in its parameter "HubMembers" (element ids separated by spaces), so they are saved with the model.
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
    public class Hub : Element
    {
        public Hub(Document document) : base(document) { }

        public bool HasOrigin() => Location is LocationPoint;

        public XYZ GetOrigin() => (Location as LocationPoint)?.Point;

        /// <summary>One connector per joined member, each referencing a connector owned by that member.</summary>
        public ConnectorManager GetHubConnectorManager() => new ConnectorManager(
            (ParameterStore.TryGetValue("HubMembers", out var members) ? members as string : null ?? string.Empty)
                .Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(id => Document.GetElement(new ElementId(long.Parse(id)))).Where(member => member != null)
                .Select(member => { var connector = new Connector(this); connector.AllRefs.Add(new Connector(member)); return connector; }).ToList());
    }
}
