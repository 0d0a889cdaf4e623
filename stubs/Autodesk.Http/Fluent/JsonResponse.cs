// Stand-in for the maker's REST client library: a response whose JSON body is read into a typed body, with the answer's headers.
using System.Collections.Generic;

namespace Autodesk.Http.Fluent
{
    public class JsonResponse<T> : RestResponse, IJsonResponse
    {
        public T Body { get; set; }

        public IDictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>Stand-in plumbing: a response that takes the JSON body as its Body and the answer's headers.</summary>
    public interface IJsonResponse
    {
    }
}
