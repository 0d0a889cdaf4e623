// Stand-in for the host's API: the host's analytical automation, which keeps the callback an add-in registers.
namespace Autodesk.Revit.DB.Structure
{
    public class AnalyticalAutomationClientManager
    {
        private static readonly AnalyticalAutomationClientManager s_instance = new AnalyticalAutomationClientManager();

        public static AnalyticalAutomationClientManager GetInstance() => s_instance;

        /// <summary>Stand-in plumbing: the registered callback, which the host's analytical automation tools call; null if none.</summary>
        public IAnalyticalAutomationCallback Callback { get; private set; }

        public void RegisterExtModelCallback(IAnalyticalAutomationCallback callback) => Callback = callback;
    }
}
