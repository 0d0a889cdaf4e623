// Stand-in for the model server's data storage library: a store of a model's data files.
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.RevitServer.Storage
{
    public interface IDataStorage
    {
        string Name { get; }

        Task GetFileAsync(GetDataRequest request, string localFile, CancellationToken cancellationToken = default);

        Task PutFileAsync(IPutDataRequest request, string localFile, CancellationToken cancellationToken = default);
    }
}
