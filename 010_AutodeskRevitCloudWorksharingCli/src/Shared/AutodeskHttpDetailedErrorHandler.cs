/*
 * Pipeline handler that runs the inner handlers and then turns failures into exceptions. A timeout
 * or HttpRequestException from the inner handlers is wrapped in ServerCommunicationException. A
 * success status or 304 Not Modified passes through. Any other status throws HttpResponseException
 * carrying only the status code.
 */
using Autodesk.Http;
using Autodesk.Http.Pipeline;
using DataStorageClient.Exceptions;
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Revit.CloudWorksharing.Clients.Shared
{
    public class AutodeskHttpDetailedErrorHandler : RestClientPipelineDelegatingHandler
    {
        public override async Task InvokeAsync(IRestClientContext context, CancellationToken cancellationToken)
        {
            try
            {
                await base.InvokeAsync(context, cancellationToken).ConfigureAwait(false);
            }
            catch (TimeoutException ex)
            {
                throw new ServerCommunicationException("Timeout communicating with model permissions service", ex);
            }
            catch (HttpRequestException ex)
            {
                throw new ServerCommunicationException("HttpRequestException communicating with model permissions service", ex);
            }

            var response = context.ResponseContext.Response;
            // 304 counts as success alongside 2xx, so a not-modified reply never throws.
            if (response.IsSuccessStatusCode || response.StatusCode == System.Net.HttpStatusCode.NotModified)
            {
                return;
            }

            if (!response.IsSuccessStatusCode)
            {
                throw new global::Autodesk.Http.HttpResponseException(response.StatusCode);
            }
        }
    }
}
