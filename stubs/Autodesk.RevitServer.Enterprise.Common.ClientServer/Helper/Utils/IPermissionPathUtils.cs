// Stand-in for the model server's client-server library: where a model's permissions and their mirror lie.
namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Utils
{
    public interface IPermissionPathUtils
    {
        string GetModelPermissionsPathUsingModelPath(string modelPath);

        string GetModelMirroredPermissionsPathUsingModelPath(string modelPath);
    }
}
