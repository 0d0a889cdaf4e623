// Stand-in for the host's API: the user-visible labels of built-in enumerations.
using System.Text.RegularExpressions;

namespace Autodesk.Revit.DB
{
    public static class LabelUtils
    {
        /// <summary>A category's label: its name without the prefix, words split at capitals.</summary>
        /// <summary>A unit symbol's text, as the host shows it.</summary>
        public static string GetLabelForSymbol(ForgeTypeId symbolTypeId) => symbolTypeId.TypeId.StartsWith("symbol:") ? symbolTypeId.TypeId.Substring(7) : symbolTypeId.TypeId;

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
