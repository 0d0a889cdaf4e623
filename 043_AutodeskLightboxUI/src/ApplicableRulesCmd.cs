/*
 * Binds the applicable-rules command, which lets the user edit the rules set of the associations
 * attached to one selected element. CanExecuteImpl looks the selection up as external data first
 * and falls back to a local element id. It caches the associations found and which lookup matched,
 * and ExecuteImpl depends on that cache. Execution hands detached copies to the rules dialog and
 * compares each copy's rules set id with its original by index. Only the changed associations are
 * written back, inside one Revit transaction and Lightbox unit of work.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Autodesk.LightboxDB;
using LightboxCore.Model;
using LightboxCore;
using LightboxCore.Repository;
using LightboxCoreImpl.UnitOfWork;
using System.Linq;

namespace Autodesk.LightboxUI
{
    public class ApplicableRulesCmd : LBCmdBinding
    {
        /// <summary>
        /// Set only when an enabling lookup finds associations and never cleared, so the list from
        /// the last enabled selection stays cached.
        /// </summary>
        private List<Association> _assocs = null;
        /// <summary>
        /// True when the cached list came from the local-id lookup; this is passed on to the rules
        /// dialog.
        /// </summary>
        private bool _bFromLocal = false;

        /// <summary>
        /// Constructor of the class.
        /// </summary>
        /// <param name="application"></param>
        internal ApplicableRulesCmd(UIControlledApplication application) : base(application, @"ID_COORDINATION_APPLICABLE_RULES")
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
            if (null != uiDoc && !uiDoc.Document.IsFamilyDocument)
            {
                // Any exception during the lookups is logged as a debug warning and leaves the
                // command disabled.
                try
                {
                    Selection selection = uiApp.ActiveUIDocument.Selection;
                    if (null != selection)
                    {
                        var references = selection.GetReferences();
                        if (1 == references.Count)
                        {
                            // only interested in the one exact element. not its instances, not duplicated types.
                            // but any group instance must allow the association
                            string lightboxDocId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(uiDoc.Document);
                            // An empty project id keeps the command disabled.
                            if (!string.IsNullOrEmpty(lightboxDocId))
                            {
                                var aReference = references.First();
                                int nReferenceId = -1;
                                string strExternalItemId = null;
                                int refVersion = 0;

                                Utils.GetDataFor_Reference_ToExternalElement(uiDoc.Document, aReference, ref nReferenceId, ref strExternalItemId, ref refVersion);
                                if (nReferenceId > -1 && !string.IsNullOrWhiteSpace(strExternalItemId))
                                {
                                    IAssociationsRepository assocRepo = LightboxCore.Engine.GetAssociationsRepository(lightboxDocId);
                                    if (assocRepo != null)
                                    {
                                        IEnumerable<Association> assocs = assocRepo.FindByExternalId(nReferenceId, strExternalItemId);
                                        if (null != assocs && assocs.Any())
                                        {
                                            _assocs = assocs.ToList();
                                            _bFromLocal = false;
                                            bEnableCommand = true;
                                        }
                                    }
                                }

                                // The local lookup runs only when the external lookup found
                                // nothing, so an element with both kinds of associations shows its
                                // external ones.
                                if (!bEnableCommand)
                                {
                                    var strAssocId2 = Utils.GetIdFor_Reference_ToLocalElement(uiDoc.Document, aReference);
                                    if (!string.IsNullOrWhiteSpace(strAssocId2))
                                    {
                                        IAssociationsRepository assocRepo = LightboxCore.Engine.GetAssociationsRepository(lightboxDocId);
                                        if (assocRepo != null)
                                        {
                                            IEnumerable<Association> assocs = assocRepo.FindByLocalId(strAssocId2);
                                            if (null != assocs && assocs.Any())
                                            {
                                                _assocs = assocs.ToList();
                                                _bFromLocal = true;
                                                bEnableCommand = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(e.Message, "Alex Doe", "2021/07/26");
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
            UIDocument uiDoc = uiApp?.ActiveUIDocument;
            if (null != _assocs && null != uiDoc)
            {
                // copy is the cached list itself, so the updates below change the cached
                // associations. copyToCompare holds new objects the dialog can edit without
                // touching the originals.
                var copy = _assocs;
                var copyToCompare = new List<Association>();
                foreach (var assoc in copy)
                {
                    copyToCompare.Add(new Association(assoc.LocalId,
                                                      assoc.ReferenceId,
                                                      assoc.ExternalId,
                                                      assoc.RulesSetId, 
                                                      assoc.Version));
                }

                string lightboxDocId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(uiDoc.Document);
                using (Transaction trans = new Transaction(uiDoc.Document, Autodesk.LightboxUI.Properties.Resources.String_EditAssociation))
                {
                    trans.Start();
                    using (UnitOfWork uow = new UnitOfWork(lightboxDocId, RevitRepoStorageHelper.Instance))
                    {
                        var dlg = new RulesDialog(uiApp, copyToCompare, _bFromLocal);
                        if (dlg.ShowDialog() == true)
                        {
                            bool bChanged = false;

                            var bFlags = new List<bool>();
                            // Entries are paired by index, so the dialog has to keep order and
                            // count. For example, originals with ids [2,5] and edited [2,7] flag
                            // only the second entry.
                            for (int i = 0; i < copy.Count; i++)
                            {
                                if (copy[i].RulesSetId == copyToCompare[i].RulesSetId)
                                {
                                    bFlags.Add(false);
                                }
                                else
                                {
                                    bFlags.Add(true);
                                    bChanged = true;
                                }
                            }

                            // Commits only when something changed. Otherwise the started
                            // transaction is disposed without a commit, which Revit rolls back.
                            if (bChanged)
                            {
                                var assocRepo = LightboxCore.Engine.GetAssociationsRepository(lightboxDocId);
                                if (assocRepo != null)
                                {
                                    for (int i = 0; i < copy.Count; i++)
                                    {
                                        if (bFlags[i])
                                        {
                                            // The original object receives the new id before
                                            // Update, so the cached list matches what is stored.
                                            copy[i].RulesSetId = copyToCompare[i].RulesSetId;
                                            assocRepo.Update(copy[i]);
                                        }
                                    }
                                }
                                uow.Commit();
                                trans.Commit();
                            }
                        }
                    }
                }
            }
        }
    }
}
