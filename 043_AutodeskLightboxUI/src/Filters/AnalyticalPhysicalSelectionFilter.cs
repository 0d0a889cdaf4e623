using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Autodesk.LightboxDB;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;
using LightboxCore;
using LightboxCore.Model;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace Autodesk.LightboxUI.Filters
{
    /// <summary>
    /// Filter used to limit the elements that can be selected inside Revit.
    /// It filters out all elements that are not analytical or physical and also, if set, any element that somehow has an association already
    /// </summary>
    internal class AnalyticalPhysicalSelectionFilter : ISelectionFilter
    {
        private HashSet<ElementId> _expectedElements;
        private ElementId _preselectedElement;
        private readonly bool _filterAssociatedElems = true;


        private readonly bool _allowAnalytical = true;
        private readonly bool _allowPhysical = true;

        /// <summary>
        /// Creates a new filter
        /// </summary>
        /// <param name="allowAnalyticalElements">
        /// If Analytical elements can be selected
        /// </param>
        /// <param name="allowPhysicalElements">
        /// If Physical elements can be selected
        /// </param>
        /// <param name="filterOutElementsWithAssociations">
        /// If elements that were already associated to a reference shouldn't be selectable
        /// </param>
        /// <param name="expectedElements">
        /// Provide a list of elements in order to only accept these elements (e.g. you need to select only Structural Foundations that are Analytical elements).
        /// Keep in mind that you still need to match the selection filter with Analytical/Physical settings and associations settings
        /// </param>
        /// <param name="preselectedElement">
        /// Set this if the user has pre-picked an element that should not be selectable even if it matches other filtering rules
        /// </param>
        public AnalyticalPhysicalSelectionFilter(
            bool allowAnalyticalElements = true,
            bool allowPhysicalElements = true,
            bool filterOutElementsWithAssociations = true,
            HashSet<ElementId> expectedElements = null,
            ElementId preselectedElement = null)
        {
            // check if it's an expected element
            if (expectedElements != null && expectedElements.Any())
            {
                // The set is copied, so later changes to the caller's set do not alter what this
                // filter accepts. An empty set is treated like null and accepts every element.
                _expectedElements = new HashSet<ElementId>(expectedElements);
            }

            // A null preselected element vetoes nothing.
            _preselectedElement = preselectedElement;

            _filterAssociatedElems = filterOutElementsWithAssociations;
            _allowAnalytical = allowAnalyticalElements;
            _allowPhysical = allowPhysicalElements;
        }

        /// <inheritdoc />
        public bool AllowElement(Element elem)
        {
            bool allowSelection = false;


            // begin veto patterns first

            if (_preselectedElement != null && _preselectedElement == elem.Id)
            {
                return false;
            }

            // Veto checks run before any category or association lookup, so an unexpected or
            // preselected element costs no repository work.
            if (_expectedElements != null && !_expectedElements.Contains(elem.Id))
            {
                return false;
            }


            // start allow patterns

            if (elem is not null && elem.Category is not null)
            {

                // An element may be physical, analytical or neither; only the first two can pass,
                // and only when the matching allow flag is set.
                bool isPhysical = AnalyticalToPhysicalAssociationManager.IsPhysicalElement(elem.Document, elem.Id);
                bool isAnalytical = AnalyticalToPhysicalAssociationManager.IsAnalyticalElement(elem.Document, elem.Id);

                BuiltInCategory builtInCategory = elem.Category.BuiltInCategory;

                // analytical selection specific
                if (_allowAnalytical && isAnalytical ||

                    // physical selection specific
                    _allowPhysical && isPhysical
                )
                {
                    allowSelection = true;
                    // The element starts out allowed and the association checks below can only
                    // revoke that, never grant it.
                    if (_filterAssociatedElems)
                    {
                        // now find if they are associated with something
                        string lightboxId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(elem.Document);
                        // The project id is fetched or created for the element's own document, so
                        // elements in different documents are checked against their own
                        // repositories.
                        int localId = ReferencesRepoHelper.GetLocalProjectReferenceId(lightboxId);
                        var assocRepo = Engine.GetAssociationsRepository(lightboxId);

                        string localEleId = Utils.GetIdFor_LocalElement(elem);

                        IEnumerable<Association> _localAssociations = null;
                        IEnumerable<Association> _externalAssociations = null;

                        // With no associations repository, no association can be proven and the
                        // element stays selectable.
                        if (assocRepo != null)
                        {
                            RevitAssociationsHelper.FindLocalAndExternalAssociations(
                                lightboxId,
                                localId,
                                assocRepo,
                                localEleId,
                                out _localAssociations,
                                out _externalAssociations);

                            // Physical elements are checked against local associations and
                            // analytical elements against external ones. An element that is both
                            // is treated as physical.
                            var associationsToFilter = isPhysical ? _localAssociations : _externalAssociations;

                            if (associationsToFilter != null && associationsToFilter.Any())
                            {
                                // A physical element is vetoed only when a local association
                                // points at the local project reference; other local associations
                                // do not block it.
                                if (isPhysical)
                                {
                                    LightboxCore.Model.Reference reference = ReferencesRepoHelper.FindReference(lightboxId, localId);
                                    // If the local reference cannot be found, the physical element
                                    // stays selectable even when associations exist.
                                    if (reference != null)
                                    {
                                        foreach (Association assoc in associationsToFilter)
                                        {
                                            if (assoc.ReferenceId == localId)
                                            {
                                                allowSelection = false;
                                                break;
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    // Any external association blocks an analytical element,
                                    // whatever reference it points to.
                                    allowSelection = false;
                                }
                            }
                        }
                    }
                }
            }

            return allowSelection;
        }

        /// <inheritdoc />
        public bool AllowReference(Autodesk.Revit.DB.Reference reference, XYZ position)
        {
            // Only whole elements can be picked, never sub-element references such as faces or
            // edges.
            return false;
        }
    }
}
