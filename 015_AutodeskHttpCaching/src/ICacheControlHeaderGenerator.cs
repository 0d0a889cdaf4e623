using System.Net.Http.Headers;

namespace Autodesk.Http.Caching
{
    /// <summary>
    /// Chooses the Cache-Control header for a response. Null means no header is chosen.
    /// </summary>
    public interface ICacheControlHeaderGenerator
    {
        CacheControlHeaderValue GenerateHeader(IRestClientContext context);
    }
}
