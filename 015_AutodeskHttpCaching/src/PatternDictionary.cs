/*
 * Treats each key as a regular expression and returns the values whose patterns match an input.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.Extensions;

namespace Autodesk.Http.Caching
{
    public class PatternDictionary<T> : Dictionary<string, T>, IPatternDictionary<T>
    {
        public T FindMatch(string input)
        {
            return FindMatches(input).FirstOrDefault();
        }

        /// <summary>
        /// Patterns are unanchored, so a match anywhere in the input counts. Results are lazy and
        /// follow the dictionary's key order; FindMatch returns default when nothing matches.
        /// </summary>
        public IEnumerable<T> FindMatches(string input)
        {
            Check.IsNotNullOrWhitespace(input, nameof(input));
            return from pattern in Keys
                   where Regex.IsMatch(input, pattern)
                   select this[pattern];
        }
    }
}
