// Stand-in for the maker's API gateway client library: makes document-management clients from the configured options.
using System;
using Autodesk.Http;
using Microsoft.Extensions.Options;

namespace Autodesk.Gateway.Client.Forge
{
    public class ForgeDmClientFactory : IRestClientFactory<IForgeDmClient>
    {
        private readonly ForgeDmThreeLeggedOptions m_options;
        private readonly IServiceProvider m_services;
        private readonly ThreeLeggedAuthorization<IForgeDmClient> m_authorization;

        public ForgeDmClientFactory(IOptions<ForgeDmThreeLeggedOptions> options, IServiceProvider services, ThreeLeggedAuthorization<IForgeDmClient> authorization)
        {
            m_options = options.Value;
            m_services = services;
            m_authorization = authorization;
        }

        public IForgeDmClient CreateClient() => new ForgeDmClient(m_options, m_services, m_authorization.Signer);
    }
}
