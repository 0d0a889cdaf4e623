/*
 * Pipeline handler that runs the inner handlers and then converts failures into typed exceptions.
 * Timeouts and HttpRequestException become ServerCommunicationException, and a success status or
 * 304 returns normally. For a ModelRestResponse, the status code and the service's error code
 * together pick an exception type from ErrorMap, which is created by reflection with a message.
 * Other responses fall back to HttpResponseException, except that a 404 on GetModelResponse means
 * a missing model.
 */
using Autodesk.Http;
using Autodesk.Http.Pipeline;

using DataStorageClient.Exceptions;

using Autodesk.C4R.Model.Client;
using Autodesk.C4R.Model.Client.DataContracts;

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Revit.CloudWorksharing.Clients.Shared
{
    /// <summary>
    /// Convert more detailed error responses to exceptions, 
    /// provide a generic exception when an unexpected error code is returned.
    /// </summary>
    public class DetailedErrorHandler : RestClientPipelineDelegatingHandler
    {
        // Dictionary keys are response code (and possibly error code)
        private static readonly IDictionary<(HttpStatusCode, string), Type> ErrorMap = new Dictionary<(HttpStatusCode, string), Type>()
        {
            // A null error code matches only a body whose Code is null. Lookup is exact, with no
            // fallback from a specific code to the null entry, so (BadRequest, "SomeOtherCode")
            // matches nothing.
            [(HttpStatusCode.BadRequest, null)] = typeof(CentralModelException),
            [(HttpStatusCode.BadRequest, "EditingPermissionInvalid")] = typeof(CentralModelException),
            [(HttpStatusCode.BadRequest, "EditingPermissionForbidden")] = typeof(CentralModelException),
            [(HttpStatusCode.Unauthorized, null)] = typeof(ServerUnauthenticatedUserException),
            [(HttpStatusCode.Forbidden, null)] = typeof(ServerUnauthorizedResourceException),
            [(HttpStatusCode.Forbidden, "ModelDataAccessTokenExpired")] = typeof(CentralModelDataAccessTokenExpiredException),
            [(HttpStatusCode.Forbidden, "ModelDataAccessTokenInvalid")] = typeof(CentralModelDataAccessTokenInvalidException),
            [(HttpStatusCode.NotFound, "ModelMissing")] = typeof(CentralModelMissingException),
            [(HttpStatusCode.NotFound, "EditingPermissionNotFound")] = typeof(EditingPermissionNotFoundException),
            [(HttpStatusCode.Conflict, "ModelAlreadyExists")] = typeof(CentralModelAlreadyExistsException),
            [(HttpStatusCode.Conflict, "ModelHasNewVersion")] = typeof(CentralModelHasNewVersionException),
            [(HttpStatusCode.Conflict, "ModelIncompatibleRollback")] = typeof(CentralModelIncompatibleRollbackException),
            [(HttpStatusCode.Conflict, "ModelIncompatibleRelinquish")] = typeof(CentralModelIncompatibleRelinquishException),
            [(HttpStatusCode.Conflict, "ModelIncompatibleSTCWithoutSave")] = typeof(CentralModelIncompatibleSTCWithoutSaveException),
            [(HttpStatusCode.Conflict, "ModelAccessContention")] = typeof(CentralModelAccessContentionException),
            [(HttpStatusCode.Conflict, "ModelVersionArchived")] = typeof(CentralModelVersionArchivedException),
            [(HttpStatusCode.Conflict, "ModelNameBreaksConvention")] = typeof(ModelNameBreaksConventionException),
            [(HttpStatusCode.RequestEntityTooLarge, "CheckoutElementsRequestTooLarge")] = typeof(CheckoutElementsRequestTooLargeException),
            [((HttpStatusCode)429, null)] = typeof(global::DataStorageClient.Exceptions.ServiceException), // 429 Too Many Requests has no name in .NET Framework
            [(HttpStatusCode.InternalServerError, null)] = typeof(global::DataStorageClient.Exceptions.ServiceException)
        };

        public override async Task InvokeAsync(IRestClientContext context, CancellationToken cancellationToken)
        {
            try
            {
                await base.InvokeAsync(context, cancellationToken).ConfigureAwait(false);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new ServerCommunicationException("Timeout communicating with model permissions service", timeoutEx);
            }
            catch (HttpRequestException httpEx)
            {
                throw new ServerCommunicationException("HttpRequestException communicating with model permissions service", httpEx);
            }

            var response = context.ResponseContext.Response;
            // 304 Not Modified is treated as success alongside 2xx.
            if (response.IsSuccessStatusCode || response.StatusCode == System.Net.HttpStatusCode.NotModified)
            {
                return;
            }

            // There is a failure
            var modelResponse = response as ModelRestResponse;
            Exception ex;
            if (modelResponse != null)
            {
                // Example: a 409 whose body Code is "ModelAccessContention" gives the key
                // (Conflict, "ModelAccessContention"), which maps to
                // CentralModelAccessContentionException.
                var key = (modelResponse.StatusCode, modelResponse.Code);
                if (ErrorMap.TryGetValue(key, out var exceptionType))
                {
                    string message = $"{key}: {modelResponse.Message}";
                    // Each mapped type needs a public constructor taking one string, or
                    // CreateInstance throws MissingMethodException in place of the mapped
                    // exception. The message starts with the formatted tuple, such as "(Conflict,
                    // ModelHasNewVersion): ", followed by the service's message.
                    ex = Activator.CreateInstance(exceptionType, message) as Exception;
                }
                else
                {
                    // Unmapped combinations produce a plain Exception naming the key. For example,
                    // a 502 with a null Code gives "Undefined error codes (BadGateway, )".
                    ex = new Exception($"Undefined error codes {key}");
                }
            }
            else if (response.StatusCode == HttpStatusCode.NotFound)
            {
                // Only a 404 on a GetModelResponse becomes CentralModelMissingException. Any other
                // non-model 404 is raised with status Forbidden rather than NotFound.
                if (response is GetModelResponse)
                {
                    ex = new CentralModelMissingException();
                }
                else
                {
                    ex = new global::Autodesk.Http.HttpResponseException(HttpStatusCode.Forbidden, "Unknown response " + response.GetType().Name);
                }
            }
            else
            {
                // Other non-model failures keep their own status code and name the response type
                // in the message.
                ex = new global::Autodesk.Http.HttpResponseException(response.StatusCode, "Unknown response " + response.GetType().Name);
            }
            throw ex;
        }
    }
}
