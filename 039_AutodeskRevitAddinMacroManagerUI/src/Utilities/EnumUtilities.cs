/*
 * Turns enum values into display text. Description prefers a value's DescriptionAttribute.
 * GetAllValuesAndDescriptions pairs each value of an enum type with that text in ValueDescription
 * objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Autodesk.Revit.Addin.MacroManagerUI.Utilities
{
    public class ValueDescription
    {
        public object Value { get; set; }
        public object Description { get; set; }
    }

    internal static class EnumUtilities
    {
        public static string Description(this Enum value)
        {
            var attributes = value.GetType().GetField(value.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes.Any())
                return (attributes.First() as DescriptionAttribute).Description;

            // Without the attribute, the name is title-cased in the current culture. For example,
            // RUN_NOW becomes "run now", then "Run Now".
            System.Globalization.TextInfo ti = System.Globalization.CultureInfo.CurrentCulture.TextInfo;
            return ti.ToTitleCase(ti.ToLower(value.ToString().Replace("_", " ")));
        }

        public static IEnumerable<ValueDescription> GetAllValuesAndDescriptions(Type t)
        {
            if (!t.IsEnum)
                throw new ArgumentException($"t must be an enum type");

            // Non-enum types are rejected above. ToList materializes the result, so Description
            // runs once per value rather than on each enumeration.
            return Enum.GetValues(t).Cast<Enum>().Select((e) => new ValueDescription() { Value = e, Description = e.Description() }).ToList();
        }
    }
}
