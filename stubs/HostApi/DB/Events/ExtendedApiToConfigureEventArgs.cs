// Stand-in for the host's API: raised once the add-ins have started, for them to register the services of the extended API.
using Microsoft.Extensions.DependencyInjection;

namespace Autodesk.Revit.DB.Events
{
    public class ExtendedApiToConfigureEventArgs : RevitAPIEventArgs
    {
        public ExtendedApiToConfigureEventArgs(IServiceCollection services) { Services = services; }

        public IServiceCollection Services { get; }
    }
}
