// Stand-in for the model server's client-server library: the model service of a server (only its file download).
using System.ServiceModel;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Message;
using Autodesk.Social.Services.Files.ServiceContracts.Client.Internals;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.ServiceContract.Model
{
    [ServiceContract]
    public interface IModelService
    {
        [OperationContract]
        FileDownloadMessageStream DownloadFileUsingRelativePathName(FileDownloadRequestMessage message);
    }
}
