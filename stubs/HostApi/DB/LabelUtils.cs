// Stand-in for the host's API: the user-visible labels of built-in enumerations.
using System.Text.RegularExpressions;

namespace Autodesk.Revit.DB
{
    public static class LabelUtils
    {
        /// <summary>A category's label: its name without the prefix, words split at capitals.</summary>
        public static string GetLabelFor(BuiltInCategory category)
        {
            if (!Category.IsBuiltInCategoryValid(category))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException($"{category} is not a valid category.");
            }
            return Regex.Replace(category.ToString().Replace("OST_", string.Empty), "(?<=[a-z])(?=[A-Z])", " ");
        }

        /// <summary>A section shape's label: its name, words split at capitals.</summary>
        public static string GetStructuralSectionShapeName(Autodesk.Revit.DB.Structure.StructuralSections.StructuralSectionShape shape) =>
            Regex.Replace(shape.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
    }
}
