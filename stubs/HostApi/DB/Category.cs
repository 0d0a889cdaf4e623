// Stand-in for the host's API: an element category; one object per built-in category and document.
using System;

namespace Autodesk.Revit.DB
{
    public class Category
    {
        internal Category(BuiltInCategory builtInCategory, string name)
        {
            BuiltInCategory = builtInCategory;
            Name = name;
            Id = new ElementId(builtInCategory);
        }

        public ElementId Id { get; }
        public string Name { get; }
        public BuiltInCategory BuiltInCategory { get; }
        public CategoryNameMap SubCategories { get; } = new CategoryNameMap();

        public static bool IsBuiltInCategoryValid(BuiltInCategory builtInCategory) =>
            builtInCategory != BuiltInCategory.INVALID && Enum.IsDefined(typeof(BuiltInCategory), builtInCategory);

        public static Category GetCategory(Document document, BuiltInCategory categoryId) => document.GetCategory(categoryId);

        public static Category GetCategory(Document document, ElementId categoryId) =>
            Enum.IsDefined(typeof(BuiltInCategory), (int)categoryId.Value) ? document.GetCategory((BuiltInCategory)(int)categoryId.Value) : null;
    }
}
