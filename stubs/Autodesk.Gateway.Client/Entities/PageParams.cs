// Stand-in for the cloud gateway's REST client library: which page of a paged listing to ask for.
using Autodesk.Extensions;

namespace Autodesk.Gateway.Client.Entities
{
    public struct PageParams
    {
        public int Number { get; set; }
        public int Limit { get; set; }

        public static Maybe<PageParams> CreateFirstPage(int limit) => new PageParams { Number = 0, Limit = limit };

        public PageParams Next() => new PageParams { Number = Number + 1, Limit = Limit };
    }
}
