// Stand-in for the host's API: an organization of the project browser. It orders sheets or views by the value of one of their
// parameters (its parameter SortBy), then sheets by number and views by name; its parameter Type says which, and Current
// marks the organization the browser uses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class BrowserOrganization : Element
    {
        public BrowserOrganization(Document document) : base(document)
        {
        }

        public BrowserOrganizationType Type => ParameterValues.TryGetValue(nameof(Type), out var value)
            ? (BrowserOrganizationType)Enum.Parse(typeof(BrowserOrganizationType), Convert.ToString(value)) : BrowserOrganizationType.Views;

        public static BrowserOrganization GetCurrentBrowserOrganizationForSheets(Document document) => Current(document, BrowserOrganizationType.Sheets);

        public static BrowserOrganization GetCurrentBrowserOrganizationForViews(Document document) => Current(document, BrowserOrganizationType.Views);

        private static BrowserOrganization Current(Document document, BrowserOrganizationType type)
        {
            var organizations = document.AllElements.OfType<BrowserOrganization>().Where(o => o.Type == type).ToList();
            return organizations.FirstOrDefault(o => o.ParameterValues.TryGetValue("Current", out var current) && Convert.ToInt32(current) != 0)
                ?? organizations.FirstOrDefault();
        }

        /// <summary>Stand-in plumbing: the host's print order of views, sheets first by the sheet organization, then the others by the view organization.</summary>
        internal static IList<ElementId> Sort(Document document, IList<ElementId> viewIds, ElementId sheetOrganizationId, ElementId viewOrganizationId)
        {
            var views = viewIds.Select(document.GetElement).OfType<View>().ToList();
            string SortValue(View view, ElementId organizationId) =>
                document.GetElement(organizationId) is BrowserOrganization organization && organization.ParameterValues.TryGetValue("SortBy", out var name)
                    && view.ParameterValues.TryGetValue(Convert.ToString(name), out var value) ? Convert.ToString(value) : string.Empty;
            var sheets = views.OfType<ViewSheet>().OrderBy(s => SortValue(s, sheetOrganizationId), StringComparer.OrdinalIgnoreCase)
                .ThenBy(s => s.SheetNumber, Comparer<string>.Create(NamingUtils.CompareNames));
            var others = views.Where(v => !(v is ViewSheet)).OrderBy(v => SortValue(v, viewOrganizationId), StringComparer.OrdinalIgnoreCase)
                .ThenBy(v => v.Name, Comparer<string>.Create(NamingUtils.CompareNames));
            return sheets.Concat(others).Select(v => v.Id).ToList();
        }
    }
}
