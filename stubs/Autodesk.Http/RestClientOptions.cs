// Stand-in for the maker's REST client library: where a client sends its requests, how it signs them and what
// each of its pipelines is given (a modifier runs once for every pipeline the client builds), the headers that every
// request carries and how long a call may take.
using System;
using System.Collections.Generic;
using Autodesk.Http.Pipeline;

namespace Autodesk.Http
{
    public class RestClientOptions
    {
        public UriFragment Host { get; set; }
        public AuthorizationOptions Authorization { get; set; }
        public List<Action<IRestClientPipeline, IServiceProvider>> PipelineModifiers { get; set; }
        public Dictionary<string, string> DefaultHeaders { get; set; } = new Dictionary<string, string>();
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(100);
    }
}
