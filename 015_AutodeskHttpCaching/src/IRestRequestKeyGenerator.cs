namespace Autodesk.Http.Caching
{
    /// <summary>
    /// Makes the cache key of a request. A null or blank key means the request is not cached or
    /// coalesced.
    /// </summary>
    public interface IRestRequestKeyGenerator
    {
        string GenerateKey(IRestClientContext context);
    }
}
