// Stand-in for the host's API: the handler that an external event runs on the host's own thread.
namespace Autodesk.Revit.UI
{
    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);

        string GetName();
    }
}
