/*
 * Exercises the cloud worksharing client add-in against a configuration server and a model server
 * running on this machine. The constructor serves a configuration whose first region sends
 * modelPermissions calls to the local model server, starts that server from the example model
 * data, opens a host session, registers the test retrier, loads the configuration manifest and the
 * clients add-in, and signs in. Tests drive clients through session command strings, which return
 * JSON or a "failed: ..." line, or by resolving services directly. They then check the server's
 * stored data and the journal. Sign-in flags, SSO values and debug modes are static, so Dispose
 * resets them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.C4R.Model.Client;
using Autodesk.C4R.Model.Client.DataContracts;
using Autodesk.C4R.Versioning.Client;
using Autodesk.Http;
using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.CloudWorksharing.Clients.Gateway;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.DB.Collaborate;
using CloudConfigService;
using CloudModelService;
using DataStorageClient.Exceptions;
using Host;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Part 010 through the start, with the configuration service (part 074) and the cloud model service on this machine.</summary>
    [Collection("CloudConfiguration")]
    public class CloudWorksharingClientsTests : IDisposable
    {
        /// <summary>
        /// Every request built here addresses this project and model; Stored reads the first model
        /// of the served data, which the assertions treat as this one.
        /// </summary>
        private const string Project = "6f1c2a10-0000-4000-8000-000000000001";
        private const string Model = "9b7d3e20-0000-4000-8000-000000000002";
        /// <summary>
        /// Command prefix for session runs: the provider's US client, then the method name, a colon
        /// and the request JSON.
        /// </summary>
        private const string Permissions = "ICloudWorksharingClientProvider<IModelPermissionClient>.GetClient(US).";
        /// <summary>
        /// The constructor points the modelPermissions endpoint at this address, and Start runs the
        /// model server on it.
        /// </summary>
        private static readonly Uri ModelService = new Uri("http://localhost:48088/");

        private readonly StringWriter m_output = new StringWriter();
        private readonly ConfigServer m_config;
        private ModelServer m_models;
        private HostSession m_session;
        /// <summary>
        /// One retrier serves the whole test, and its Attempts counter adds up across calls, so
        /// later assertions read running totals.
        /// </summary>
        private readonly TestRetrier m_retrier = new TestRetrier();

        public CloudWorksharingClientsTests()
        {
            var config = CloudConfigurationTests.Config();
            // Only the first region's modelPermissions endpoint is redirected; the other endpoints
            // keep the values of the shared configuration.
            config["rcm"]["regions"][0]["endpoints"]["modelPermissions"] = new JObject { ["scheme"] = ModelService.Scheme, ["host"] = ModelService.Host, ["port"] = ModelService.Port };
            m_config = CloudConfigurationTests.Serve(config);
            // xUnit does not call Dispose when a constructor throws, so a failed start releases
            // the config server and whatever else was already started before rethrowing.
            try
            {
                Start();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        private void Start()
        {
            // The model data is read from the examples folder beside the add-ins folder; m_models
            // keeps it as a live JObject that requests change.
            m_models = new ModelServer(JObject.Parse(File.ReadAllText(Path.Combine(HostSession.AddInsFolder, "..", "examples", "cloudmodels.json"))), ModelService);
            m_models.Start();
            m_session = new HostSession(m_output);
            // Part 026 registers the access retrier that the model clients need; it is not built yet, so the test stands in for it.
            m_session.Application.ExtendedApiToConfigure += (sender, args) => args.Services.AddSingleton<IModelAccessRetrier>(m_retrier);
            // The filter keeps just the configuration manifest and the clients add-in, matched by
            // file name without extension.
            m_session.LoadAddIns(HostSession.AddInsFolder, m => new[] { CloudConfigurationTests.Manifest, "Autodesk.Revit.CloudWorksharing.Clients" }.Contains(Path.GetFileNameWithoutExtension(m.File)));
            // Tests start signed in; the signed-out test turns this off itself.
            SignIn(true);
        }

        public void Dispose()
        {
            // A user name left by the signed-out test would let the sign-in dialog sign someone in
            // during later tests, so it is cleared first.
            AdWebServicesBaseUI.User = string.Empty;
            SignIn(false);
            // Debug modes are static; the verbose journaling test adds one that would otherwise
            // leak into other tests.
            Application.DebugModes.Clear();
            // Null-conditional because Start may have thrown before these were assigned, while
            // m_config is set before Start runs.
            m_session?.Dispose();
            m_models?.Dispose();
            m_config.Dispose();
        }

        /// <summary>
        /// Only the LoggedIn flag follows the argument; the user id and token are set either way,
        /// so a signed-out call still has them at hand.
        /// </summary>
        private static void SignIn(bool signedIn)
        {
            AdWebServicesBase.GetInstance().LoggedIn = signedIn;
            ManageSSO.UserId = "user-1";
            ManageSSO.AccessToken = "token-1";
        }

        /// <summary>
        /// The JSON has exactly one closing brace, so a caller's Replace("}", ",\"Users\":[2]}")
        /// inserts a Users array holding id 2 just before it.
        /// </summary>
        private static string ModelRequest(string model = Model) => $"{{\"ProjectGuid\":\"{Project}\",\"ModelGuid\":\"{model}\"}},";

        private T Service<T>() => m_session.Application.GetExtendedApiService<T>();

        /// <summary>
        /// Reads the server's first stored model on every access, so assertions see what earlier
        /// requests changed.
        /// </summary>
        private JObject Stored => (JObject)m_models.Models["models"][0];

        [Fact]
        public void ProviderMakesOneClientPerRegionAtTheConfiguredEndpoint()
        {
            // US resolves to the endpoint from the served configuration and EMEA to its own host,
            // so the region picks the base address.
            Assert.Equal("{\"BaseAddress\":\"http://localhost:48086/\"}", m_session.Run("ICloudWorksharingClientProvider<IVersioningClient>.GetClient:US"));
            Assert.Equal("{\"BaseAddress\":\"https://versions.eu.example/\"}", m_session.Run("ICloudWorksharingClientProvider<IVersioningClient>.GetClient:EMEA"));
            var provider = Service<ICloudWorksharingClientProvider<IVersioningClient>>();
            // The provider caches one client per region. The same region returns the same
            // instance, and another region returns a different one.
            Assert.Same(provider.GetClient("US"), provider.GetClient("US"));
            Assert.NotSame(provider.GetClient("US"), provider.GetClient("EMEA"));
            // The journal line names the implementation the add-in registered for the permission
            // client provider.
            Assert.Contains("extended API: registers ICloudWorksharingClientProvider<IModelPermissionClient> as ModelPermissionsClientProvider", m_output.ToString());
        }

        [Fact]
        public void ModelClientCallsTheServiceThroughItsPipelineAndJournalsIt()
        {
            // The response carries both stored users, an empty header set and status 200.
            Assert.Equal("{\"Users\":[{\"UserId\":1,\"UserName\":\"ana\"},{\"UserId\":2,\"UserName\":\"ben\"}],\"Headers\":{},\"Code\":null,\"Message\":null,\"StatusCode\":200,\"IsSuccessStatusCode\":true,\"Content\":null}",
                m_session.Run(Permissions + "GetUsersWithPermissionsAsync:" + ModelRequest()));
            // Relinquishing user 2 returns null. The stored data starts with owned elements 301 to
            // 303, as the contention test reads them, and afterwards only one user and element 301
            // are left.
            Assert.Equal("null", m_session.Run(Permissions + "RelinquishUsersAsync:" + ModelRequest().Replace("}", ",\"Users\":[2]}")));
            Assert.Equal(new[] { "ana" }, Stored["users"].Select(u => (string)u["userName"]));
            Assert.Equal(new[] { 301L }, Stored["ownedElements"].Select(e => (long)e["elementId"]));
            // The journal records the full request URL built from the endpoint, project and model,
            // followed by the response code.
            Assert.Contains($"\"RequestUrl\":\"{ModelService}projects/{Project}/models/{Model}/permissions/users\",\"ResponseCode\":200", m_output.ToString());
        }

        [Fact]
        public void RequestsCarryTheSignInTokenAndProductHeaders()
        {
            var client = Service<ICloudWorksharingClientProvider<IModelPermissionClient>>().GetClient("US");
            var request = new GetUsersWithPermissionsRequest { ProjectGuid = new Guid(Project), ModelGuid = new Guid(Model) };
            // A correlation id set by the caller must survive the pipeline, which fills the other
            // headers on this same request object.
            request.Headers[HeaderNames.XAdsCorrelationId] = "kept";
            client.GetUsersWithPermissionsAsync(request, CancellationToken.None).Wait();
            // The user agent comes from the host's name and version, and the context user from
            // ManageSSO.UserId set by SignIn. The request id is a fresh GUID.
            Assert.Equal("Host.stand-in.2025/25.0.0.0", request.Headers[HeaderNames.UserAgent]);
            Assert.Equal("kept", request.Headers[HeaderNames.XAdsCorrelationId]);
            Assert.Equal("user-1", request.Headers[HeaderNames.XAdsContextUser]);
            Assert.True(Guid.TryParse(request.Headers[HeaderNames.XAdsRequestId], out _));
        }

        [Fact]
        public void SignedOutCallAsksForSignInAndIsRefusedUnlessTheRunNamesAUser()
        {
            // Signed out with no named user, the call throws before anything reaches the server,
            // so both stored users remain.
            SignIn(false);
            Assert.Equal("failed: UnauthenticatedClientUserException: Exception of type 'DataStorageClient.Exceptions.UnauthenticatedClientUserException' was thrown.",
                m_session.Run(Permissions + "GetUsersWithPermissionsAsync:" + ModelRequest()));
            Assert.Equal(2, Stored["users"].Count());
            // A run that names a user (the start option --user): the sign-in dialog signs that user in.
            AdWebServicesBaseUI.User = "ana";
            // The relinquish succeeds only because the sign-in dialog signed the named user in;
            // afterwards the login name is that user and user 2 is gone from the server.
            Assert.Null(Record.Exception(() => m_session.Run(Permissions + "RelinquishUsersAsync:" + ModelRequest().Replace("}", ",\"Users\":[2]}"))));
            Assert.Equal("ana", ManageSSO.getLoginUserName());
            Assert.Equal(new[] { "ana" }, Stored["users"].Select(u => (string)u["userName"]));
        }

        [Fact]
        public void ServiceErrorsBecomeTheirExceptions()
        {
            // An empty model GUID makes the server answer NotFound, which the client turns into
            // CentralModelMissingException.
            Assert.StartsWith("failed: CentralModelMissingException: (NotFound, ModelMissing)", m_session.Run(Permissions + "GetUsersWithPermissionsAsync:" + ModelRequest(Guid.Empty.ToString())));
            // busy is how many of the next calls the server answers with Conflict; with 1, this
            // single call fails with the contention exception.
            Stored["busy"] = 1;
            Assert.StartsWith("failed: CentralModelAccessContentionException: (Conflict, ModelAccessContention)", m_session.Run(Permissions + "GetUsersWithPermissionsAsync:" + ModelRequest()));
        }

        [Fact]
        public void ContentionIsRetriedOnlyWhenTheRequestCarriesARetryAlgorithm()
        {
            // With busy at 2, the first two attempts hit contention and the third succeeds, so the
            // retrier counts 3 attempts.
            Stored["busy"] = 2;
            var client = Service<ICloudWorksharingClientProvider<IModelPermissionClient>>().GetClient("US");
            var request = new GetAllPermissionsRequest { ProjectGuid = new Guid(Project), ModelGuid = new Guid(Model) };
            // The retry algorithm travels in the request's properties under this key, and its
            // presence is what sends the call through the retrier.
            request.Properties["ModelAccessContentionRetryAlgo"] = new TestAlgorithm();
            var response = client.GetAllPermissionsAsync(request, CancellationToken.None).Result;
            Assert.Equal(3, m_retrier.Attempts);
            Assert.Equal(new long[] { 301, 302, 303 }, response.Ownership.OwnedElements.Select(e => e.ElementId));
            // A request without the algorithm is not retried. One Conflict fails it, Wait wraps
            // the exception in AggregateException, and Attempts stays at 3.
            Stored["busy"] = 1;
            var plain = new GetAllPermissionsRequest { ProjectGuid = new Guid(Project), ModelGuid = new Guid(Model) };
            Assert.IsType<CentralModelAccessContentionException>(Assert.Throws<AggregateException>(() => client.GetAllPermissionsAsync(plain, CancellationToken.None).Wait()).InnerException);
            Assert.Equal(3, m_retrier.Attempts);
        }

        [Fact]
        public void PagesOfPermissionsFollowTheContinuationToken()
        {
            // With three owned elements and pages of 2, the helper fetches 2, then 1 by the
            // continuation token, so the loop counts 2 pages.
            m_models.PageSize = 2;
            var helper = new GetAllPermissionsHelper(Service<ICloudWorksharingClientProvider<IModelPermissionClient>>().GetClient("US"),
                new GetAllPermissionsRequest { ProjectGuid = new Guid(Project), ModelGuid = new Guid(Model) });
            var pages = 0;
            while (helper.HasPagedResult().Result)
            {
                pages++;
            }
            Assert.Equal(2, pages);
            // The aggregated response merges both pages in order.
            Assert.Equal(new long[] { 301, 302, 303 }, helper.AggregatedPageResponse.Ownership.OwnedElements.Select(e => e.ElementId));
        }

        [Fact]
        public void GatewayHeadersNameTheTenantFromTheHostVersionWithoutAnUpiConfiguration()
        {
            var headers = Service<GatewayRequestHeadersProvider>();
            // The tenant is built from the host's release and version numbers with no UPI
            // configuration present, as the journaled empty UpiConfig shows.
            Assert.Equal("C4R-2025-MUI64-25.0.0.0", headers.Tenant);
            var context = new RestClientContext { RequestContext = { Request = new ModelRequest() } };
            // The handler adds headers to the request in its context before the call. The consumer
            // source joins the product with the client name, and the session header carries the
            // provider's SessionKey.
            new GatewayRequestHeadersHandler("INotificationClient", headers).PreInvokeAsync(context, CancellationToken.None).Wait();
            Assert.Equal("REVIT, INotificationClient", context.RequestContext.Request.Headers[HeaderNames.XAdsConsumerSource]);
            Assert.Equal(headers.SessionKey.ToString(), context.RequestContext.Request.Headers[HeaderNames.XAdsContextSession]);
            Assert.Contains("Collaborate: GetUPIConfig: UpiConfig: ", m_output.ToString());
        }

        [Fact]
        public void JournalLoggerWritesExceptionDetailsOnlyInVerboseMode()
        {
            var journal = Service<ICloudWorksharingJournalLogger>();
            // Without the debug mode only the context and message are journaled; once
            // VerboseExceptionJournaling is on, the exception text follows the message.
            journal.JournalCollaborationException("Sync", "failed. ", new InvalidOperationException("boom"));
            Application.DebugModes.Add("VerboseExceptionJournaling");
            journal.JournalCollaborationException("Sync", "failed again. ", new InvalidOperationException("boom"));
            // Lines are picked by their Sync prefix in order, so lines[0] is the plain entry and
            // lines[1] the verbose one.
            var lines = m_output.ToString().Split('\n').Where(l => l.Contains("Skscraper: Sync:")).ToList();
            Assert.EndsWith("Skscraper: Sync: failed. ", lines[0].TrimEnd('\r'));
            Assert.Contains("failed again. System.InvalidOperationException: boom", lines[1]);
            // The user info provider reports the operating system's user name.
            Assert.Equal(Environment.UserName, Service<IUserInfoProvider>().GetUserName());
        }

        /// <summary>Part 026's retrier, as far as the tests need it: calls the method again while the model is busy.</summary>
        private class TestRetrier : IModelAccessRetrier
        {
            /// <summary>
            /// Counts every invocation, failed ones included.
            /// </summary>
            public int Attempts;

            /// <summary>
            /// DynamicInvoke wraps the target's exceptions in TargetInvocationException, so the
            /// filter checks the inner one. Contention loops for another attempt, and anything else
            /// propagates. The single return value goes back in a one-element list.
            /// </summary>
            public List<object> Retry(IModelAccessRetryAlgorithm retryAlgo, MulticastDelegate methodToRetry, params object[] methodArgs)
            {
                // Checks that the client handed over the same algorithm the request carried.
                Assert.IsType<TestAlgorithm>(retryAlgo);
                while (true)
                {
                    try
                    {
                        Attempts++;
                        return new List<object> { methodToRetry.DynamicInvoke(methodArgs) };
                    }
                    catch (System.Reflection.TargetInvocationException e) when (e.InnerException is CentralModelAccessContentionException)
                    {
                    }
                }
            }
        }

        private class TestAlgorithm : IModelAccessRetryAlgorithm
        {
            /// <summary>
            /// TestRetrier never calls this; only the type is checked.
            /// </summary>
            public object retryMethod(MulticastDelegate del, ref object[] argList) => null;
        }
    }
}
