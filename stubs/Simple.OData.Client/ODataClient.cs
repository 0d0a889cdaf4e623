// Stand-in for the OData client library: the client; a query starts at one of the service's entity sets.
namespace Simple.OData.Client
{
    public class ODataClient
    {
        public ODataClient(ODataClientSettings settings)
        {
            Settings = settings;
        }

        public ODataClientSettings Settings { get; }

        public IBoundClient<T> For<T>(string collectionName) where T : class
        {
            return new BoundClient<T>(Settings, collectionName);
        }
    }
}
