// Stand-in for the host's API: a drawing sheet; its title block is the element that the parameter SheetTitleBlockId names.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ViewSheet : View
    {
        public ViewSheet(Document document) : base(document)
        {
            ViewType = ViewType.DrawingSheet;
        }

        /// <summary>The sheet collection the sheet belongs to (its parameter SheetCollectionId); invalid when none.</summary>
        public ElementId SheetCollectionId => LookupParameter(nameof(SheetCollectionId))?.AsElementId() ?? ElementId.InvalidElementId;

        /// <summary>The latest revision the sheet shows; invalid when it shows none.</summary>
        public ElementId GetCurrentRevision() => GetAllRevisionIds().LastOrDefault() ?? ElementId.InvalidElementId;

        /// <summary>The number a revision has on the sheet: its place among the revisions the sheet shows, from 1; empty when the sheet doesn't show it.</summary>
        public string GetRevisionNumberOnSheet(ElementId revisionId)
        {
            var index = GetAllRevisionIds().IndexOf(revisionId);
            return index < 0 ? string.Empty : (index + 1).ToString();
        }

        public ElementId SheetTitleBlockId => LookupParameter(nameof(SheetTitleBlockId))?.AsElementId() ?? ElementId.InvalidElementId;

        public string SheetNumber
        {
            get => LookupParameter(nameof(SheetNumber))?.AsString() ?? string.Empty;
            set => ParameterValues[nameof(SheetNumber)] = value;
        }

        /// <summary>The revisions added to the sheet by hand (the parameter AdditionalRevisionIds, ids separated by commas).</summary>
        public ICollection<ElementId> GetAdditionalRevisionIds() =>
            (LookupParameter("AdditionalRevisionIds")?.AsString() ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(id => new ElementId(long.Parse(id))).ToList();

        public void SetAdditionalRevisionIds(ICollection<ElementId> revisionIds)
        {
            if (!Document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            }
            if (revisionIds.Any(id => !(Document.GetElement(id) is Revision)))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("An id is not of a revision.");
            }
            ParameterValues["AdditionalRevisionIds"] = string.Join(",", revisionIds.Select(id => id.Value).Distinct());
        }

        /// <summary>The revisions that the sheet shows: those of the clouds drawn on it, and those added by hand, in sequence order.</summary>
        public IList<ElementId> GetAllRevisionIds()
        {
            var shown = new FilteredElementCollector(Document).OfClass(typeof(RevisionCloud)).Cast<RevisionCloud>()
                .Where(cloud => cloud.OwnerViewId == Id).Select(cloud => cloud.RevisionId).Concat(GetAdditionalRevisionIds()).ToList();
            return Revision.GetAllRevisionIds(Document).Where(shown.Contains).ToList();
        }
    }
}
