/*
 * Runs as a Revit external command that asks the user to pick one element, finds the Lightbox
 * associations tied to it, and acknowledges the tracked changes of each associated external item.
 * The picked reference is first resolved to a local element id. Only if that yields nothing is it
 * read as a reference to external data. Matching associations are grouped by reference id with
 * distinct external ids. Each pair is then acknowledged inside a Revit transaction and a Lightbox
 * unit of work that are committed together, and a message box reports when nothing was
 * acknowledged.
 */
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.LightboxDB;
using System.Windows;
using LightboxCore;
using Autodesk.LightboxUI.Properties;
using LightboxCoreImpl.UnitOfWork;

namespace Autodesk.LightboxUI
{
  [Transaction(TransactionMode.Manual)]
  [Regeneration(RegenerationOption.Manual)]
  [Journaling(JournalingMode.UsingCommandData)]
  public class AcknowledgeChangeCmd : IExternalCommand
  {
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
      var uiDoc = commandData.Application.ActiveUIDocument;

      // If the user cancels the pick, Revit throws OperationCanceledException out of this method
      // instead of returning null.
      var reference = uiDoc.Selection.PickObject(ObjectType.Element, "Select an element of the association");

      bool bAcknowledgedAny = false;

      if (null != reference)
      {
        var element = uiDoc.Document.GetElement(reference);
        if (null != reference)
        {
          // Both repositories and the unit of work below are keyed by this project id, so the same
          // value has to be used throughout.
          var lightboxDocId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(uiDoc.Document);

          var associationsRepo = LightboxCore.Engine.GetAssociationsRepository(lightboxDocId);
          var referencesRepo = LightboxCore.Engine.GetReferencesRepository(lightboxDocId);

          if (associationsRepo != null && referencesRepo != null)
          {
            IEnumerable<LightboxCore.Model.Association> associations = null;

            // if it is association 3.0 get all changes for reference on element with selected id.
            var localId = Utils.GetIdFor_Reference_ToLocalElement(uiDoc.Document, reference);
            if (localId != null && !string.IsNullOrEmpty(localId))
            {
               associations = associationsRepo.FindByLocalId(localId);
            }
            else
            {
              // These sentinels mean "no external reference" until the helper fills them through
              // ref parameters. Only an id above -1 paired with a non-empty item id counts as a
              // match below.
              int nReferenceId = -1;
              string strExternalItemId = null;
              int nVersionId = 0;

              Utils.GetDataFor_Reference_ToExternalElement(uiDoc.Document, reference, ref nReferenceId, ref strExternalItemId, ref nVersionId);
              if (nReferenceId > -1 && !string.IsNullOrEmpty(strExternalItemId))
              {
                associations = associationsRepo.FindByExternalId(nReferenceId, strExternalItemId);
              }
            }

            if (associations != null)
            {
              // Grouping makes each (reference id, external id) pair acknowledged once. For
              // example, associations (5,"A"), (5,"A"), (7,"B") become {5:{A}, 7:{B}} and lead to
              // two acknowledge calls.
              var data = new Dictionary<int, HashSet<string>>();

              foreach (var association in associations)
              {
                int referenceId = association.ReferenceId;

                HashSet<string> assocExternalItemIds = null;
                data.TryGetValue(referenceId, out assocExternalItemIds);
                if (assocExternalItemIds == null)
                {
                  assocExternalItemIds = new HashSet<string>();
                  data[referenceId] = assocExternalItemIds;
                }
                assocExternalItemIds.Add(association.ExternalId);
              }

              using (var trans = new Transaction(uiDoc.Document, Resources.String_AcknowledgeChange))
              {
                trans.Start();

                using (var uow = new UnitOfWork(lightboxDocId, RevitRepoStorageHelper.Instance))
                {
                  foreach (var keyValueData in data)
                  {
                    foreach (var externalItemId in keyValueData.Value)
                    {
                      // The flag is set per acknowledged pair, so an empty association list leaves
                      // it false and still shows the message below, even though the transaction
                      // ran.
                      bAcknowledgedAny = true;
                      LightboxCore.Engine.ChangesTracker.AcknowledgeObjectChanges(lightboxDocId, keyValueData.Key, externalItemId);
                    }
                  }

                  // The unit of work commits before the Revit transaction. Leaving the using block
                  // without these commits disposes the started transaction, which Revit rolls
                  // back.
                  uow.Commit();
                  trans.Commit();
                }
              }
            }
          }
        }
      }

      // provide feedback if necessary
      if (!bAcknowledgedAny)
      {
        MessageBox.Show(@"Changes were not acknowledged. Maybe incorrect element selected?", @"Lightbox");
      }

      // Succeeded is returned even when nothing was acknowledged; the message box is the only
      // feedback.
      return Result.Succeeded;
    }
  }
}
