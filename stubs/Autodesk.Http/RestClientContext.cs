// Stand-in for the maker's REST client library: the context of one REST call.
namespace Autodesk.Http
{
    public class RestClientContext : IRestClientContext
    {
        public RestClientRequestContext RequestContext { get; set; } = new RestClientRequestContext();
        public RestClientResponseContext ResponseContext { get; set; } = new RestClientResponseContext();
        public RestClientRuntimeContext RuntimeContext { get; set; } = new RestClientRuntimeContext();
    }
}
