/*
 * Models a view/sheet set in three forms that share one abstract base: one not yet saved, one
 * wrapping a Revit ViewSheetSet, and a fixed in-session set. The base holds the editable sort
 * state (auto-sort flag, sheet and view organisation ids, ordered view ids), and each subclass
 * decides how Name, Id, IsModified and Revert behave against that state.
 * NewlyCreatedViewSheetSetEntity compares against snapshots taken in its constructor, while
 * ViewSheetSetEntity re-reads the wrapped Revit set on each check. Only the Name setters raise
 * PropertyChanged; the sort properties are plain auto-properties and raise nothing.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Autodesk.Revit.Addin.ViewSheetSetUI.Model
{
    public abstract class AbstractViewSheetSetEntity : IViewSheetSetEntity, INotifyPropertyChanged
    {
        public abstract string Name 
        { 
            get; 
            set;

        }

        public abstract bool InSession 
        { 
            get;
        }

        public abstract ElementId Id 
        { 
            get;
        }

        public abstract bool IsModified 
        { 
            get; 
        }

        public IList<ElementId> ViewIds 
        { 
            get; set; 
        }

        public bool IsAutoSort 
        { 
            get; set; 
        }

        public ElementId ViewSchemaId 
        { 
            get; set; 
        }

        public ElementId SheetSchemaId 
        { 
            get; set; 
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Projects the set's OrderedViewList to element ids, keeping its order, into a new list on
        /// each call, so callers can edit the result without touching the Revit set.
        /// </summary>
        public List<ElementId> ExtractViewIds(IViewSheetSet viewSheetSet)
        {
            List<ElementId> ids = new List<ElementId>(viewSheetSet.OrderedViewList.Select<View, ElementId>(
                    view => {
                        return view.Id;
                    })
                );
            return ids;
        }

        public abstract void Revert();

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, and the call is a no-op.
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


    }

    public class NewlyCreatedViewSheetSetEntity : AbstractViewSheetSetEntity
    {
        private string _name;

        public bool BornIsAutoSort 
        { 
            get; 
        }

        public ElementId BornSheetSchemaId 
        { 
            get;
        }
        
        public ElementId BornViewSchemaId 
        { 
            get;
        }
        public IList<ElementId> BornViewIds 
        { 
            get;
        }

        public NewlyCreatedViewSheetSetEntity
            (      
                string              name,
                IList<ElementId>    viewIds,
                bool                isAutoSort,
                ElementId           sheetSchemaId,
                ElementId           viewSchemaId
            )
            :base()
        {
            // Assigns the backing field directly, so construction raises no PropertyChanged.
            _name = name;
            IsAutoSort = isAutoSort;
            SheetSchemaId = sheetSchemaId;
            ViewSchemaId = viewSchemaId;
            // ViewIds and BornViewIds get separate copies, so edits to ViewIds cannot alter the
            // snapshot or the caller's list.
            ViewIds = new List<ElementId>(viewIds);

            // The Born* values are the snapshot that Revert restores; they are read-only after
            // construction.
            BornIsAutoSort = isAutoSort;
            BornSheetSchemaId = sheetSchemaId;
            BornViewSchemaId = viewSchemaId;
            BornViewIds = new List<ElementId>(viewIds);
        }

        public override string Name
        {
            get
            {
                return _name;
            }

            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public override bool InSession
        {
            get
            {
                return false;
            }
        }

        public override ElementId Id 
        {
            get
            {
                // The set is not in the document yet, so it has no element id.
                return ElementId.InvalidElementId;
            }
        }
        
        public override bool IsModified
        {
            get
            {
                // An unsaved set always counts as modified.
                return true;
            }
        }

        public override void Revert()
        {
            // Name is not part of the snapshot and is left unchanged by Revert.
            IsAutoSort = BornIsAutoSort;
            SheetSchemaId = BornSheetSchemaId;
            ViewSchemaId = BornViewSchemaId;
            // Copies again, so later edits to ViewIds do not change BornViewIds.
            ViewIds = new List<ElementId>(BornViewIds);
        }
    }

    public class ViewSheetSetEntity : AbstractViewSheetSetEntity
    {
        private string _name;

        public ViewSheetSetEntity(ViewSheetSet viewSheetSet)
        {
            CopyFrom(viewSheetSet);
        }

        /// <summary>
        /// Overwrites all local state, including the wrapped reference, from the given Revit set;
        /// Name is set through the field, so no PropertyChanged is raised.
        /// </summary>
        public void CopyFrom(ViewSheetSet viewSheetSet)
        {
            ViewSheetSet = viewSheetSet;

            IsAutoSort = viewSheetSet.IsAutomatic;
            SheetSchemaId = viewSheetSet.SheetOrganizationId;
            ViewSchemaId = viewSheetSet.ViewOrganizationId;
            _name = viewSheetSet.Name;
            ViewIds = ExtractViewIds(viewSheetSet);
        }

        public override string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public override bool InSession
        {
            get
            {
                return false;
            }
        }

        public override ElementId Id
        {
            get
            {
                return ViewSheetSet.Id;
            }
        }

        /// <summary>
        /// Id, IsModified and Revert all read this reference, so it must be set before they are
        /// used.
        /// </summary>
        public ViewSheetSet ViewSheetSet 
        { 
            get; set; 
        }

        public override bool IsModified
        {
            get
            {
                // Reads the current ids from the document on every call instead of caching them.
                var viewIds = ExtractViewIds(ViewSheetSet);

                // A different name always counts as a change. With auto sort, order is ignored:
                // only the organisation ids and membership count, so local [A,B] against document
                // [B,A] gives two empty Except results and no change. With manual sort,
                // SequenceEqual makes the same pair a change because the order differs.
                return (_name != ViewSheetSet.Name) ||
                         ((IsAutoSort) && (
                          ViewSchemaId != ViewSheetSet.ViewOrganizationId ||
                          SheetSchemaId != ViewSheetSet.SheetOrganizationId   ||
                          ViewIds.Except(viewIds).Count() > 0 ||
                          viewIds.Except(ViewIds).Count() > 0
                          )
                      ||
                         ((!IsAutoSort) &&
                          !ViewIds.SequenceEqual(viewIds)
                          ));
            }
            
        }

        public override void Revert()
        {
            // Restores the sort state from the wrapped set; the locally edited Name is kept.
            IsAutoSort = ViewSheetSet.IsAutomatic;
            SheetSchemaId = ViewSheetSet.SheetOrganizationId;
            ViewSchemaId = ViewSheetSet.ViewOrganizationId;
            ViewIds = ExtractViewIds(ViewSheetSet);
        }
    }

    public class InSessionViewSheetSetEntity : AbstractViewSheetSetEntity
    {

        public InSessionViewSheetSetEntity(IList<ElementId> viewIds, bool isAutoSort, ElementId sheetSchemaId, ElementId viewSchemaId)
            : base()
        {
            IsAutoSort = isAutoSort;
            SheetSchemaId = sheetSchemaId;
            ViewSchemaId = viewSchemaId;
            // Keeps the caller's list reference without copying, so later changes to that list
            // show up here.
            ViewIds = viewIds;
        }
        
        public override string Name
        {
            get
            {
                // The display name comes from localized resources and is the same for every
                // instance.
                return Properties.Resources.STR_InSession;
            }

            set
            {
                // Any assignment throws, even one that repeats the current name.
                throw new InvalidOperationException("Can not change a in-session set's name");
            }
        }


        public override bool InSession
        {
            get
            {
                return true;
            }
        }


        public override ElementId Id
        {
            get
            {
                return ElementId.InvalidElementId;
            }
        }

        public override bool IsModified
        {
            get
            {
                // Never reports a change, and Revert below does nothing to match.
                return false;
            }
        }

        public override void Revert()
        {
            return;
        }
    }
}
