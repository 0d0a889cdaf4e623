// Stand-in for the host's API: the options given when outside coordination data is linked.
namespace Autodesk.Revit.DB.ExternalData
{
    public class CoordinationModelLinkOptions
    {
    }
}
