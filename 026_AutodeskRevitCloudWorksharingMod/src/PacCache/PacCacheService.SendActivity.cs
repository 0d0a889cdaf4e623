using System;
using System.ServiceModel;
using Autodesk.Revit.CloudWorksharing.ModelData.ModelService;

namespace Autodesk.Revit.CloudWorksharing.ModelData.PacCache
{
    public partial class PacCacheService
    {
        /// <summary>
        /// Posts one activity to the local PAC service over its named pipe. The call is one-way; a PAC service that
        /// isn't running only costs the cache hits, so the failure is logged and the caller goes on.
        /// </summary>
        private static void SendActivity(string activity, string context)
        {
            var factory = new ChannelFactory<IPacService>(new NetNamedPipeBinding(), new EndpointAddress(SEND_ENDPOINT_URL));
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
