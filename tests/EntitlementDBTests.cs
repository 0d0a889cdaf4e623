/*
 * Runs the entitlement server inside a test host against a served cloud configuration whose
 * management endpoint is rewritten to a local HTTP address, with a local management server
 * answering for one user. The constructor serves the configuration, starts the management server
 * and then the host session, and only after that sets the single sign-on user and token. Dispose
 * signs out and tears everything down in reverse order. Each test reads the entitlement server
 * afresh from the external service utilities and checks its answer together with the log text the
 * host writes into the shared output writer.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Collaborate;
using Autodesk.Revit.DB.ExternalService;
using CloudConfigService;
using CloudManagementService;
using Host;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Part 038's entitlement server, started with part 011's entitlement lookup behind it and the management service on this machine.</summary>
    public class EntitlementDBTests : IDisposable
    {
        /// <summary>
        /// Fixed local address for the management endpoint. The second test binds its own listener
        /// to this same prefix, so it has to dispose the management server before that listener can
        /// start.
        /// </summary>
        private static readonly Uri ManagementService = new Uri("http://localhost:48090/");

        /// <summary>
        /// Collects everything the host session logs; assertions search it for entitlement
        /// validation lines and show it in the failure message when no server is found.
        /// </summary>
        private readonly StringWriter m_output = new StringWriter();
        private readonly ConfigServer m_config;
        private readonly ManagementServer m_management;
        private readonly HostSession m_session;

        public EntitlementDBTests()
        {
            var config = CloudConfigurationTests.Config();
            // Replaces the first region's management endpoint with scheme, host, port and the
            // api/v1 path taken from ManagementService, so entitlement lookups go to this machine:
            // http, localhost, 48090.
            config["rcm"]["regions"][0]["endpoints"]["mgmt"] = new JObject { ["scheme"] = ManagementService.Scheme, ["host"] = ManagementService.Host, ["port"] = ManagementService.Port, ["path"] = "api/v1" };
            m_config = CloudConfigurationTests.Serve(config);
            // Only user-1 is listed, with both authorization flags true.
            m_management = new ManagementServer(JObject.Parse("{'users':[{'id':'user-1','isAuthorized':true,'isAuthorizedWithSingleUserCloudModels':true}]}"), ManagementService);
            m_management.Start();
            m_session = TestHost.Start(m_output, CloudConfigurationTests.Manifest, "Autodesk.Revit.CloudWorksharing.Clients",
                "Autodesk.Revit.CloudWorksharing.ModelData", "Autodesk.Revit.CloudWorksharing.DocumentManagement", "EntitlementDB");
            // xUnit builds a new instance for each test, so each test starts with this user and
            // token even though one test clears the token.
            ManageSSO.UserId = "user-1";
            ManageSSO.AccessToken = "token-1";
        }

        public void Dispose()
        {
            // LoggedIn lives on a shared singleton that the tests set to true; clearing it first
            // keeps a signed-in state from carrying into later tests.
            AdWebServicesBase.GetInstance().LoggedIn = false;
            m_session.Dispose();
            m_management.Dispose();
            m_config.Dispose();
        }

        /// <summary>
        /// A property rather than a field, so each access calls GetEntitlementExternalServer again
        /// inside the current session.
        /// </summary>
        private static IEntitlementExternalServer Server => EntitlementExternalServiceUtils.GetEntitlementExternalServer();

        [Fact]
        public void SignedOutUserIsNotEntitled()
        {
            // Passing the captured log as the message puts the host's output into the failure
            // report when no server was registered.
            Assert.True(Server != null, m_output.ToString());
            Assert.Equal("EntitlementExternalServer", Server.GetName());
            // Nobody has signed in, so validation stops at the user check and the method returns
            // false rather than throwing.
            Assert.False(Server.HasCloudModelEntitlement(true));
            Assert.Contains("Entitlement Validation: Failed user validation.", m_output.ToString());
        }

        [Fact]
        public void SignedInUserHoldsOnlyTheEntitlementsATestsOwnAnswerGrants()
        {
            AdWebServicesBase.GetInstance().LoggedIn = true;
            // The management service stand-in grants none, whatever its file says.
            Assert.False(Server.HasCloudModelEntitlement(false));
            Assert.False(Server.HasWorksharedCloudModelEntitlement(false));
            // Frees the management prefix so the listener below can bind it, while the host keeps
            // calling the same address.
            m_management.Dispose();
            using (var answer = new HttpListener())
            {
                answer.Prefixes.Add(ManagementService.AbsoluteUri);
                answer.Start();
                // Answers every request with the same JSON body until the using block disposes the
                // listener, which ends IsListening.
                Task.Run(() =>
                {
                    // isAuthorized is false and isAuthorizedWithSingleUserCloudModels is true, so
                    // the reply grants only the single-user flag.
                    var body = Encoding.UTF8.GetBytes("{\"isAuthorized\":false,\"isAuthorizedWithSingleUserCloudModels\":true}");
                    while (answer.IsListening)
                    {
                        var response = answer.GetContext().Response;
                        response.ContentType = "application/json";
                        response.OutputStream.Write(body, 0, body.Length);
                        response.Close();
                    }
                });
                // The single-user entitlement is one bit of the cloud model mask, none of the workshared one's.
                Assert.True(Server.HasCloudModelEntitlement(false));
                Assert.False(Server.HasWorksharedCloudModelEntitlement(false));
            }
        }

        [Fact]
        public void LookupFaultRefusesOrThrowsAsAsked()
        {
            AdWebServicesBase.GetInstance().LoggedIn = true;
            // An empty access token makes the lookup fault after user validation has passed; the
            // call returns false and logs the fault instead of ending the test with an exception.
            ManageSSO.AccessToken = string.Empty;
            Assert.False(Server.HasCloudModelEntitlement(false));
            Assert.Contains("Entitlement Validation: Fault when trying to get entitlements.", m_output.ToString());
        }
    }
}
