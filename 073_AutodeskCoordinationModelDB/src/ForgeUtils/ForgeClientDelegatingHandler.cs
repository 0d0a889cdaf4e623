/*
 * HTTP pipeline handler that authorizes every outgoing request with a bearer token from
 * Authenticator, refreshing it first if needed, and passes the response back unchanged.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.CoordinationModelDB.ForgeUtils
{
    public class ForgeClientDelegatingHandler : DelegatingHandler
    {
        /// <summary>
        /// Because the header is set on every call, any Authorization header already on the request
        /// is replaced, and requests made after a token refresh carry the new token.
        /// </summary>
        protected override async System.Threading.Tasks.Task<HttpResponseMessage>
            SendAsync(System.Net.Http.HttpRequestMessage request,
                System.Threading.CancellationToken cancellationToken)
        {

            // Ensure the current token is valid.
            Authenticator.EnsureValidToken();

            // Set Authorization header, token may have changed. 
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Authenticator.GetToken());

            // Call the inner handler.
            HttpResponseMessage response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

            return response;
        }
    }
}
