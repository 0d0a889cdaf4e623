// Stand-in for the coordination-model change library: the answer to a query for the changes between two versions of a
// model: how the query ended, and the changes when there are any.
using Autodesk.CoordinationModelDB;

namespace Autodesk.LightboxDB
{
    public class ChangeQueryResponse
    {
        public QueryResult Result { get; set; }
        public ChangesBetweenVersions ChangesBetweenVersions { get; set; }
    }
}
