// Stand-in for the maker's API gateway client library: the options of the notification client.
using Autodesk.Gateway.Client.Shared;

namespace Autodesk.Gateway.Client.Notification
{
    public class NotificationThreeLeggedOptions : ThreeLeggedOptions
    {
    }
}
