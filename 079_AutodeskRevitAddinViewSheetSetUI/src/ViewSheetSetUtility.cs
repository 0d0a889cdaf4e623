using Autodesk.Revit.Addin.ViewSheetSetUI.Model;
using Autodesk.Revit.Addin.ViewSheetSetUI.ViewModel;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Autodesk.Revit.Addin.ViewSheetSetUI
{
    [Transaction(TransactionMode.Manual)]
    internal static class ViewSheetSetUtility
    {
        /// <summary>
        ///     Save the view/sheet sets and related settings through view model.
        /// </summary>
        /// <param name="doc">The document</param>
        /// <param name="data">Data required for view sheet set dialog</param>
        /// <param name="viewSheetSetViewModel">Encapsulation of the modified sets and schemas</param>
        /// <param name="viewToBeDeleted">A reference to the collection of deleted sets</param>
        /// <param name="isSavingToSettings">
        ///     True if the commit action is implicitly triggered by closing the dialog.
        ///     False if it is an explicit commit by clicking OK button.
        /// </param>
        /// <returns>The transaction status, used to decide whether a commit/rollback action should be performed.</returns>
        public static TransactionStatus SaveViewSheetSets(
            Document doc,
            ViewSheetSetUIData data,
            ViewSheetSetViewModel viewSheetSetViewModel,
            ICollection<ViewSheetSetEntity> viewToBeDeleted,
            bool isSavingToSettings)
        {
            // Set suspended to true first to disable unnecessary event listeners
            viewSheetSetViewModel.Suspended = true;

            // All deletes, renames and creates below share one transaction, so a single commit
            // applies them together.
            using var transaction = new Transaction(doc, Properties.Resources.STR_SaveViewSheetSets_Transaction_Name);
            TransactionStatus status = transaction.Start();
            // If the transaction can't start, nothing has been changed, so the failed status goes
            // back to the caller after an error message.
            if (status != TransactionStatus.Started)
            {
                TaskDialog taskDialog = new TaskDialog(Properties.Resources.STR_Error);
                taskDialog.MainInstruction = Properties.Resources.STR_SaveSetFailedMessage;
                taskDialog.TitleAutoPrefix = false;
                taskDialog.Show();
                return status;
            }

            try
            {
                // Deletions run first, so a deleted set's name is free before any rename or create
                // in this pass.
                foreach (var viewSheetSet in viewToBeDeleted)
                {
                    if (false == data.Delete(viewSheetSet.ViewSheetSet.Id))
                    {
                        // Returning TransactionStatus.Error will cause the dialog to prompt the user
                        // to verify that they do indeed wish to close the dialog without saving.
                        // See the ElementSet variant of RevitFunctions.ShowDialog.
                        return TransactionStatus.Error;
                    }
                }
                // Clearing happens only after every delete succeeded. An early return leaves the
                // list intact, so the same entries are still pending.
                viewToBeDeleted.Clear();

                // Save out the data for the currently viewed viewSheetSet to Revit if requested
                if (isSavingToSettings && viewSheetSetViewModel.CurrentViewSheetSetEntity is ViewSheetSetEntity viewSheetSetEntity)
                {
                    // This tracks whether the entity must be reloaded from the element after its
                    // name or contents changed.
                    bool isChanged = false;
                    ElementId viewSheetSetId = viewSheetSetEntity.ViewSheetSet.Id;
                    // Set name if necessary
                    if (string.Compare(viewSheetSetEntity.Name, viewSheetSetEntity.ViewSheetSet.Name) != 0)
                    {
                        // A failed rename returns before any content save, so a half-applied edit
                        // of this set is never followed by more changes.
                        if (false == data.Rename(viewSheetSetId, viewSheetSetEntity.Name))
                        {
                            return TransactionStatus.Error;
                        }
                        isChanged = true;
                    }

                    // Save current view sheet sets to Revit
                    if (viewSheetSetEntity.IsAutoSort)
                    {
                        // Auto-sort saves only the IDs of printable views that are still in the
                        // set, mapped to their Revit view IDs.
                        IList<ElementId> viewIds = GetViewIdsInUI(viewSheetSetViewModel.PrintableViews, viewSheetSetEntity.ViewIds);

                        if (false == data.Save(viewSheetSetId, viewSheetSetEntity.SheetSchemaId, viewSheetSetEntity.ViewSchemaId, viewIds))
                        {
                            return TransactionStatus.Error;
                        }
                        isChanged = true;
                    }
                    else if (viewSheetSetEntity.ViewSheetSet.IsAutomatic || !viewSheetSetEntity.ViewIds.SequenceEqual(viewSheetSetEntity.ExtractViewIds(viewSheetSetEntity.ViewSheetSet)))
                    {
                        // Assembly view won't show up in the View Browser in Revit, which means ElementsOrder will not contain not print sheet if one of them is an assembly view.
                        // Avoid this by looping through the ViewIds and look it up in the doc
                        List<ElementId> viewIdsInRevit = [];
                        // The IDs are read in the set's own order because a manual set keeps the
                        // order the user arranged.
                        foreach (var viewId in viewSheetSetEntity.ViewIds)
                        {
                            // IDs with no printable view are dropped. SingleOrDefault throws if
                            // two printable views share one ID.
                            ViewEntity? ve = viewSheetSetViewModel.PrintableViews.SingleOrDefault(v => v.Id == viewId);
                            if (ve != null)
                            {
                                viewIdsInRevit.Add(ve.View.Id);
                            }
                        }
                        // This overload takes no schemas, so the set is saved in manual order.
                        if (false == data.Save(viewSheetSetId, viewIdsInRevit))
                        {
                            return TransactionStatus.Error;
                        }
                        isChanged = true;
                    }

                    // Sync the newly saved version with actual Revit database
                    if (isChanged)
                    {
                        // Reloading from the saved element keeps the entity's snapshot in step
                        // with Revit, so IsModified compares against the new state.
                        viewSheetSetEntity.CopyFrom(doc.GetElement(viewSheetSetId) as ViewSheetSet);
                    }
                }

                // Save out other newly created view sheet sets to Revit, and replace it with the new instance of ViewSheetSetEntity
                IList<IViewSheetSetEntity>? viewSheetSetEntities = viewSheetSetViewModel.ViewSheetSets;
                // This stays null unless the set being created is the one currently shown, and the
                // in-session save below depends on that.
                NewlyCreatedViewSheetSetEntity? newlyCreatedSetBackup = null;
                // ToList takes a snapshot because the loop removes and adds entries in the same
                // list.
                foreach (NewlyCreatedViewSheetSetEntity viewSheetSet in viewSheetSetEntities.OfType<NewlyCreatedViewSheetSetEntity>().ToList())
                {
                    ViewSheetSet createdViewSheetSet;
                    ElementId createdId = ElementId.InvalidElementId;
                    // If we are saving the view sheet settings normally, then we use the configuration from those newly created SheetSetEntity instance (before we revert them)
                    if (isSavingToSettings)
                    {
                        // On an OK save, the set is created with its current edits.
                        createdId = CreateViewSheetSet(
                            data,
                            viewSheetSetViewModel,
                            viewSheetSet.Name,
                            viewSheetSet.ViewIds,
                            viewSheetSet.IsAutoSort,
                            viewSheetSet.SheetSchemaId,
                            viewSheetSet.ViewSchemaId);
                    }
                    // otherwise, use the configuration the set was created with
                    else
                    {
                        // When the dialog closes without OK, a new set is still created, but from
                        // the settings it had when it was made, not later edits.
                        createdId = CreateViewSheetSet(
                            data,
                            viewSheetSetViewModel,
                            viewSheetSet.Name,
                            viewSheetSet.BornViewIds,
                            viewSheetSet.BornIsAutoSort,
                            viewSheetSet.BornSheetSchemaId,
                            viewSheetSet.BornViewSchemaId);
                    }

                    // A create that returns an invalid or non-set ID gives null here and aborts
                    // the save with Error.
                    createdViewSheetSet = doc.GetElement(createdId) as ViewSheetSet;
                    if (createdViewSheetSet == null)
                    {
                        return TransactionStatus.Error;
                    }

                    // The placeholder is replaced by an entity bound to the real element, so later
                    // saves treat it as an existing set.
                    viewSheetSetEntities.Remove(viewSheetSet);
                    ViewSheetSetEntity createdViewSheetSetEntity = new (createdViewSheetSet);
                    viewSheetSetEntities.Add(createdViewSheetSetEntity);

                    // Check if the new set is the object being active and viewed , if it is, update the current definition of the displayed view sheet set entity
                    if (viewSheetSetViewModel.CurrentViewSheetSetEntity == viewSheetSet)
                    {
                        // viewSheetSet is going to be reverted after transaction completes. Since we still want it to retain the settings shown in the dialog
                        // e.g. we don't marked out all the unchecked views in the second part,
                        // we create another instance of viewSheetSet, representing the same set in the dialog, to keep that info
                        newlyCreatedSetBackup = new(viewSheetSet.Name, viewSheetSet.ViewIds, viewSheetSet.IsAutoSort, viewSheetSet.SheetSchemaId, viewSheetSet.ViewSchemaId);
                        // The shown set is switched to the real element so the dialog keeps
                        // pointing at a valid set after the placeholder is dropped.
                        viewSheetSetViewModel.CurrentViewSheetSetEntity = createdViewSheetSetEntity;
                    }
                }

                // This sorted copy is only stored in the local variable, and the view model's list
                // is not replaced by it.
                viewSheetSetEntities = new ObservableCollection<IViewSheetSetEntity>(viewSheetSetEntities.OrderBy(vss => vss.Name));

                // Save out in-session selection if requested
                // Always save the in-session set if:
                // - it is the active set in the dialog OR
                // - the dialog is being closed without OK/Cancel.
                if (viewSheetSetViewModel.CurrentViewSheetSetEntity is InSessionViewSheetSetEntity || !isSavingToSettings)
                {
                    // Clearing the default makes the in-session selection the one restored next
                    // time.
                    data.SetDefaultViewSheetSetId(ElementId.InvalidElementId);
                    if (newlyCreatedSetBackup == null)
                    {
                        // The in-session data copies the current entity's IDs, sort mode and
                        // schemas, so it matches what the dialog shows.
                        data.SetInSessionViewIds(viewSheetSetViewModel.CurrentViewSheetSetEntity.ViewIds.ToList());
                        data.SetInSessionIsAutoSortMode(viewSheetSetViewModel.CurrentViewSheetSetEntity.IsAutoSort);
                        data.SetInSessionAutoSortSchemas(viewSheetSetViewModel.CurrentViewSheetSetEntity.SheetSchemaId,
                            viewSheetSetViewModel.CurrentViewSheetSetEntity.ViewSchemaId);
                    }
                    // If there is some newly created set, but also marked checked on the dialog, we will create that on the dialog closing (since they are born checked).
                    else
                    {
                        // The backup holds the dialog's edits to the newly created set, taken
                        // before the placeholder was replaced.
                        data.SetInSessionViewIds(newlyCreatedSetBackup.ViewIds.ToList());
                        data.SetInSessionIsAutoSortMode(newlyCreatedSetBackup.IsAutoSort);
                        data.SetInSessionAutoSortSchemas(newlyCreatedSetBackup.SheetSchemaId, newlyCreatedSetBackup.ViewSchemaId);
                    }
                }
                // Update the default, save normally
                else if (viewSheetSetViewModel.CurrentViewSheetSetEntity is ViewSheetSetEntity currentViewSheetSetEntity)
                {
                    // After an OK save with a saved set shown, that set becomes the default.
                    data.SetDefaultViewSheetSetId(currentViewSheetSetEntity.ViewSheetSet.Id);
                }
                else
                {
                    data.SetDefaultViewSheetSetId(ElementId.InvalidElementId);
                }
                // This runs last, after every create, delete and setting above has succeeded.
                data.UseCurrentElement();
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                return TransactionStatus.Error;
            }
            finally
            {
                // The view model's handlers are turned back on even when an early return or an
                // exception leaves the try block.
                viewSheetSetViewModel.Suspended = false;
            }

            // An early Error return skips this line, and disposing the uncommitted transaction
            // rolls back the partial changes.
            return transaction.Commit();
        }

        /// <summary>
        ///     Create a new element and set information.
        /// </summary>
        /// <param name="data">The encapsulation of transaction related interface</param>
        /// <param name="viewSheetSetViewModel">The general viewmodel</param>
        /// <param name="setName">The set name if requested</param>
        /// <param name="viewIds">The view ids in the new set</param>
        /// <param name="isAutoSort">
        ///     True if this is an auto sort(with schema set)
        ///     False if this is a manual sort
        /// </param>
        /// <param name="sheetSchemaId">If <code>isAutoSort</code> is True, this provides the sheet schema id</param>
        /// <param name="viewSchemaId">If <code>isAutoSort</code> is True, this provides the view schema id</param>
        /// <returns></returns>
        private static ElementId CreateViewSheetSet(ViewSheetSetUIData data, ViewSheetSetViewModel viewSheetSetViewModel, string? setName, IList<ElementId> viewIds, bool isAutoSort, ElementId sheetSchemaId, ElementId viewSchemaId)
        {
            IList<ElementId> viewIdsInRevit = GetViewIdsInUI(viewSheetSetViewModel.PrintableViews, viewIds);
            ElementId createdId;
            if (isAutoSort)
            {
                createdId = data.Create(setName, sheetSchemaId, viewSchemaId, viewIdsInRevit);
            }
            else
            {
                createdId = data.Create(setName, viewIdsInRevit);
            }
            return createdId;
        }

        /// <summary>
        /// Project out the view ids from existing view entity list.
        /// Filter criteria(V.Id is contained in old view ids) is in place.
        /// </summary>
        /// <param name="viewEntities"></param>
        /// <param name="viewIds"></param>
        /// <returns></returns>
        private static IList<ElementId> GetViewIdsInUI(IEnumerable<ViewEntity> viewEntities, IEnumerable<ElementId> viewIds)
        {
            return viewEntities.Where(ve => viewIds.Contains(ve.Id)).Select(v => v.View.Id).ToList();
        }

        /// <summary>
        ///     Get the  view/sheet list from view/sheet sets currently available.
        /// </summary>
        /// <param name="doc">The Doc</param>
        /// <returns></returns>
        public static IList<IViewSheetSetEntity> GetViewSheetSetList(Document doc, ViewSheetSetUIData data)
        {
            // With a null document the list is empty, without even the in-session entry.
            List<IViewSheetSetEntity> viewSheetSets = [];
            if (doc == null)
            {
                return viewSheetSets;
            }

            // First always create an in-session set
            IList<ElementId> sessionViewSheetSetIds = data.GetInSessionViewIds();
            // The in-session entry is always first, ahead of the saved sets in the order the
            // collector finds them.
            InSessionViewSheetSetEntity inSessionViewSheetSetEntity =
                new (sessionViewSheetSetIds, data.GetInSessionIsAutoSortMode(),
                    data.GetInSessionSheetSchemaId(), data.GetInSessionViewSchemaId());
            viewSheetSets.Add(inSessionViewSheetSetEntity);

            FilteredElementCollector fec = new FilteredElementCollector(doc);
            FilteredElementIterator fei = fec.OfClass(typeof(ViewSheetSet)).GetElementIterator();
            while (fei.MoveNext())
            {
                // Defensively filter ViewSheetSets, ignoring them for other printable views like schedule
                if (fei.Current is ViewSheetSet viewSheetSet)
                {
                    ViewSheetSetEntity viewSheetSetEntity = new (viewSheetSet);
                    viewSheetSets.Add(viewSheetSetEntity);
                }
            }
            return viewSheetSets;
        }

        /// <summary>
        ///     Get the  view/sheet list from view/sheet sets currently available.
        /// </summary>
        /// <param name="doc">The Doc</param>
        /// <returns></returns>
        public static ObservableCollection<ViewEntity> GetPrintableViews(Document? doc)
        {
            // The SortedSet orders views by ViewEntitySequenceComparer and drops any view that
            // compares equal to one already added.
            SortedSet<ViewEntity> printableViews = new (new ViewEntitySequenceComparer());
            if (doc == null)
            {
                return new ObservableCollection<ViewEntity>(printableViews);
            }
            FilteredElementCollector collector = new (doc);
            FilteredElementIterator viewIt = collector.OfClass(typeof (View)).GetElementIterator();
            while (viewIt.MoveNext())
            {
                // Defensively filter the printable items out
                if (viewIt.Current is View view && view.CanBePrinted)
                {
                    try
                    {
                        // A view whose ViewEntity constructor throws NotSupportedException is left
                        // out of the list.
                        printableViews.Add(new ViewEntity(view));
                    }
                    catch (NotSupportedException)
                    {
                        // We skip the view information because it ain't supported
                    }
                }
            }

            return new ObservableCollection<ViewEntity>(printableViews);
        }

        /// <summary>
        /// Get the sheet collection ids from given document
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static List<ElementId> GetPrintableSheetCollectionIds(Document doc)
        {
            List<ElementId> ids = [];
            if (doc == null)
            {
                return ids;
            }

            FilteredElementCollector viewCollector = new (doc);
            FilteredElementIterator viewIt = viewCollector.OfClass(typeof (SheetCollection)).GetElementIterator();
            while (viewIt.MoveNext())
            {
                // Defensively filter the printable items out
                if (viewIt.Current is SheetCollection printableItem)
                {
                    ids.Add(printableItem.Id);
                }
            }

            // The collection IDs are ordered by collection name with a culture-sensitive string
            // compare.
            ids.Sort(delegate(ElementId firstId, ElementId secondId)
            {
                if (doc.GetElement(firstId) is not SheetCollection firstSheetCollection || doc.GetElement(secondId) is not SheetCollection secondSheetCollection)
                {
                    // The IDs come from the collector, so an element that is missing or not a
                    // SheetCollection here is treated as an error.
                    throw new ArgumentException("Unexpected Null Sheet Collection.");
                }

                return firstSheetCollection.Name.CompareTo(secondSheetCollection.Name);
            });

            return ids;
        }

        /// <summary>
        /// Gets the view&sheets sheet collection name
        /// </summary>
        /// <param name="view">View or sheet</param>
        /// <returns>Name of sheet collection</returns>
        public static string GetSheetCollectionName(View view)
        {
            // Anything other than a sheet gives an empty string, so the caller's text column stays
            // blank.
            if (view == null || view is not ViewSheet)
            {
                return string.Empty;
            }
            if (view is not ViewSheet sheet)
            {
                return string.Empty;
            }
            ElementId sheetCollectionId = sheet.SheetCollectionId;
            // A sheet with no collection gives an empty string, not a lookup of an invalid ID.
            if (sheetCollectionId == ElementId.InvalidElementId)
            {
                return string.Empty;
            }

            Document doc = sheet.Document ?? throw new ArgumentException("Unexpected Null Document.");
            if (doc.GetElement(sheetCollectionId) is not SheetCollection element)
            {
                return string.Empty;
            }
            return element.Name;
        }

        /// <summary>
        /// Gets the view&sheets sheet number
        /// </summary>
        /// <param name="view">View or sheet</param>
        /// <returns>Sheet number</returns>
        public static string GetSheetNumber(View view)
        {
            if (view == null || view is not ViewSheet)
            {
                return string.Empty;
            }
            if (view is not ViewSheet sheet)
            {
                return string.Empty;
            }
            return sheet.SheetNumber;
        }

        /// <summary>
        /// Gets the view name
        /// </summary>
        /// <param name="view">View or sheet</param>
        /// <returns>View name</returns>
        public static string GetViewName(View view)
        {
            if (view == null)
            {
                return string.Empty;
            }

            // Ordinary views keep their own name, and only assembly views get the type prefix.
            if (!view.IsAssemblyView)
            {
                return view.Name;
            }

            ElementId assemblyId = view.AssociatedAssemblyInstanceId;
            if (assemblyId == ElementId.InvalidElementId)
            {
                return view.Name;
            }

            Document doc = view.Document ?? throw new ArgumentException("Unexpected Null Document.");
            Element element = doc.GetElement(assemblyId) ?? throw new ArgumentException("Unexpected Null Element.");
            // If the assembly's type can't be found, the plain view name is used.
            if (doc.GetElement(element.GetTypeId()) is not ElementType elementType)
            {
                return view.Name;
            }

            // For example, with type "Wall A" and view "Plan 1" this gives "Wall A: Plan 1".
            return string.Format("{0}: {1}", elementType.Name, view.Name);
        }

        /// <summary>
        /// Gets the sheet&assemblysheet revision
        /// </summary>
        /// <param name="view">View or sheet</param>
        /// <returns>Revision</returns>
        public static string GetSheetRevision(View view)
        {
            // Sheets with no current revision show an empty string.
            if (view is not ViewSheet sheet || sheet.GetCurrentRevision() == ElementId.InvalidElementId)
            {
                return string.Empty;
            }
            return sheet.GetRevisionNumberOnSheet(sheet.GetCurrentRevision());
        }
    }
}
