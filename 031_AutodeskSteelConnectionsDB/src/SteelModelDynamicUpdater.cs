using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// Follows the edits of the elements that carry steel objects. The add-in announces the steel
    /// objects it is about to create, change, explode or delete itself; any other change of a linked
    /// element is the user's, and the element is collected to be checked out and updated.
    /// </summary>
    internal class SteelModelDynamicUpdater : IUpdater
    {
        internal static UpdaterId UpdaterId { get; } = new UpdaterId(new AddInId(new Guid("3c5e7a91-0031-4b7d-9a64-31d5e7c0a031")), new Guid("8f2d6b40-5a1e-4c3b-b0d7-0e31a5c9f231"));

        private class DocState
        {
            internal readonly HashSet<Guid> Announced = new HashSet<Guid>();
            internal readonly HashSet<ElementId> ToCheckout = new HashSet<ElementId>();
        }

        private static readonly Dictionary<Document, DocState> s_states = new Dictionary<Document, DocState>();

        private static DocState State(Document doc)
        {
            if (!s_states.TryGetValue(doc, out var state))
            {
                state = new DocState();
                s_states[doc] = state;
            }
            return state;
        }

        public UpdaterId GetUpdaterId() => UpdaterId;
        public string GetUpdaterName() => "Steel model dynamic updater";
        public string GetAdditionalInformation() => "Keeps the attached steel model in step with the edits of the elements that carry steel objects.";
        public ChangePriority GetChangePriority() => ChangePriority.Structure;

        public void Execute(UpdaterData data)
        {
            var doc = data.GetDocument();
            var state = State(doc);
            foreach (var id in data.GetModifiedElementIds().Concat(data.GetAddedElementIds()))
            {
                var props = SteelElementProperties.GetSteelElementProperties(doc.GetElement(id));
                if (props != null && !state.Announced.Contains(props.UniqueID))
                    state.ToCheckout.Add(id);
            }
        }

        internal static void FabricationElementWillBeCreatedOrModified(Document doc, GeomObjectType type, IEnumerable<Guid> uids) => State(doc).Announced.UnionWith(uids);
        internal static void CustomConnectionSubelementModified(Document doc, GeomObjectType type, HashSet<Guid> uids) => State(doc).Announced.UnionWith(uids);
        internal static void ElementsDeleted(Document doc, IEnumerable<Guid> uids) => State(doc).Announced.UnionWith(uids);
        internal static void ElementHardChanged(Document doc, Guid uid) => State(doc).Announced.Add(uid);
        internal static void FabricationConnectionExploded(Document doc, IEnumerable<Guid> uids) => State(doc).Announced.UnionWith(uids);

        /// <summary>The linked elements the user changed since the last clear.</summary>
        internal static ISet<ElementId> GetElements2Checkout(Document doc) => new HashSet<ElementId>(State(doc).ToCheckout);

        internal static void Clear(Document doc) => s_states.Remove(doc);
    }
}
