// Stand-in for the maker's background-services library: the application's services, here only its context.
namespace Autodesk.Bcg
{
    public static class ApplicationServices
    {
        public static ApplicationContext Context { get; } = new ApplicationContext();
    }
}
