// Stand-in for the maker's REST client library: the context of one REST call as it passes the pipeline.
namespace Autodesk.Http
{
    public interface IRestClientContext
    {
        RestClientRequestContext RequestContext { get; }
        RestClientResponseContext ResponseContext { get; }
        RestClientRuntimeContext RuntimeContext { get; }
    }
}
