// Stand-in for the maker's API gateway client library: the notification client.
using System.Threading.Tasks;
using Autodesk.Gateway.Client.Notification.Requests;

namespace Autodesk.Gateway.Client.Notification
{
    public interface INotificationClient
    {
        /// <summary>The real-time channel of a cloud model.</summary>
        Task<GetChannelResponseV2> GetChannelV2Async(GetChannelRequestV2 request);

        /// <summary>The settings of the real-time messaging service the channels are on.</summary>
        Task<GetChannelConfigurationResponse> GetChannelConfigurationAsync(GetChannelConfigurationRequest request);
    }
}
