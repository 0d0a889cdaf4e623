// Stand-in for the host's API: what loading or unloading a link ended with, and the results of its nested parts by name.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class LinkLoadResult
    {
        public LinkLoadResultType LoadResult { get; set; }

        /// <summary>Stand-in plumbing: the nested parts' results.</summary>
        public IDictionary<string, LinkLoadResult> NestedResults { get; } = new Dictionary<string, LinkLoadResult>();

        public IDictionary<string, LinkLoadResult> GetNestedLinkLoadResults() => new Dictionary<string, LinkLoadResult>(NestedResults);
    }
}
