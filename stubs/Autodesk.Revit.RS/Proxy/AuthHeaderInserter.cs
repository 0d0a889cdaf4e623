// Stand-in for the cloud model server's client-server library: puts the signed-in user's authorization and id token on every message that a proxy sends.
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy
{
    /// <summary>
    /// Added as an endpoint behavior, it registers itself as a client message inspector and, before
    /// each request, reuses or creates the request's HTTP property and sets the Authorization and
    /// x-id-token headers from the two static values, skipping either when empty.
    /// </summary>
    public class AuthHeaderInserter : IClientMessageInspector, IEndpointBehavior
    {
        public static string OAuthHeader { get; set; }

        public static string IdToken { get; set; }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            HttpRequestMessageProperty http;
            if (request.Properties.TryGetValue(HttpRequestMessageProperty.Name, out object property))
                http = (HttpRequestMessageProperty)property;
            else
                request.Properties.Add(HttpRequestMessageProperty.Name, http = new HttpRequestMessageProperty());
            if (!string.IsNullOrEmpty(OAuthHeader))
                http.Headers[HttpRequestHeader.Authorization] = OAuthHeader;
            if (!string.IsNullOrEmpty(IdToken))
                http.Headers["x-id-token"] = IdToken;
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) => clientRuntime.MessageInspectors.Add(this);

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
