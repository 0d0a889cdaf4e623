// Stand-in for the host's API: the steel data the host keeps on an element (its link to a steel object), stored in the element's parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Steel
{
    public class SteelElementProperties
    {
        private const string ExternalIdKey = "SteelExternalId";
        private const string HasGraphicsKey = "SteelHasGraphics";
        private const string ChangedKey = "SteelChanged";
        private readonly Element m_element;

        private SteelElementProperties(Element element)
        {
            m_element = element;
        }

        public Guid UniqueID
        {
            get => Guid.TryParse(m_element.ParameterStore.TryGetValue(ExternalIdKey, out var v) ? v as string : null, out var id) ? id : Guid.Empty;
            set => m_element.ParameterStore[ExternalIdKey] = value.ToString();
        }
        public bool HasGraphics => m_element.ParameterStore.TryGetValue(HasGraphicsKey, out var v) && v is bool b && b;

        /// <summary>Marks what of the element must be regenerated.</summary>
        public void SetChanged(SteelElementRegenChangeType change) => m_element.ParameterStore[ChangedKey] = change.ToString();

        /// <summary>
        /// A null element gives null in this stub, unlike Revit, which throws ArgumentNullException
        /// for a null argument.
        /// </summary>
        public static SteelElementProperties GetSteelElementProperties(Element element) =>
            element != null && element.ParameterStore.ContainsKey(ExternalIdKey) ? new SteelElementProperties(element) : null;

        /// <summary>Links the element to a steel object; false when it is linked to another one already.</summary>
        public static bool AddToElement(Element element, Guid uid, bool hasGraphics)
        {
            var existing = GetSteelElementProperties(element);
            if (existing != null && existing.UniqueID != uid)
                return false;
            element.ParameterStore[ExternalIdKey] = uid.ToString();
            element.ParameterStore[HasGraphicsKey] = hasGraphics;
            return true;
        }

        public static bool RemoveFromElement(Element element)
        {
            bool had = element != null && element.ParameterStore.Remove(ExternalIdKey);
            element?.ParameterStore.Remove(HasGraphicsKey);
            return had;
        }

        public static Guid GetExternalId(Document document, ElementId id) => GetSteelElementProperties(document.GetElement(id))?.UniqueID ?? Guid.Empty;

        public static ElementId GetRevitId(Document document, Guid uid) =>
            document.AllElements.FirstOrDefault(e => GetSteelElementProperties(e)?.UniqueID == uid)?.Id ?? ElementId.InvalidElementId;

        public static IEnumerable<Guid> GetAllExternalIds(Document document) =>
            document.AllElements.Select(e => GetSteelElementProperties(e)?.UniqueID ?? Guid.Empty).Where(g => g != Guid.Empty).ToList();

        public static void RemoveLink(Document document, ElementId id) => RemoveFromElement(document.GetElement(id));
        public static void RemoveLink(Document document, Guid uid) => RemoveLink(document, GetRevitId(document, uid));

        public static Reference GetReference(Document document, Guid uid)
        {
            var id = GetRevitId(document, uid);
            return id == ElementId.InvalidElementId ? null : new Reference(document.GetElement(id));
        }

        /// <summary>
        /// A null reference gives Guid.Empty in this stub, unlike Revit, which throws
        /// ArgumentNullException for a null argument.
        /// </summary>
        public static Guid GetFabricationUniqueID(Document document, Reference reference) => reference == null ? Guid.Empty : GetExternalId(document, reference.ElementId);

        public static ICollection<ElementId> GetAllRevitMaterialsIds(Document document) => document.AllElements.OfType<Material>().Select(m => m.Id).ToList();
        public static ElementId GetRevitMaterialId(Document document, string materialName) => document.AllElements.OfType<Material>().FirstOrDefault(m => m.Name == materialName)?.Id ?? ElementId.InvalidElementId;
        public static string GetExternalMaterial(Document document, ElementId materialId) => (document.GetElement(materialId) as Material)?.Name;

        /// <summary>The category of the element linked to the steel object (or its subelement); -1 when there is none.</summary>
        public static int GetRevitBuiltInCategory(Document document, ElementId elementId, int subelementId)
        {
            var element = document.GetElement(elementId);
            return element?.Category != null ? (int)element.Category.Id.Value : -1;
        }

        /// <summary>The host keeps no steel warnings of its own here.</summary>
        public static void FlushWarnings(Document document, bool linked) { }
        public static ICollection<ElementId> GetElemsWithWarnings(Document document) => new List<ElementId>();
    }
}
