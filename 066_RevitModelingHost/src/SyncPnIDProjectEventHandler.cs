/*
 * External event worker that sets up instance-mapping data storages for one document and then
 * switches the modeler page. raiseNewEvent stores the document hash and the line and line-end id
 * sets in a new worker and passes it to PnIDExternalEventHandlerManager. When Execute runs, it
 * resolves the document from the hash and calls PnIDDataStorageUtils with those sets.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using PnIDModeler;
using PnIDModeler.Models;

using RevitModelingHost.RevitHelpers;
using RevitModelingHost.ViewModels;
using UserInterfaceUtility.Framework.APIHandlers;
using System;
using System.Windows;
using PnIDModeler.Views;
using System.Collections.Generic;

namespace RevitModelingHost
{
    class SyncPnIDProjectEventHandler : IExternalEventWorker
    {
        int DocHashCode
        {
            get; set;
        }
        HashSet<string> AllLineIds
        {
            get; set;
        }
        HashSet<string> AllLineEndIds
        {
            get; set;
        }
        public string GetName()
        {
            return "SyncPnIDProjectEventHandler";
        }

        public void Execute(UIApplication app)
        {
            if (app == null)
            {
                return;
            }
            // If no document matches the stored hash, nothing is changed.
            Autodesk.Revit.DB.Document doc = GlobalInfo.getDocument(this.DocHashCode);
            if (doc == null)
            {
                return;
            }
            // Both id sets are passed as they were stored at raise time, and the call's result
            // chooses which page is shown next.
            var hasValidData = PnIDDataStorageUtils.SetupDataStorages4InstanceMapping(doc, AllLineIds, AllLineEndIds);
            if (hasValidData)
            {
                //redirect to the settings page :)
                if (ClientApp.ModelerViewModel != null)
                {
                    ClientApp.ModelerViewModel.SetCurrentPageByIndex(0);   //set current page index to 0, which is the setting page            
                }
            }
            else
            {
                // Without valid data the document's modeler context is removed, and page index 2
                // is shown instead of the settings page.
                PnIdModelerContext.removePnIDModelerContext(doc.GetHashCode());
                if (ClientApp.ModelerViewModel != null)
                {
                    ClientApp.ModelerViewModel.SetCurrentPageByIndex(2);
                }
            }
        }

        internal static void raiseNewEvent(Int32 docHash, HashSet<string> allLines, HashSet<string> allLineEnds)
        {
            var worker = new SyncPnIDProjectEventHandler();
            worker.DocHashCode = docHash;
            worker.AllLineIds = allLines;
            worker.AllLineEndIds = allLineEnds;
            PnIDExternalEventHandlerManager.Instance.RaiseEvent(worker);
        }
    }
}
