// Stand-in for the maker's REST client library: signs the requests of a client (as an authorization header, a payload or a custom value).
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Extensions;

namespace Autodesk.Http
{
    public interface IRestRequestSigner
    {
        Task<Maybe<AuthenticationHeaderValue>> SignAsHeader(IRestClientContext context, CancellationToken cancellationToken);

        Task<Maybe<string>> SignAsPayload(IRestClientContext context, CancellationToken cancellationToken);

        Task<Maybe<T>> SignAsCustom<T>(IRestClientContext context, CancellationToken cancellationToken) where T : class;

        void InvalidateSigning(IRestClientContext context);
    }
}
