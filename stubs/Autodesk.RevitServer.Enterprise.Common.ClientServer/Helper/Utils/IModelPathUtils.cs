// Stand-in for the model server's client-server library: where a model's files lie under the server's root folder.
namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Utils
{
    public interface IModelPathUtils
    {
        string GetModelStoragePathUsingModelPath(string modelPath);

        string GetModelDataPathUsingModelPath(string modelPath);
    }
}
