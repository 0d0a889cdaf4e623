using System.Collections.Generic;

namespace Autodesk.Http.Caching
{
    /// <summary>
    /// Values keyed by regex patterns, looked up by the input they match.
    /// </summary>
    public interface IPatternDictionary<T>
    {
        T FindMatch(string input);
        IEnumerable<T> FindMatches(string input);
    }
}
