// Stand-in for the maker's REST client library: the scheme, host, port and path of a service's address.
namespace Autodesk.Http
{
    public class UriFragment
    {
        public string Scheme { get; set; }
        public string Host { get; set; }
        public int? Port { get; set; }
        public string Path { get; set; }
    }
}
