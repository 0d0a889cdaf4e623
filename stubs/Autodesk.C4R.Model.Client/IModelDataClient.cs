// Stand-in for the cloud model service client: the client of a model's data (no built part calls one of its members yet).
namespace Autodesk.C4R.Model.Client
{
    public interface IModelDataClient
    {
    }
}
