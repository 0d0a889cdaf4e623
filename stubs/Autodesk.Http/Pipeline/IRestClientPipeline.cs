// Stand-in for the maker's REST client library: the handler pipeline as a pipeline modifier sees it.
namespace Autodesk.Http.Pipeline
{
    public interface IRestClientPipeline
    {
        void AddHandlerFirst(RestClientPipelineDelegatingHandler handler);

        void AddHandlerLast(RestClientPipelineDelegatingHandler handler);
    }
}
