/*
 * Declares a token with its expiry value, an interface whose only member returns one token per
 * call, and a settings bag of endpoint, client credentials, scope and a logger that a provider
 * could be configured from.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.RevitExtractor.Data
{
    public class ForgeOAuth2Token
    {
        public string Token { get; set; }

        public int ExpiresIn { get; set; }
    }

    public interface IForgeOAuth2TokenProvider
    {
        ForgeOAuth2Token GetToken();
    }

    public class ForgeOAuth2TokenProviderOptions
    {
        public string BaseUrl { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string ClientSecretFallback { get; set; }
        public string Scope { get; set; }
        public ISplunkLogger SplunkLogger { get; set; }
    }
}
