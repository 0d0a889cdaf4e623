/*
 * Builds service requests from plain arguments (region, GUIDs, a project) and hands them to a
 * ManagementClientInterface, after first making sure a signed-in user session exists. Every public
 * service call starts with throwRandomException, which in debug mode may throw a simulated
 * authentication, HTTP or server error. It then calls CheckAndEnforceLogin, which runs that check
 * again before fetching the session user. GetEntitlementsAsync instead sends the session user id
 * as the request id, using the configured default region. The application reference is used only
 * to journal simulated failures.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.CloudConfiguration;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Extensions;
using Autodesk.Http;
using Autodesk.Management.Client;
using Autodesk.Management.Client.Entities.Projects;
using Autodesk.Management.Client.Entities.Users;
using Autodesk.C4R.Model.Client;
using Autodesk.C4R.Model.Client.DataContracts;
using Autodesk.Gateway.Client;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Collaborate;
using Autodesk.Revit.DB.ExceptionHelper;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement.ManagementClientWrappers
{
    public class ManagementClientWrapper : IRcmEntitlementAccessor
    {
        public ManagementClientWrapper(ControlledApplication application, ICloudConfigurationProvider cloudConfigurationProvider, ICloudWorksharingClientProvider<IManagementClient> managementClientProvider, ICloudWorksharingClientProvider<IModelsDataClient> modelsDataClientProvider)
        {
            _application = application;
            _cloudConfigurationProvider = cloudConfigurationProvider;

            _managementClientInterface = new ManagementClientInterface(managementClientProvider, modelsDataClientProvider);
        }

        /// <summary>
        /// Does nothing unless the debug setting for random management-client exceptions is on.
        /// Random.Next(1, 100) returns 1 to 99, so 15 of those 99 values, about 15%, trigger an
        /// exception. The journal comment is written before the throw.
        /// </summary>
        public void throwRandomException()
        {
            if (DebugModeInterface.getManagementClientRandomExceptions())
            {
                if (rnd.Next(1, 100) <= 15)
                {
                    _application.WriteJournalComment("ManagementClientWrapper::throwRandomException", true);
                    // A second random draw picks which simulated failure to throw.
                    int why = rnd.Next(1, 5);

                    switch (why)
                    {
                        case 1:
                            throw new DataStorageClient.Exceptions.UnauthenticatedClientUserException();
                        case 2:
                            throw new HttpResponseException(HttpStatusCode.Unauthorized);
                        case 3:
                            throw new HttpResponseException(HttpStatusCode.Forbidden);
                        case 4:
                            throw new DataStorageClient.Exceptions.ServerCommunicationException();
                        case 5: //fall through
                        default:
                            throw new HttpResponseException(HttpStatusCode.ServiceUnavailable);
                    }
                }
            }
        }

        /// <summary>
        /// message is always replaced with the exception's message. statusCode changes only for an
        /// HttpResponseException and otherwise keeps the caller's value; a Forbidden response, for
        /// example, gives 403.
        /// </summary>
        public void getRequestStatusExceptionInformation(System.Exception exception, ref string message, ref int statusCode)
        {
            message = exception.Message;

            // Determine the exception type and take action accordingly.
            if (exception is HttpResponseException)
            {
                HttpResponseException httpResponseException = (HttpResponseException)exception;

                // status code from HTTP.
                statusCode = (int)httpResponseException.Response.StatusCode;
            }
        }

        /// <summary>
        /// Helper method to fetch login information (username and uuid).
        /// </summary>
        /// <param name="ssoUserId">String to store user SSO on return.</param>
        private static void getSessionUserId(ref string ssoUserId)
        {
            // The helper exists only for the login call and is disposed by the using block. It
            // pairs a native exception key with an UnauthenticatedClientUserException.
            using (NativeExceptionHelper exceptionHelper = new NativeExceptionHelper(new KeyValuePair<string, Exception>("RevitServerUnauthenticatedUserNativeException",
                                                                                                                         new DataStorageClient.Exceptions.UnauthenticatedClientUserException())))
            {
                // Retrieve the current credentials. If none are found we ask the user to explicitly login
                // before continuing.
                ManageSSO.logIntoA360(ref ssoUserId, exceptionHelper);
            }
        }

        /// <summary>
        /// Throws before any network request if the simulated failure or the login step fails.
        /// </summary>
        public async Task<IEnumerable<IProject>> GetProjectsAsync( string region)
        {
            throwRandomException();

            // Session ID also needed.
            CheckAndEnforceLogin();

            GetAllProjectsRequest request = new GetAllProjectsRequest();

            return await _managementClientInterface.GetProjectsAsync(request, region).ConfigureAwait(false);
        }

        public async Task<IEnumerable<IModel>> GetModelsAsync( string region, Guid projectGuid)
        {
            throwRandomException();

            // Session ID also needed.
            CheckAndEnforceLogin();

            GetAllModelsRequest request = new GetAllModelsRequest();
            // The project id goes out as a string here, while GetModelRequest below takes the
            // GUIDs directly.
            request.ProjectId = projectGuid.ToString();

            return await _managementClientInterface.GetModelsAsync(request, region).ConfigureAwait(false);
        }

        public async Task<IModel> GetModelAsync( string region, Guid projectGuid, Guid modelGuid)
        {
            throwRandomException();

            // Session ID also needed.
            CheckAndEnforceLogin();

            GetModelRequest request = new GetModelRequest();
            request.ProjectId = projectGuid;
            request.ModelId = modelGuid;

            return await _managementClientInterface.GetModelAsync(request, region).ConfigureAwait(false);
        }

        public async Task<IProject> GetProjectAsync( string region, Guid projectGuid)
        {
            throwRandomException();

            // Session ID also needed.
            CheckAndEnforceLogin();

            GetProjectRequest request = new GetProjectRequest();
            request.Id = projectGuid;

            return await _managementClientInterface.GetProjectAsync(request, region).ConfigureAwait(false);
        }

        public async Task<IProject> AddProjectAsync( string region, IProject project)
        {
            throwRandomException();

            // Session ID also needed.
            CheckAndEnforceLogin();

            CreateProjectRequest request = new CreateProjectRequest();
            // Uses the static mapper's IProject-to-Project map; the interface then overwrites the
            // mapped Version with its static value.
            request.Project = ManagementClientInterface.Mapper.Map<Project>(project);

            return await _managementClientInterface.AddProjectAsync(request, region).ConfigureAwait(false);
        }

        public async Task<Entitlements> GetEntitlementsAsync()
        {
            throwRandomException();

            // Session ID also needed.
            string userId = string.Empty;
            // Unlike the other methods, this one keeps the user id and sends it as
            // GetUserRequest.Id.
            getSessionUserId(ref userId);

            GetUserRequest request = new GetUserRequest();
            request.Id = userId;

            // The region comes from cloud configuration, not from the caller.
            return await _managementClientInterface.GetEntitlementsAsync(request, _cloudConfigurationProvider.DefaultRegion).ConfigureAwait(false);
        }

        /// <summary>
        /// The user id fetched here is discarded; the call matters only for its login side effect
        /// and any exception it raises. Each request method calls this after its own
        /// throwRandomException, so in debug mode every request gets two chances of a simulated
        /// failure.
        /// </summary>
        public void CheckAndEnforceLogin()
        {
            throwRandomException();

            // Session ID also needed.
            var currentUsername = string.Empty;
            getSessionUserId(ref currentUsername);
        }

        /// <summary>
        /// A single Random shared by all wrapper instances.
        /// </summary>
        private static Random rnd = new Random();
        private readonly ControlledApplication _application;
        private readonly ManagementClientInterface _managementClientInterface;
        private readonly ICloudConfigurationProvider _cloudConfigurationProvider;
    }
}
