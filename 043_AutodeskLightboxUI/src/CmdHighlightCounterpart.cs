#if UPGRADE
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using LightboxCore;
using LightboxCore.Model;
using LightboxCore.Repository;
using Autodesk.LightboxDB;
using Reference = Autodesk.Revit.DB.Reference;

namespace Autodesk.LightboxUI
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    public class CmdHighlightCounterpart : IExternalCommand
    {
        #region IExternalCommand Members

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var uiDoc = commandData.Application.ActiveUIDocument;
            IList<Reference> selectedElements = new List<Reference>();
            Dictionary<Document, ICollection<ElementId>> linkedElements = new Dictionary<Document, ICollection<ElementId>>();
            try
            {
                Reference elemRef = uiDoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Subelement, "Select an element of the association");
                if (null != elemRef)
                {
                    Element elem = uiDoc.Document.GetElement(elemRef);
                    if (null != elemRef)
                    {
                        var projId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(uiDoc.Document);
                        IAssociationsRepository assocRepo = LightboxCore.Engine.GetAssociationsRepository(projId);
                        IReferencesRepository refRepo = LightboxCore.Engine.GetReferencesRepository(projId);
                        if (assocRepo != null && refRepo != null)
                        {
                            String localElemId = Utils.GetIdFor_Reference_ToLocalElement(uiDoc.Document, elemRef);
                            if (localElemId != null && !String.IsNullOrEmpty(localElemId))
                            {
                                //local element
                                var assocs = assocRepo.FindByLocalId(localElemId);
                                if (assocs != null)
                                {
                                    foreach (Association assoc in assocs)
                                    {
                                        if (null != assoc)
                                        {
                                            var pairId = assoc.ExternalId;
                                            var reference = refRepo.FindById(assoc.ReferenceId);
                                            if (null != reference && !String.IsNullOrWhiteSpace(pairId))
                                            {
                                                if (String.IsNullOrWhiteSpace(reference.ProjectId))
                                                {
                                                    ElementId linkedId = new ElementId(-1);
                                                    if (ElementId.TryParse(pairId, out linkedId) &&
                                                        linkedId != ElementId.InvalidElementId)
                                                    {
                                                        Element linkedElem = uiDoc.Document.GetElement(linkedId);
                                                        if (null != linkedElem)
                                                        {
                                                            selectedElements.Add(new Reference(linkedElem));
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    var extReference = ExternalDataTypeManager.GetReferenceOfExternalObject(uiDoc.Document, pairId,
                                                        reference.LineageId);
                                                    if (null != extReference)
                                                    {
                                                        selectedElements.Add(extReference);
                                                    }
                                                    else
                                                    {
                                                        if (System.IO.File.Exists(reference.ProjectId))
                                                        {
                                                            ElementId linkedId = new ElementId(-1);
                                                            if (ElementId.TryParse(pairId, out linkedId) &&
                                                                linkedId != ElementId.InvalidElementId)
                                                            {
                                                                var linkedDocRef = Utils.GetReferenceInHostDocForElementInRevitLinkedInstance(uiDoc.Document,
                                                                reference.ProjectId, linkedId);
                                                                if (null != linkedDocRef)
                                                                {
                                                                    selectedElements.Add(linkedDocRef);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                bool extElement = false;
                                if (elem is RevitLinkInstance)
                                {
                                    var linkRef = elemRef;
                                    try
                                    {
                                        var selMode = Autodesk.Revit.UI.Selection.ObjectType.LinkedElement;
                                        elemRef = uiDoc.Selection.PickObject(selMode, "Select the linked rvt element of the association. Press ESC to highlight counterpart(s) of the linked model only.");
                                        extElement = null != elemRef;
                                    }
                                    catch (Exception exc)
                                    {
                                        Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(exc.Message);
                                        elemRef = linkRef;
                                    }
                                }

                                if (null != elemRef)
                                {
                                    if (extElement == true)
                                        selectedElements.Clear();

                                    int refId = -1;
                                    String elId = null;
                                    int uniqueId = 0;
                                    Utils.GetDataFor_Reference_ToExternalElement(uiDoc.Document, elemRef, ref refId,
                                        ref elId, ref uniqueId);
                                    if (refId > -1 && !String.IsNullOrEmpty(elId))
                                    {
                                        IEnumerable<Association> assocs = assocRepo.FindByExternalId(refId, elId);
                                        if (assocs != null && assocs.Any())
                                        {
                                            foreach (Association assoc in assocs)
                                            {
                                                var pairId = assoc.LocalId;
                                                if (pairId != null)
                                                {
                                                    ElementId linkedId = null;
                                                    if (ElementId.TryParse(pairId, out linkedId) &&
                                                        linkedId != ElementId.InvalidElementId)
                                                    {
                                                        var linkedElem = uiDoc.Document.GetElement(linkedId);
                                                        if (null != linkedElem)
                                                        {
                                                            selectedElements.Add(new Reference(linkedElem));
                                                        }
                                                    }
                                                }
                                            }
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
                // Normal way of exiting pick loop.
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(e.Message);
            }

            if (selectedElements.Count > 0)
            {
                uiDoc.Selection.SetReferences(selectedElements);
            }
            else
            {
                MessageBox.Show("Could not find any counterpart.", "Lightbox");
            }
            return Result.Succeeded;
        }
        #endregion
    }
}
#endif
