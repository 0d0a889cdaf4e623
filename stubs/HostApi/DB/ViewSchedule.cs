// Stand-in for the host's API: a schedule view.
namespace Autodesk.Revit.DB
{
    public class ViewSchedule : View
    {
        public ViewSchedule(Document document) : base(document)
        {
            ViewType = ViewType.Schedule;
        }

        /// <summary>The categories a schedule can list: every category of the host.</summary>
        public static System.Collections.Generic.ICollection<ElementId> GetValidCategoriesForSchedule() =>
            System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(
                (BuiltInCategory[])System.Enum.GetValues(typeof(BuiltInCategory)), Category.IsBuiltInCategoryValid), c => new ElementId(c)));
    }
}
