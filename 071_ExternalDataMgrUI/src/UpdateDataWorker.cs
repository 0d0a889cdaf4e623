using Autodesk.Revit.UI;
using UserInterfaceUtility.Framework.APIHandlers;

namespace ExternalDataMgrUI
{
    /// <summary>
    /// Class defined for import formats API interaction
    /// </summary>
    internal class UpdateDataWorker : IExternalEventWorker
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        public UpdateDataWorker()
        {
        }

        /// <summary>
        /// The external event Execute method
        /// </summary>
        public void Execute(UIApplication revitApp)
        {
            // Refreshes the page data from a Revit external event; with no host instance it does
            // nothing.
            ExternalDataMgrBrowserHost.Instance?.UpdateData(false);
        }

        /// <summary>
        /// Get the external command name
        /// </summary>
        public string GetName()
        {
            return "UpdateDataWorker";
        }
    }
}
