// Stand-in for the maker's REST client library: the plainest response marshaller, the status and the body as text.
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Http
{
    public class StringResponseMarshaller : IMarshaller<HttpResponseMessage, IRestResponse>
    {
        public async Task<IRestResponse> MarshalAsync(IRestClientContext context, HttpResponseMessage input, CancellationToken ct)
        {
            return new RestResponse
            {
                StatusCode = input.StatusCode,
                Content = input.Content == null ? string.Empty : await input.Content.ReadAsStringAsync().ConfigureAwait(false),
            };
        }
    }
}
