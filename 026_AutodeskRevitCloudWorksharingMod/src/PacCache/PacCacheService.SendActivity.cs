using System;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Autodesk.Revit.CloudWorksharing.ModelData.ModelService;

namespace Autodesk.Revit.CloudWorksharing.ModelData.PacCache
{
    public partial class PacCacheService
    {
        /// <summary>
        /// Posts one activity to the local PAC service over its named pipe. The call is one-way; a PAC service that
        /// isn't running only costs the cache hits, so the failure is logged and the caller goes on. The setting
        /// PacServiceEndpoint points it elsewhere; an http address is reached over HTTP.
        /// </summary>
        private static void SendActivity(string activity, string context)
        {
            var address = ConfigurationManager.AppSettings["PacServiceEndpoint"] ?? SEND_ENDPOINT_URL;
            Binding binding = address.StartsWith("http") ? new BasicHttpBinding() : new NetNamedPipeBinding();
            var factory = new ChannelFactory<IPacService>(binding, new EndpointAddress(address));
            try
            {
                IPacService channel = factory.CreateChannel();
                channel.SendActivity(activity, context);
                ((ICommunicationObject)channel).Close();
                factory.Close();
            }
            catch (Exception e)
            {
                factory.Abort();
                DataStorageClientUtils.LogMessage("PAC activity " + activity + " not sent: " + e.Message);
            }
        }
    }
}
