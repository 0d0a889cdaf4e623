/*
 * Binds the add-association command. It enables only when a single selected reference points at
 * external data that has no Lightbox association yet, and then links that external item to a local
 * target element the user picks. CanExecuteImpl caches the selected reference with its external
 * data type id, item id and version, and ExecuteImpl consumes those fields. Execution validates
 * the target and refuses a target already associated with the same data type. It then shows a
 * rules dialog and, on confirmation, stores the new association and acknowledges its changes. All
 * writes share one Revit transaction and one Lightbox unit of work, and problems are posted as
 * Revit failure messages that flag both elements.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using Autodesk.LightboxDB;
using System.Windows;
using System.Linq;
using Autodesk.LightboxUI.Filters;
using Autodesk.LightboxUI.Properties;
using LightboxCore;
using LightboxCore.Model;
using LightboxCore.Repository;
using LightboxCoreImpl.UnitOfWork;
using Reference = Autodesk.Revit.DB.Reference;

namespace Autodesk.LightboxUI
{
    public class AddAssociationCmd : LBCmdBinding
    {
        /// <summary>
        /// Selection state cached by CanExecuteImpl, where -1, null and 0 mean nothing cached. The
        /// fields are overwritten only when the command is enabled, so a later failed check leaves
        /// the last enabled selection in place.
        /// </summary>
        private Reference         _selectedReference;
        private int               _nSelExternalRef  = -1;
        private string            _strSelExternalId = null;
        private int               _selExternalRefVer = 0;

        /// <summary>
        /// Constructor of the class.
        /// </summary>
        /// <param name="application"></param>
        internal AddAssociationCmd(UIControlledApplication application) : base(application, @"ID_COORDINATION_ADD_ASSOCIATION")
        {
        }

        /// <summary>
        /// Overrides the CanExecute method
        /// </summary>
        protected override void CanExecuteImpl(object sender, CanExecuteEventArgs args)
        {
            bool bEnableCommand = false;

            UIApplication uiApp = sender as UIApplication;
            UIDocument uiDoc = uiApp?.ActiveUIDocument;

            // no danger of open doc when building association. think family editor cases
            if (uiDoc != null && !uiDoc.Document.IsFamilyDocument)
            {
                Selection selection = uiApp.ActiveUIDocument.Selection;
                if (null != selection)
                {
                    var references = selection.GetReferences();
                    if (1 == references.Count)
                    {
                        var curSelection = references.ToList();

                        var selectedReference = curSelection.ToList()[0];
                        // A non-empty original external id is the first gate. The reference must
                        // then also yield a data type id above -1 and a non-blank item id.
                        var externalStuffId = ExternalDataTypeManager.GetOriginalExternalId(uiDoc.Document, selectedReference);
                        if (!string.IsNullOrEmpty(externalStuffId))
                        {
                            int     nExternalDataTypeId = -1;
                            string  strExternalInstance = "";
                            int     nVersion = 0;
                            Utils.GetDataFor_Reference_ToExternalElement(uiDoc.Document, selectedReference, ref nExternalDataTypeId, ref strExternalInstance, ref nVersion);
                            if (nExternalDataTypeId > -1 && !string.IsNullOrWhiteSpace(strExternalInstance))
                            {
                                string lightboxDocId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(uiDoc.Document);
                                IAssociationsRepository associationsRepo = LightboxCore.Engine.GetAssociationsRepository(lightboxDocId);

                                // The command enables only if the external item has no association
                                // yet; any existing association keeps it disabled.
                                IEnumerable<Association> associations = associationsRepo.FindByExternalId(nExternalDataTypeId, strExternalInstance);
                                if (associations == null || !associations.Any())
                                {
                                    _selectedReference = selectedReference;
                                    _nSelExternalRef   = nExternalDataTypeId;
                                    _strSelExternalId  = strExternalInstance;
                                    _selExternalRefVer = nVersion;
                                    bEnableCommand     = true;
                                }
                            }
                        }
                    }
                }
            }

            args.CanExecute = bEnableCommand;
        }

        /// <summary>
        /// Overrides the Execute method
        /// </summary>
        protected override void ExecuteImpl(object sender, ExecutedEventArgs args)
        {
            UIApplication uiApp = sender as UIApplication;
            UIDocument document = uiApp?.ActiveUIDocument;

            if (null != _selectedReference && null != document)
            {
                var filter = new TargetElementSelectionFilter();

                // The same filter instance limits what can be picked here and is asked again
                // below, through ValidSelection, whether the target lies in the host document.
                var targetReference = uiApp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, filter, Resources.String_AddAssociationStatusBarText);
                if (null != targetReference)
                {
                    // Clears the selection and redraws before any dialog appears.
                    document.Selection.SetReferences(new List<Reference>());
                    document.RefreshActiveView();

                    string strLightBoxDocumentId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(document.Document);

                    using (Transaction trans = new Transaction(document.Document, Resources.String_AddAssociation))
                    {
                        trans.Start();


                        // Starts true, so paths that only post a failure message still commit.
                        // Only cancelling the rules dialog sets it false and undoes both the unit
                        // of work and the transaction.
                        bool bCommit = true;
                        using (UnitOfWork uow = new UnitOfWork(strLightBoxDocumentId, RevitRepoStorageHelper.Instance))
                        {
                            FailureMessage failureMessage = null;
                            RulesDialog    rulesDlg       = null;

                            try
                            {
                                if (!filter.ValidSelection(document.Document, targetReference))
                                {
                                    failureMessage = new FailureMessage(RvtFailureMessages.CanNotCreateAssociationTargetNotInHostDoc);
                                }
                                else
                                {
                                    string strIdForActiveDoc = Utils.GetIdFor_Reference_ToLocalElement(document.Document, targetReference);
                                    // A local id for the target plus cached external data are both
                                    // needed; otherwise the generic failure is posted.
                                    if (!string.IsNullOrWhiteSpace(strIdForActiveDoc) && _nSelExternalRef > -1 && !string.IsNullOrWhiteSpace(_strSelExternalId))
                                    {
                                        IAssociationsRepository    associationsRepo = LightboxCore.Engine.GetAssociationsRepository(strLightBoxDocumentId);
                                        if (associationsRepo != null)
                                        {
                                            // A local element may hold only one association per
                                            // external data type. For example, if the target is
                                            // already linked to data type 3 and the source is type
                                            // 3, creation is refused; a type-4 source proceeds.
                                            IEnumerable<Association>   eExistingAssociations = associationsRepo.FindByLocalId(strIdForActiveDoc);
                                            bool                       bHasTheSameDataType   = false;
                                            if (null != eExistingAssociations)
                                            {
                                                foreach (Association assoc in eExistingAssociations)
                                                {
                                                    if (assoc.ReferenceId == _nSelExternalRef)
                                                    {
                                                        bHasTheSameDataType = true;
                                                        break;
                                                    }
                                                }
                                            }

                                            if (bHasTheSameDataType)
                                            {
                                                failureMessage = new FailureMessage(RvtFailureMessages.CanNotCreateAssociationSourceElementAssociationAlreadyExists);
                                            }
                                            else
                                            {
                                                int rulesSetId = -1; //Associations will have to be upgraded to V 3.1 once they are stored in Revit. Since here we are creating the V3.1 association, we can save the rule id.
                                                // The dialog is given this same instance in a list,
                                                // so any rules set id it assigns is the one that
                                                // gets stored.
                                                var newAssociation = new Association(strIdForActiveDoc, _nSelExternalRef, _strSelExternalId, rulesSetId, _selExternalRefVer);
                                                var newAssociationsList = new List<Association> { newAssociation };

                                                rulesDlg = new RulesDialog(uiApp, newAssociationsList, false);
                                                if (rulesDlg.ShowDialog() == true)
                                                {
                                                    // Acknowledging inside the same unit of work makes
                                                    // the acknowledgement commit or cancel together with
                                                    // the new association.
                                                    AssociationsRepoHelper.AddAssociation(strLightBoxDocumentId, newAssociation);
                                                    LightboxCore.Engine.ChangesTracker.AcknowledgeObjectChanges(strLightBoxDocumentId, newAssociation.ReferenceId, newAssociation.ExternalId);
                                                }
                                                else
                                                {
                                                    bCommit = false;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Shouldn't happen at all!
                                        failureMessage = new FailureMessage(RvtFailureMessages.CanNotCreateAssociation);
                                    }
                                }

                                // The failure is attached to both the source and target elements
                                // before posting, so Revit reports them as the failing elements.
                                if (null != failureMessage)
                                {
                                    ICollection<ElementId> elementIds = new List<ElementId>();
                                    elementIds.Add(_selectedReference.ElementId);
                                    elementIds.Add(targetReference.ElementId);
                                    failureMessage.SetFailingElements(elementIds);

                                    document.Document.PostFailure(failureMessage);
                                }

                                // The unit of work commits before the Revit transaction. On dialog
                                // cancel, the unit of work is cancelled and the transaction rolled
                                // back.
                                if (bCommit)
                                {
                                    uow.Commit();
                                    trans.Commit();
                                }
                                else
                                {
                                    uow.Cancel();
                                    trans.RollBack();
                                }
                            }
                            catch (Exception e)
                            {
                                // An exception is logged as an internal debug warning. A
                                // still-started transaction is rolled back, an open rules dialog
                                // is closed, and the unit of work is left to its using block.
                                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(e.Message, "Alex Doe", "2021/07/26");
                                if (TransactionStatus.Started == trans.GetStatus())
                                {
                                    trans.RollBack();
                                }
                                if (null != rulesDlg && rulesDlg.IsVisible)
                                {
                                    rulesDlg.Close();
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
