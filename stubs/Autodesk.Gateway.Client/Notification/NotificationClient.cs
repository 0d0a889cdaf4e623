// Stand-in for the maker's API gateway client library: the notification client, signed for the signed-in user.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Gateway.Client.Notification.Requests;
using Autodesk.Http;
using Microsoft.Extensions.Options;

namespace Autodesk.Gateway.Client.Notification
{
    public class NotificationClient : RestServiceClient, INotificationClient
    {
        public NotificationClient(IOptions<NotificationThreeLeggedOptions> options, IServiceProvider services, ThreeLeggedAuthorization<INotificationClient> authorization)
            : base(options.Value, services, authorization.Signer)
        {
        }

        public Task<GetChannelResponseV2> GetChannelV2Async(GetChannelRequestV2 request) =>
            SendAsync<GetChannelResponseV2>(HttpMethod.Get, $"notification/v2/projects/{request.ProjectGuid}/models/{request.ModelGuid}/channel", request, null, CancellationToken.None);

        public Task<GetChannelConfigurationResponse> GetChannelConfigurationAsync(GetChannelConfigurationRequest request) =>
            SendAsync<GetChannelConfigurationResponse>(HttpMethod.Get, "notification/v2/channel/configuration", request, null, CancellationToken.None);
    }
}
