// Stand-in for the cloud gateway's REST client library: the data-management client's request.
using Autodesk.Extensions;
using Autodesk.Gateway.Client.Entities;
using Autodesk.Gateway.Client.Entities.Generic;
using JsonApiSerializer.JsonApi;

namespace Autodesk.Gateway.Client.Forge
{
    public class GetHubsRequest : GatewayRequest
    {
    }
}
