// Stand-in for the coordination-model change library: the ids an associations store gives local elements (their element
// ids as text) and the outside objects that references point at (the store's reference to the link's cloud model, the
// object's original id and the link's version), the host's reference to an element of a linked model; whether an element has associations, in the store or with its analytical or physical counterparts.
using System.Collections.Generic;
using System.Linq;
using Autodesk.CoordinationModelDB;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.LightboxDB
{
    public static class Utils
    {
        public static string GetIdFor_LocalElement(Element element) => element.Id.ToString();

        public static string GetIdFor_Reference_ToLocalElement(Document document, Reference reference) => reference.ElementId.ToString();

        /// <summary>
        /// The store's reference to the cloud model the referenced outside object is in (-1 when the store has none), the
        /// object's original id and the link's version (0 when it has none); left as they were when the reference points at no
        /// outside object.
        /// </summary>
        public static void GetDataFor_Reference_ToExternalElement(Document document, Reference reference, ref int referenceId, ref string externalId, ref int version)
        {
            var data = ExternalDataTypeUtils.GetExternalDataType(document, reference.ElementId);
            var originalId = data == null ? string.Empty : ExternalDataTypeManager.GetOriginalExternalId(document, reference);
            if (originalId.Length == 0)
            {
                return;
            }
            var projectId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(document);
            referenceId = LightboxCore.Engine.GetReferencesRepository(projectId).FindReferenceId(ExternalDataTypeUtils.GetProjectId(data), ExternalDataTypeUtils.GetItemId(data));
            externalId = originalId;
            version = int.TryParse(data.GetProperty("Version"), out var number) ? number : 0;
        }

        /// <summary>
        /// The reference, in the host document, to an element of the linked model read from the given file: through the first
        /// link instance of that model that holds the element; null when none does.
        /// </summary>
        public static Reference GetReferenceInHostDocForElementInRevitLinkedInstance(Document hostDocument, string linkedPath, ElementId linkedId)
        {
            var path = System.IO.Path.GetFullPath(linkedPath);
            foreach (var instance in hostDocument.AllElements.OfType<RevitLinkInstance>())
            {
                var linked = instance.GetLinkDocument();
                var element = linked != null && string.Equals(linked.PathName, path, System.StringComparison.OrdinalIgnoreCase) ? linked.GetElement(linkedId) : null;
                if (element != null)
                {
                    return new Reference(element).CreateLinkReference(instance);
                }
            }
            return null;
        }

        /// <summary>The references whose local element or outside object has associations in the document's store; false when none has.</summary>
        public static bool KeepRvtReferencesWithAssociations(Document document, IList<Reference> references, ref IList<Reference> kept)
        {
            var associations = LightboxCore.Engine.GetAssociationsRepository(RevitRepoStorageHelper.GetOrCreateLightboxProjectId(document));
            kept = references.Where(reference =>
            {
                int referenceId = -1;
                string externalId = null;
                int version = 0;
                GetDataFor_Reference_ToExternalElement(document, reference, ref referenceId, ref externalId, ref version);
                return externalId != null ? associations.FindByExternalId(referenceId, externalId).Any()
                    : associations.FindByLocalId(GetIdFor_Reference_ToLocalElement(document, reference)).Any()
                    || AnalyticalToPhysicalAssociationManager.GetAnalyticalToPhysicalAssociationManager(document).GetAssociatedElementIds(reference.ElementId).Count > 0;
            }).ToList();
            return kept.Count > 0;
        }
    }
}
