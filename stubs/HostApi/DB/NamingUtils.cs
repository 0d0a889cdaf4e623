// Stand-in for the host's API: how the host orders names: case ignored, and runs of digits by their number ("Beam 2" before "Beam 10").
using System;
using System.Text.RegularExpressions;

namespace Autodesk.Revit.DB
{
    public static class NamingUtils
    {
        /// <summary>Whether a name can be given to an element: not empty, and none of the characters the host keeps for itself.</summary>
        public static bool IsValidName(string name) => !string.IsNullOrEmpty(name) && name.IndexOfAny(@"\:{}[]|;<>?`~".ToCharArray()) < 0;

        public static int CompareNames(string nameA, string nameB)
        {
            var a = Regex.Split(nameA ?? string.Empty, "([0-9]+)");
            var b = Regex.Split(nameB ?? string.Empty, "([0-9]+)");
            for (var i = 0; i < Math.Min(a.Length, b.Length); i++)
            {
                // Split pieces alternate text, number, text: the odd ones are the numbers.
                var order = i % 2 == 1
                    ? a[i].TrimStart('0').Length != b[i].TrimStart('0').Length
                        ? a[i].TrimStart('0').Length.CompareTo(b[i].TrimStart('0').Length)
                        : string.CompareOrdinal(a[i].TrimStart('0'), b[i].TrimStart('0'))
                    : string.Compare(a[i], b[i], StringComparison.OrdinalIgnoreCase);
                if (order != 0)
                {
                    return Math.Sign(order);
                }
            }
            return a.Length.CompareTo(b.Length);
        }
    }
}
