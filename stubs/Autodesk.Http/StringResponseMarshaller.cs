// Stand-in for the maker's REST client library: the plainest response marshaller, the body as text.
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Http
{
    public class StringResponseMarshaller : IMarshaller<HttpResponseMessage, object>
    {
        public async Task<object> MarshalAsync(IRestClientContext context, HttpResponseMessage input, CancellationToken ct)
        {
            return input.Content == null ? string.Empty : await input.Content.ReadAsStringAsync().ConfigureAwait(false);
        }
    }
}
