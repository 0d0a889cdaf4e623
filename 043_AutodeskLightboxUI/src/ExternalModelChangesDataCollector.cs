/*
 * Counts how many of a linked cloud model's modified and deleted elements are tied to local
 * elements by associations, and shapes the counts as JSON for the Changes page.
 * ExternalModelChangesDataCollector computes everything once, in its constructor. It finds the
 * reference for the model's project and item in the Lightbox repository, then fills hash sets of
 * external ids, so an id that appears twice is counted once. GetJSModelChangesData reads only the
 * associated subsets and the model and view names. The JS classes carry the lowercase JSON names
 * the page reads.
 */
using Autodesk.CoordinationModelDB;
using static Autodesk.CoordinationModelDB.BIM360ExternalDataTypeServer;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using Autodesk.LightboxDB;
using LightboxCore;
using LightboxCore.Model;
using LightboxCore.Repository;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Element = Autodesk.Revit.DB.Element;

namespace Autodesk.LightboxUI
{
    public class JSInteropObject
    {
        [JsonPropertyAttribute]
        public string Error;

        public bool AutoClose;

        /// <summary>
        /// Wraps an exception message in a JSON object with AutoClose set to false.
        /// </summary>
        public static string NewError(Exception e)
        {
            JSInteropObject obj = new JSInteropObject();
            obj.AutoClose = false;
            obj.Error = e.Message;

            return Newtonsoft.Json.JsonConvert.SerializeObject(obj);
        }
    }

    public class JSAssocElemData
    {
        /// <summary>
        /// These names are the keys the page's script reads: renaming the C# property leaves the
        /// JSON unchanged, but changing a name here changes what the page receives.
        /// </summary>
        [JsonProperty(PropertyName = "assocelemname")]
        public string AssocElemName { get; set; }

        [JsonProperty(PropertyName = "isdeleted")]
        public bool IsDeleted { get; set; }

        [JsonProperty(PropertyName = "assocelemrules")]
        public List<string> AssocElemRules { get; set; }
    }

    public class JSExternalModelElementData
    {
        [JsonProperty(PropertyName = "elemname")]
        public string ElemName { get; set; }

        [JsonProperty(PropertyName = "assocelems")]
        public List<JSAssocElemData> AssocElems { get; set; }
    }

    public class ExternalModelChangesDataCollector
    {
        Document _rvtDocument;
        ElementId _linkInstanceElementId;
        ExternalDataType _edi;
        ChangesStatus _changes;

        public ElementId ExternalLinkInstanceRvtElementId => _linkInstanceElementId;
        public ChangesStatus Changes => _changes;
        public ExternalDataType ExternalDataInstance => _edi;
        public Document RevitDocument => _rvtDocument;

        /// <summary>
        /// All five sets stay empty when the inputs are null or any lookup in CollectData fails;
        /// only the constructor fills them.
        /// </summary>
        public HashSet<string> AssociatedObjects { get; private set; } = new HashSet<string>();
        public HashSet<string> ModifiedObjects { get; private set; } = new HashSet<string>();
        public HashSet<string> DeletedObjects { get; private set; } = new HashSet<string>();
        public HashSet<string> ModifiedAssociatedObjects { get; private set; } = new HashSet<string>();
        public HashSet<string> DeletedAssociatedObjects { get; private set; } = new HashSet<string>();

        /// <summary>
        /// rvtElementId is only stored and exposed as ExternalLinkInstanceRvtElementId; it plays no
        /// part in the collection.
        /// </summary>
        public ExternalModelChangesDataCollector(Document doc, ElementId rvtElementId, ExternalDataType edi, ChangesStatus changes)
        {
            _rvtDocument = doc;
            _linkInstanceElementId = rvtElementId;
            _edi = edi;
            _changes = changes;

            CollectData();
        }

