// Stand-in for the maker's REST client library: a pipeline that sends requests, and its options.
namespace Autodesk.Http.Pipeline
{
    public interface IRestRequestClientPipeline : IRestClientPipeline
    {
        RestClientPipelineOptions Options { get; }
    }
}
