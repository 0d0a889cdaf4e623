// Stand-in for the host's API: the host's side of link types of outside data. A link type is an element of the
// document that keeps its data (see ExternalDataTypeProxy); an instance of it is an element whose
// "ExternalDataLinkTypeId" parameter names the link type.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Proxy.DB
{
    public class ExternalDataTypeManagerProxy : IDisposable
    {
        internal const string LinkTypeParameter = "ExternalDataLinkTypeId";
        internal const string LoadedParameter = "ExternalDataLoaded";
        private bool m_disposed;

        public bool IsValidObject => !m_disposed;

        public void Dispose() => m_disposed = true;

        /// <summary>The link types of the document whose data the given server handles, by element id.</summary>
        public static IDictionary<ElementId, ExternalDataTypeProxy> GetExternalDataTypes(Document document, Guid serverId) =>
            LinkTypes(document).Where(pair => pair.Value.ServerId == serverId).ToDictionary(pair => pair.Key, pair => pair.Value);

        /// <summary>The instances of those link types, each with the data of its link type.</summary>
        public static IDictionary<ElementId, ExternalDataTypeProxy> GetExternalDataTypeInstances(Document document, Guid serverId)
        {
            var types = GetExternalDataTypes(document, serverId);
            return Instances(document).Where(pair => types.ContainsKey(pair.Value))
                .ToDictionary(pair => pair.Key, pair => types[pair.Value]);
        }

        public static ISet<ElementId> GetInstancesOfExternalDataType(Document document, ExternalDataTypeProxy data)
        {
            var typeIds = new HashSet<ElementId>(LinkTypes(document).Where(pair => pair.Value.Id == data.Id).Select(pair => pair.Key));
            return new HashSet<ElementId>(Instances(document).Where(pair => typeIds.Contains(pair.Value)).Select(pair => pair.Key));
        }

        /// <summary>The data of a link type, or of the link type of an instance; null for any other element.</summary>
        public static ExternalDataTypeProxy GetExternalDataType(Document document, ElementId id)
        {
            var element = document.GetElement(id);
            if (element != null && element.ParameterStore.TryGetValue(LinkTypeParameter, out var typeId) && typeId is ElementId linkTypeId)
            {
                element = document.GetElement(linkTypeId);
            }
            return ExternalDataTypeProxy.Read(element);
        }

        /// <summary>The placed instances of every link type, each with the data of its link type.</summary>
        public static IDictionary<ElementId, ExternalDataTypeProxy> GetAllInstances(Document document)
        {
            var types = LinkTypes(document).ToDictionary(pair => pair.Key, pair => pair.Value);
            return Instances(document).Where(pair => types.ContainsKey(pair.Value)).ToDictionary(pair => pair.Key, pair => types[pair.Value]);
        }

        /// <summary>Makes a new, loaded link type of the data; data already linked gets one more instance of its link type.</summary>
        public static ElementId AddLink(Document document, ExternalDataTypeProxy data)
        {
            // Data the document already links gets one more instance of its link type, placed as the data now says.
            var linked = LinkTypes(document).FirstOrDefault(pair => pair.Value.Id == data.Id);
            if (linked.Value != null)
            {
                data.Write(document.GetElement(linked.Key));
                PlaceInstance(document, linked.Key);
                return linked.Key;
            }
            var name = data.GetProperty("Name");
            var element = new Element(document) { Name = name.Length > 0 ? name : data.Id.ToString() };
            data.Write(element);
            element.ParameterStore[LoadedParameter] = 1;
            return document.AddElement(element);
        }

        /// <summary>Places an instance of the link type: an element of its type that names it.</summary>
        public static ElementId PlaceInstance(Document document, ElementId linkTypeId)
        {
            var element = new Element(document) { Name = LinkType(document, linkTypeId).Name };
            element.ParameterStore[LinkTypeParameter] = linkTypeId;
            element.ParameterStore["TypeId"] = linkTypeId.Value;
            return document.AddElement(element);
        }

        public static void UpdateExternalDataTypeForLink(Document document, ElementId linkTypeId, ExternalDataTypeProxy data) =>
            data.Write(LinkType(document, linkTypeId));

        public static void ReloadLink(Document document, ElementId linkTypeId) => LinkType(document, linkTypeId).ParameterStore[LoadedParameter] = 1;

        public static void UnloadLink(Document document, ElementId linkTypeId) => LinkType(document, linkTypeId).ParameterStore[LoadedParameter] = 0;

        public static bool IsLoaded(Document document, ElementId linkTypeId) =>
            LinkType(document, linkTypeId).ParameterStore.TryGetValue(LoadedParameter, out var loaded) && Convert.ToInt32(loaded) == 1;

        /// <summary>Deletes the link type and every instance of it.</summary>
        public static void RemoveLinkType(Document document, ElementId linkTypeId)
        {
            LinkType(document, linkTypeId);
            var instances = Instances(document).Where(pair => pair.Value == linkTypeId).Select(pair => pair.Key).ToList();
            document.Delete(instances.Concat(new[] { linkTypeId }).ToList());
        }

        private static Element LinkType(Document document, ElementId linkTypeId)
        {
            var element = document.GetElement(linkTypeId);
            if (ExternalDataTypeProxy.Read(element) == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not a link type of outside data.");
            }
            return element;
        }

        private static IEnumerable<KeyValuePair<ElementId, ExternalDataTypeProxy>> LinkTypes(Document document) =>
            document.AllElements.Select(element => new KeyValuePair<ElementId, ExternalDataTypeProxy>(element.Id, ExternalDataTypeProxy.Read(element)))
                .Where(pair => pair.Value != null);

        private static IEnumerable<KeyValuePair<ElementId, ElementId>> Instances(Document document) =>
            document.AllElements.Where(element => element.ParameterStore.TryGetValue(LinkTypeParameter, out var typeId) && typeId is ElementId)
                .Select(element => new KeyValuePair<ElementId, ElementId>(element.Id, (ElementId)element.ParameterStore[LinkTypeParameter]));
    }
}
