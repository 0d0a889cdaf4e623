/*
 * Hands out opened WCF client channels of contract T. Each channel is addressed to the incoming
 * message's To URI and is built from a cached ChannelFactory per endpoint configuration name. The
 * name is derived from the message headers: the contract part of the Action selects it, and for
 * ModelService the last segment of To is added. GetChannel finds or creates the matching factory
 * under a lock on the shared list.
 */
using System;
using System.Collections.Generic;
using System.Net.Cache;
using System.Security.AccessControl;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Logging;

namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper
{
    public class ServerSideProxyFactory<T>
    {
        public ServerSideProxyFactory(MessageHeaders headers)
        {
            ServiceEndpoint = ServiceEndpointFromMessageHeaders(headers);
            Factory = new ChannelFactory<T>(ServiceEndpoint);
            // Turns off mustUnderstand header validation for channels from this factory.
            Factory.Endpoint.Behaviors.Add(new MustUnderstandBehavior(false));
        }

        /// <summary>
        /// An unknown contract throws a FaultException, either while matching or while constructing
        /// the factory.
        /// </summary>
        public static T GetChannel(MessageHeaders headers)
        {
            // The shared list is read and added to under a lock.
            ServerSideProxyFactory<T> sideProxyFactory = null;
            lock (m_proxyFactories)
            {
                foreach ( var proxyFactory in ProxyFactories)
                {
                    if (proxyFactory.IsMatchingFactory(headers))
                    {
                        sideProxyFactory = proxyFactory;
                        break;
                    }
                }

                if (sideProxyFactory == null)
                {
                    sideProxyFactory = new ServerSideProxyFactory<T>(headers);
                    ProxyFactories.Add(sideProxyFactory);
                }
            }
            // The channel is created outside the lock, so only the lookup is serialized.
            return sideProxyFactory.CreateChannel(headers.To);
        }

        /// <summary>
        /// Static per closed generic type, so each T has its own list. Factories are never removed,
        /// and each distinct model name adds one.
        /// </summary>
        static List<ServerSideProxyFactory<T>> m_proxyFactories = new List<ServerSideProxyFactory<T>>();
        static List<ServerSideProxyFactory<T>> ProxyFactories { get { return m_proxyFactories; } }

        static string GetContractName(string actionHeader)
        {
            // For an action "ns/IFilesService/Upload", the part before the last slash is
            // "ns/IFilesService", which yields "IFilesService".
            string actionInterface = actionHeader.Substring(0, actionHeader.LastIndexOf("/"));
            return actionInterface.Substring(actionInterface.LastIndexOf("/") + 1);
        }

        static string ServiceEndpointFromMessageHeaders(MessageHeaders headers)
        {
            string serviceEndpoint = String.Empty;

            string contractName = GetContractName(headers.Action);

            // A To ending in "/Model1" gives "modelService_Model1", so each model gets its own
            // factory.
            if (contractName.Equals("ModelService"))
            {
                //extract the name of the model from the url of this ModelService instance
                string modelServiceUri = headers.To.ToString();
                string modelName = modelServiceUri.Substring(modelServiceUri.LastIndexOf("/") + 1);
                serviceEndpoint = "modelService_" + modelName;
            }
            else if (contractName.Equals("IFileDownloadService"))
            {
                serviceEndpoint = "download";
            }
            else if (contractName.Equals("IFilesService"))
            {
                serviceEndpoint = "files";
            }
            else if (contractName.Equals("IFileUploadService"))
            {
                serviceEndpoint = "upload";
            }
            else
            {
                throw new FaultException("Invalid Contract: " + contractName);
            }
            return serviceEndpoint;
        }

        bool IsMatchingFactory(MessageHeaders headers)
        {
            return ServiceEndpoint.Equals(ServiceEndpointFromMessageHeaders(headers));
        }

        ChannelFactory<T> m_factory;
        ChannelFactory<T> Factory { get { return m_factory; } set { m_factory = value; } }

        string m_serviceEndpoint;
        string ServiceEndpoint { get { return m_serviceEndpoint; } set { m_serviceEndpoint = value; } }

        T CreateChannel(Uri uri)
        {
            // The channel is returned already opened.
            T channel = Factory.CreateChannel(new EndpointAddress(uri));
            (channel as IClientChannel).Open();
            return channel;
        }
    }
}
