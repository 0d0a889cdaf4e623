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
        /// <summary>The category this one is a subcategory of; the host's built-in categories stand on their own.</summary>
        public Category Parent => null;
        public bool IsValid => IsBuiltInCategoryValid(BuiltInCategory);
        public bool IsVisibleInUI => IsValid;
        public bool AllowsBoundParameters => CategoryType == CategoryType.Model;

        /// <summary>Analytical categories, annotation categories (views, sheets and what is drawn on them), and model categories.</summary>
        public CategoryType CategoryType =>
            BuiltInCategory.ToString().Contains("Analytical") ? CategoryType.AnalyticalModel
            : Array.IndexOf(new[] { BuiltInCategory.OST_Sheets, BuiltInCategory.OST_TitleBlocks, BuiltInCategory.OST_Views, BuiltInCategory.OST_TextNotes,
                BuiltInCategory.OST_Lines }, BuiltInCategory) >= 0 ? CategoryType.Annotation
            : CategoryType.Model;
        public CategoryNameMap SubCategories { get; } = new CategoryNameMap();

        public static bool IsBuiltInCategoryValid(BuiltInCategory builtInCategory) =>
            builtInCategory != BuiltInCategory.INVALID && Enum.IsDefined(typeof(BuiltInCategory), builtInCategory);

        public static Category GetCategory(Document document, BuiltInCategory categoryId) => document.GetCategory(categoryId);

        public static Category GetCategory(Document document, ElementId categoryId) =>
            Enum.IsDefined(typeof(BuiltInCategory), (int)categoryId.Value) ? document.GetCategory((BuiltInCategory)(int)categoryId.Value) : null;
    }
}
