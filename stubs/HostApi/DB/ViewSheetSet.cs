// Stand-in for the host's API: a saved set of views and sheets; its views (ids in order), sort mode and organizations are kept in its parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ViewSheetSet : Element, IViewSheetSet
    {
        public ViewSheetSet(Document document) : base(document)
        {
        }

        public bool IsAutomatic => ParameterValues.TryGetValue(nameof(IsAutomatic), out var value) && Convert.ToInt32(value) != 0;
        public ElementId SheetOrganizationId => LookupParameter(nameof(SheetOrganizationId))?.AsElementId() ?? ElementId.InvalidElementId;
        public ElementId ViewOrganizationId => LookupParameter(nameof(ViewOrganizationId))?.AsElementId() ?? ElementId.InvalidElementId;

        /// <summary>The set's views; setting them keeps them in the set's parameters.</summary>
        public ViewSet Views
        {
            get
            {
                var views = new ViewSet();
                foreach (var id in Ids(ParameterValues.TryGetValue("Views", out var value) ? Convert.ToString(value) : string.Empty))
                {
                    views.Insert(Document.GetElement(id) as View);
                }
                return views;
            }
            set => ParameterValues["Views"] = string.Join(",", value.Cast<View>().Select(v => v.Id.Value));
        }

        public IList<View> OrderedViewList
        {
            get
            {
                var ids = Ids(ParameterValues.TryGetValue("Views", out var value) ? Convert.ToString(value) : string.Empty);
                if (IsAutomatic)
                {
                    ids = BrowserOrganization.Sort(Document, ids, SheetOrganizationId, ViewOrganizationId);
                }
                return ids.Select(Document.GetElement).OfType<View>().ToList();
            }
        }

        /// <summary>Stand-in plumbing: keeps the set's views, sort mode and organizations.</summary>
        internal void Set(IList<ElementId> viewIds, bool isAutomatic, ElementId sheetOrganizationId, ElementId viewOrganizationId)
        {
            ParameterValues["Views"] = string.Join(",", viewIds.Select(id => id.Value));
            ParameterValues[nameof(IsAutomatic)] = isAutomatic ? 1 : 0;
            ParameterValues[nameof(SheetOrganizationId)] = sheetOrganizationId ?? ElementId.InvalidElementId;
            ParameterValues[nameof(ViewOrganizationId)] = viewOrganizationId ?? ElementId.InvalidElementId;
        }

        internal static IList<ElementId> Ids(string text) =>
            text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(id => new ElementId(long.Parse(id))).ToList();
    }
}
