// Stand-in for the maker's REST client library: a typed response and its status.
using System.Net;

namespace Autodesk.Http
{
    public interface IRestResponse
    {
        HttpStatusCode StatusCode { get; }
        bool IsSuccessStatusCode { get; }
    }
}
