// Stand-in for the host's UI framework services: the search box's matching of names against typed text (case-insensitive).
using System;
using System.Collections.Generic;

namespace UIFrameworkServices
{
    public static class TypeMatcher
    {
        /// <summary>Whether one of the fields holds the text; an empty text matches everything.</summary>
        public static bool Match(IEnumerable<string> fields, string text)
        {
            if (string.IsNullOrEmpty(text))
                return true;
            foreach (string field in fields)
            {
                if (field != null && field.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                    return true;
            }
            return false;
        }

        /// <summary>Each place where the name holds the keyword, left to right, without overlaps.</summary>
        public static IList<MatchItem> ComputeHighlightItems(string name, string keyword)
        {
            List<MatchItem> items = new List<MatchItem>();
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(keyword))
                return items;
            int start = name.IndexOf(keyword, StringComparison.OrdinalIgnoreCase);
            while (start >= 0)
            {
                items.Add(new MatchItem(start, keyword.Length));
                start = name.IndexOf(keyword, start + keyword.Length, StringComparison.OrdinalIgnoreCase);
            }
            return items;
        }
    }
}
