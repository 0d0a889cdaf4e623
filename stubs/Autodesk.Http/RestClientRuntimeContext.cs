// Stand-in for the maker's REST client library: what the client knows of its caller.
using System;

namespace Autodesk.Http
{
    public class RestClientRuntimeContext
    {
        /// <summary>The type of the client that made the call.</summary>
        public Type CallingType { get; set; }
    }
}
