// Stand-in for the maker's plant cloud client libraries: the options of the notification client that acts for the
// signed-in user: where the service is, which headers go with each request, and the desktop's token for it.
using System;
using System.Threading.Tasks;
using Autodesk.Http;

namespace Autodesk.Plant.Notification.Client
{
    public class PlantNotificationThreeLoggedOptions
    {
        public RestClientOptions RestClientOptions { get; set; }

        public Func<IRestClientContext, Task<string>> DesktopTokenProvider { get; set; }

        public Action DesktopTokenInvalidate { get; set; }
    }
}
