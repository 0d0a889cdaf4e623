/*
 * Static helpers for reference data. One reads a GUID from a dictionary entry and returns
 * Guid.Empty when the entry is absent or unparsable. The other returns the last slash-separated
 * segment of a path.
 */
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement.Link
{
    class A360ResourceServerUtil
    {
        public static Guid ExtractGuid(IDictionary<string, string> refInfo, string key)
        {
            String refInfoValue;
            if (!refInfo.TryGetValue(key, out refInfoValue))
            {
                return Guid.Empty;
            }
            Guid res;
            if (!Guid.TryParse(refInfoValue, out res))
            {
                return Guid.Empty;
            }
            return res;
        }

        public static String GetProjectNameFromPath(String path)
        {
            // Split returns at least one element, so "a/b/" gives "" and "abc" gives "abc".
            String[] path_elements = path.Split('/');

            if (path_elements.Length > 0)
            {
                return path_elements[path_elements.Length - 1];
            }

            throw new System.ArgumentException();
        }
    }
}
