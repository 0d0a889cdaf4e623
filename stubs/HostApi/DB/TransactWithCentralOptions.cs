// Stand-in for the host's API: the options of an access to a central model (the stand-in's central model is never locked).
namespace Autodesk.Revit.DB
{
    public class TransactWithCentralOptions
    {
    }
}
