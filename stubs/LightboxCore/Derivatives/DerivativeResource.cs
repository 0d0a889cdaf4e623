// Stand-in for the viewer core library: a derivative item that is a file of the service (its urn).
namespace LightboxCore.Derivatives
{
    public class DerivativeResource : DerivativeItem
    {
        public string Urn { get; set; }
    }
}
