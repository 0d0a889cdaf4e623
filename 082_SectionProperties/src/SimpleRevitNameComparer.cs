/*
 * Orders names with Revit's NamingUtils.CompareNames; BrowserNode uses it to sort nodes.
 */
using System.Collections.Generic;

namespace SectionProperties
{
    public class SimpleRevitNameComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            return Autodesk.Revit.DB.NamingUtils.CompareNames(x, y);
        }
    }
}
