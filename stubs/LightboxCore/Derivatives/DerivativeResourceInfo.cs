// Stand-in for the viewer core library: a file of a derivative to fetch, and where it lands locally.
namespace LightboxCore.Derivatives
{
    public class DerivativeResourceInfo
    {
        public string Urn { get; set; }
        public string LocalFileName { get; set; }
        public string ViewableName { get; set; }
    }
}
