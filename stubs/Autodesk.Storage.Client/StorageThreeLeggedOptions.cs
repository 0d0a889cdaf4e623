// Stand-in for the maker's object storage client library: the options of a storage client that acts for the signed-in
// user: where the storage service is and which headers go with each request, and the desktop's token for it.
using System;
using System.Threading.Tasks;
using Autodesk.Http;

namespace Autodesk.Storage.Client
{
    public class StorageThreeLeggedOptions
    {
        public RestClientOptions RestClientOptions { get; set; }

        /// <summary>Gives the signed-in user's access token for a call.</summary>
        public Func<IRestClientContext, Task<string>> DesktopTokenProvider { get; set; }

        /// <summary>Called when the service refused the token.</summary>
        public Action DesktopTokenInvalidate { get; set; }
    }
}
