// Stand-in for the cloud model service client: the options of the model clients.
using Autodesk.Http;

namespace Autodesk.C4R.Model.Client
{
    public class ModelOptions : RestServiceOptions
    {
    }
}