        private void CollectData()
        {
            // Without external data or a changes status, the collector stays empty and reports
            // zero counts.
            if (_edi != null && _changes != null)
            {
                string lightboxProjectId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(this.RevitDocument);
                string projectId = ExternalDataTypeUtils.GetProjectId(_edi);
                string itemId = ExternalDataTypeUtils.GetItemId(_edi);

                var _referenceRepo = Engine.GetReferencesRepository(lightboxProjectId);
                if (_referenceRepo != null)
                {
                    int refId = _referenceRepo.FindReferenceId(projectId, itemId);
                    // A negative id means the project and item have no reference in this
                    // document's repository, and nothing is collected.
                    if (refId > -1)
                    {
                        var _associationRepo = Engine.GetAssociationsRepository(lightboxProjectId);
                        if (_associationRepo != null)
                        {
                            // Associated objects are looked up by the reference id carried in the
                            // changes, while the per-element lookups below use the id found above.
                            IEnumerable<Association> allAssocsForExtRef = _associationRepo.FindByExternalReferenceId(_changes.ReferenceId);
                            if (allAssocsForExtRef != null)
                            {
                                foreach (Association assoc in allAssocsForExtRef)
                                {
                                    AssociatedObjects.Add(assoc.ExternalId);
                                }
                            }

                            if (_changes.ModifiedElements != null && _changes.ModifiedElements.Any() == true)
                            {
                                // Modified entries are read from the dictionary values'
                                // ExternalId, while deleted ones below are read from the keys.
                                // Example: if A and B are modified and only A is associated,
                                // ModifiedObjects is {A, B} and ModifiedAssociatedObjects is {A}.
                                foreach (ChangeInfo modifiedExtElem in _changes.ModifiedElements.Values)
                                {
                                    this.ModifiedObjects.Add(modifiedExtElem.ExternalId);

                                    // An element counts as associated when at least one
                                    // association exists for it under the reference.
                                    IEnumerable<Association> associationsForExtElem = _associationRepo.FindByExternalId(refId, modifiedExtElem.ExternalId);
                                    if (associationsForExtElem != null && associationsForExtElem.Any() == true)
                                    {
                                        this.ModifiedAssociatedObjects.Add(modifiedExtElem.ExternalId);
                                    }
                                }
                            }

                            if (_changes.DeletedElements != null && _changes.DeletedElements.Any() == true)
                            {
                                foreach (string extElementId in _changes.DeletedElements.Keys)
                                {
                                    this.DeletedObjects.Add(extElementId);

                                    IEnumerable<Association> associationsForExtElem = _associationRepo.FindByExternalId(refId, extElementId);
                                    if (associationsForExtElem != null && associationsForExtElem.Any() == true)
                                    {
                                        this.DeletedAssociatedObjects.Add(extElementId);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// With no external data, the result has null names and all counts zero.
        /// </summary>
        public JSExternalModelChangesData GetJSModelChangesData()
        {
            JSExternalModelChangesData data = new JSExternalModelChangesData();

            if (_edi != null)
            {
                var properties = _edi.GetPropertiesInformation();
                string cloudModelName = null, cloudModelViewName = null;

                // A missing property leaves its name null.
                properties.TryGetValue(LinkProperties.ModelDescription.ToString(), out cloudModelName);
                properties.TryGetValue(LinkProperties.ModelViewDescription.ToString(), out cloudModelViewName);

                data.CloudModelName = cloudModelName;
                data.CloudModelViewName = cloudModelViewName;

                data.AssociatedElementsNo = this.AssociatedObjects.Count;
                // Only the modified and deleted elements that have associations are counted; the
                // unfiltered sets are not reported. In the example above, ModifiedElementsNo is 1.
                data.ModifiedElementsNo = this.ModifiedAssociatedObjects.Count;
                data.DeletedElementsNo = this.DeletedAssociatedObjects.Count;
            }

            return data;
        }
    }

    public class JSExternalModelChangesData
    {
        [JsonProperty(PropertyName = "cloudmodelname")]
        public string CloudModelName { get; set; }

        [JsonProperty(PropertyName = "cloudmodelviewname")]
        public string CloudModelViewName { get; set; }

        [JsonProperty(PropertyName = "associatedelementsnumber")]
        public int AssociatedElementsNo { get; set; }

        [JsonProperty(PropertyName = "modifiedelementsnumber")]
        public int ModifiedElementsNo { get; set; }

        [JsonProperty(PropertyName = "deletedelementsnumber")]
        public int DeletedElementsNo { get; set; }
    }
}
