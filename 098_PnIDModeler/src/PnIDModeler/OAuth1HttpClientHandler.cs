/*
 * An HttpClientHandler that, before every send, takes the "scheme token" string from
 * AdWebServices.CreateSignature and sets it as the request's Authorization header.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace PnIDModeler
{
    public class OAuth1HttpClientHandler : HttpClientHandler
    {
        private static char[] _Space = new char[] { ' ' };
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            string signature = AdWebServices.CreateSignature(request.RequestUri.ToString());
            // The split happens at the first space only: "Bearer abc" gives the scheme "Bearer"
            // and the parameter "abc".
            var tokens = signature.Split(_Space, 2);
            request.Headers.Authorization = new AuthenticationHeaderValue(tokens[0], tokens[1]);

            return base.SendAsync(request, cancellationToken);
        }
    }
}
