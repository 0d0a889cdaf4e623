// Stand-in for the viewer core library: the cloud environments its clients talk to.
namespace LightboxCore
{
    public enum ServiceEnvironment
    {
        Production,
        Staging,
        Development,
        DevelopmentLocal,
    }
}
