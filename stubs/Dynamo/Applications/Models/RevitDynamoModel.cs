// Stand-in for the visual programming engine's host application: the engine's model bound to a host document.
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Dynamo.Models;
using Dynamo.Scheduler;

namespace Dynamo.Applications.Models
{
    public class RevitDynamoModel : DynamoModel
    {
        private readonly UIApplication m_application;

        internal RevitDynamoModel(UIApplication application, bool showUI, bool automation)
            : base(showUI ? DynamoModelState.StartedUI : DynamoModelState.StartedUIless,
                automation ? TaskProcessMode.Synchronous : TaskProcessMode.Asynchronous)
        {
            m_application = application;
            Document = application.ActiveUIDocument?.Document;
        }

        /// <summary>The host document the model was started on.</summary>
        public Document Document { get; }

        /// <summary>Whether the host's active document is still the one the model was started on.</summary>
        public bool IsInMatchingDocumentContext => Document != null && Document.Equals(m_application.ActiveUIDocument?.Document);

        /// <summary>The host's user interface, which the selection nodes pick from.</summary>
        internal UIApplication Application => m_application;
    }
}
