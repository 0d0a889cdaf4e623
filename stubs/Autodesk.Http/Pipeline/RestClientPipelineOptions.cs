// Stand-in for the maker's REST client library: the options of a pipeline.
namespace Autodesk.Http.Pipeline
{
    public class RestClientPipelineOptions
    {
        /// <summary>When set, the pipeline yields the calling thread before it runs the handlers.</summary>
        public bool YieldPerHandler { get; set; } = true;
    }
}
