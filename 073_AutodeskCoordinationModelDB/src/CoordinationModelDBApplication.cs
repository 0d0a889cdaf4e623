using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace Autodesk.CoordinationModelDB
{
    /// <summary>
    /// The data side of coordination models: starts the link type server and keeps the journal
    /// that the other classes write their comments to.
    /// </summary>
    public class CoordinationModelDBApplication : IExternalDBApplication
    {
        private static ControlledApplication s_application = null;
        private static bool s_startUpSucceeded = false;
        private static readonly HashSet<Document> s_transactionGroups = new HashSet<Document>();

        public ExternalDBApplicationResult OnStartup(ControlledApplication application)
        {
            s_application = application;
            var service = Autodesk.Revit.DB.ExternalService.ExternalServiceRegistry.GetService(Autodesk.Revit.DB.ExternalService.ExternalServices.BuiltInExternalServices.ExternalDataTypeService);
            service?.AddServer(BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer());
            s_startUpSucceeded = true;
            return ExternalDBApplicationResult.Succeeded;
        }

        public ExternalDBApplicationResult OnShutdown(ControlledApplication application)
        {
            s_startUpSucceeded = false;
            s_transactionGroups.Clear();
            return ExternalDBApplicationResult.Succeeded;
        }

        /// <summary>
        /// False until OnStartup has run, and again after OnShutdown.
        /// </summary>
        public static bool StartUpSucceeded()
        {
            return s_startUpSucceeded;
        }

        public static void WriteJournalComment(string comment)
        {
            s_application?.WriteJournalComment(comment, false);
        }

        /// <summary>
        /// The links dialog edits a document inside one transaction group, from this call to
        /// OnEndTransactionGroup.
        /// </summary>
        public static void OnBeginTransactionGroup(Document document)
        {
            s_transactionGroups.Add(document);
        }

        public static void OnEndTransactionGroup(Document document)
        {
            s_transactionGroups.Remove(document);
        }

        public static bool IsInTransactionGroup(Document document)
        {
            return s_transactionGroups.Contains(document);
        }
    }
}
