/*
 * Creates one source-to-target association and stores it in the Lightbox repositories of the
 * active document. The user first picks a source; if that click lands on a Revit link instance, a
 * second pick takes an element inside the link. The user then picks a local target. Inside one
 * transaction the command takes the first available rule, finds or adds a rules set holding that
 * rule, and makes sure a reference record for the local project exists. It then adds an
 * Association carrying both element id strings, the set id and the reference's last known version.
 * Having no rule, or being unable to resolve the reference or the id strings, posts a Revit
 * failure on the two picked elements. Exceptions roll the transaction back and are only logged.
 */
using Autodesk.LightboxUI.Filters;
using Autodesk.LightboxUI.Properties;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using LightboxCore;
using LightboxCore.Model;
using LightboxCore.Repository;
using Autodesk.LightboxDB;
using System;
using System.Collections.Generic;

namespace Autodesk.LightboxUI
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    public class AddSourceTargetAssociationCmd : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var uiDoc = commandData.Application.ActiveUIDocument;
            try
            {
                // Subelement picking lets this click land on a link instance, which is checked for
                // below.
                Autodesk.Revit.DB.Reference refSource = uiDoc.Selection.PickObject(ObjectType.Subelement, "Select the source element for the association:");
                if (null != refSource)
                {
                    var elem = uiDoc.Document.GetElement(refSource);
                    // A click on a link instance selects the whole link, so a second pick asks for
                    // the element inside it, and that reference replaces the first one.
                    if (null != elem && elem is RevitLinkInstance)
                    {
                        refSource = uiDoc.Selection.PickObject(ObjectType.LinkedElement, "Select the linked element to be the source for the association:");
                    }
                    if (null != refSource)
                    {
                        Autodesk.Revit.DB.Reference refTarget = uiDoc.Selection.PickObject(ObjectType.Element, "Select the target element for the association:");
                        if (null != refTarget)
                        {
                            using (var t = new Transaction(uiDoc.Document, Resources.String_AddAssociation))
                            {
                                t.Start();
                                FailureMessage failureMessage = null;
                                try
                                {
                                    // This project id keys every repository lookup below.
                                    var projectId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(uiDoc.Document);
                                    // Guid.Empty means no rule was found. Only the first rule id
                                    // is used: with rules [A, B], the association gets a set
                                    // containing A alone.
                                    Guid idRule = Guid.Empty;
                                    if (null != LightboxCore.Engine.RulesManager)
                                    {
                                        if (LightboxCore.Engine.RulesManager.GetRulesIds().Count > 0)
                                        {
                                            idRule = LightboxCore.Engine.RulesManager.GetRulesIds()[0];
                                        }
                                    }
                                    if (idRule != Guid.Empty)
                                    {
                                        // Stays -1 when there is no repository or Add returns
                                        // null, and the command then ends without an association
                                        // and without a failure message.
                                        int setId = -1;
                                        var repository = LightboxCore.Engine.GetRulesSetRepository(projectId);
                                        if (null != repository)
                                        {
                                            // An existing rules set with this rule list is reused,
                                            // and a new one is added only when the lookup returns
                                            // a negative id.
                                            setId = repository.FindRulesSetId(new List<Guid>() { idRule });
                                            if (0 > setId)
                                            {
                                                var newSet = repository.Add(new RulesSet() { Rules = new List<Guid>() { idRule } });
                                                if (null != newSet)
                                                {
                                                    setId = newSet.Id;
                                                }
                                            }
                                        }
                                        if (setId > -1)
                                        {
                                            // Both references, including a linked source, become
                                            // id strings, and a null string sends the command to
                                            // the failure branch below.
                                            var idRefStr = Utils.GetIdFor_Reference_ToLocalElement(uiDoc.Document, refTarget);
                                            var idSourceStr = Utils.GetIdFor_Reference_ToLocalElement(uiDoc.Document, refSource);

                                            var repositoryRef = LightboxCore.Engine.GetReferencesRepository(projectId);
                                            if (null != repositoryRef)
                                            {
                                                // The association's reference points at the local
                                                // project, and that record is created the first time
                                                // it can't be found.
                                                var referenceId = LightboxCore.ReferencesRepoHelper.GetLocalProjectReferenceId(projectId);
                                                LightboxCore.Model.Reference reference = LightboxCore.ReferencesRepoHelper.FindReference(projectId, referenceId);
                                                if (null == reference)
                                                {
                                                    reference = LightboxCore.ReferencesRepoHelper.AddReferenceForLocalProject(projectId);
                                                }
                                                if (null != reference)
                                                {
                                                    // The id of the found or newly added record replaces
                                                    // the looked-up id.
                                                    referenceId = reference.Id;
                                                    if (null != idRefStr && null != idSourceStr)
                                                    {
                                                        var repositoryAssoc = LightboxCore.Engine.GetAssociationsRepository(projectId);
                                                        if (null != repositoryAssoc)
                                                        {
                                                            var repositoryReference = LightboxCore.Engine.GetReferencesRepository(projectId);
                                                            if (null != repositoryReference)
                                                            {
                                                                // The version stays 0 when the reference record
                                                                // can't be found in the repository.
                                                                int targetVersion = 0;
                                                                var targetRef = repositoryReference.FindById(referenceId);
                                                                if (null != targetRef)
                                                                {
                                                                    targetVersion = targetRef.LastKnownVersion;
                                                                }

                                                                _ = LightboxCore.AssociationsRepoHelper.AddAssociation(projectId, new Association(idRefStr, referenceId, idSourceStr, setId, targetVersion));
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        failureMessage = new FailureMessage(LightboxDB.RvtFailureMessages.CanNotCreateAssociation);
                                                    }
                                                }
                                                else
                                                {
                                                    failureMessage = new FailureMessage(LightboxDB.RvtFailureMessages.CanNotCreateAssociation);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        failureMessage = new FailureMessage(LightboxDB.RvtFailureMessages.CanNotCreateAssociationNoRuleAvailable);
                                    }
                                    // The failing elements are the two picked references; for a
                                    // linked source, its ElementId is the link instance in the
                                    // host document.
                                    if (null != failureMessage)
                                    {
                                        ICollection<ElementId> ids = new List<ElementId>();
                                        ids.Add(refSource.ElementId);
                                        ids.Add(refTarget.ElementId);
                                        failureMessage.SetFailingElements(ids);

                                        uiDoc.Document.PostFailure(failureMessage);
                                    }
                                    // The commit also runs when a failure was posted, which is
                                    // when Revit shows it.
                                    t.Commit();
                                }
                                catch (Exception exc)
                                {
                                    Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(exc.Message, "John Doe", "2021/07/26");
                                    // The exception may come after Commit, so the rollback happens
                                    // only while the transaction is still started.
                                    if (TransactionStatus.Started == t.GetStatus())
                                    {
                                        t.RollBack();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This outer catch also covers a cancelled pick, and the command still returns
                // Succeeded.
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(ex.Message, "John Doe", "2021/07/26");
            }
            return Result.Succeeded;
        }
    }
}
