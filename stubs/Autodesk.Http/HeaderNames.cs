// Stand-in for the maker's REST client library: the names of the headers its requests carry.
namespace Autodesk.Http
{
    public static class HeaderNames
    {
        public const string XAdsCorrelationId = "x-ads-correlation-id";
        public const string UserAgent = "User-Agent";
        public const string XAdsRequestId = "x-ads-request-id";
        public const string XAdsContextUser = "x-ads-context-user";
        public const string XAdsContextTenant = "x-ads-context-tenant";
        public const string XAdsConsumerSource = "x-ads-consumer-source";
        public const string XAdsContextSession = "x-ads-context-session";
    }
}
