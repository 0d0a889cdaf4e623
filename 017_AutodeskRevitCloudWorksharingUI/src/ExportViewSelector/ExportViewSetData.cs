using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using Autodesk.Revit.DB;

namespace Autodesk.Revit.CloudWorksharing.UI.ExportViewSelector
{
    /// <summary>
    /// This class holds all the data related to a ViewSet in the UI for updating in editor of Export View Selector Dialog.
    /// A reference is kept to the originating ViewSheetSet for the comparison to see if any changes were made to it or to the list of OutputViews.
    /// </summary>
    public class ExportViewSetData : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by all instances and not synchronized, so ids stay unique only while sets are
        /// created on one thread.
        /// </summary>
        private static int mLastAutomationId = 0;

        /// <summary>
        /// INotifyPropertyChanged event required to present the data for this object in the UI.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The list of Views that represent this Set.
        /// </summary>
        private readonly List<Autodesk.Revit.DB.View> mViews;

        /// <summary>
        /// Internal use only, to store the name changed from the editor.
        /// </summary>
        private string mSetName;

        /// <summary>
        /// 'true'  = This set is to be exported also.
        /// 'false' = This set is not to be exported.
        /// </summary>
        private bool mIncluded;

        /// <summary>
        /// The list of Views that were initially present in this Set; remeber to copy the items of this list when setting this.
        /// </summary>
        private readonly IList<Autodesk.Revit.DB.View> mInitialViews;
        /// <summary>
        /// Captured once at construction as the baseline that GetIsModified compares Included
        /// against.
        /// </summary>
        readonly public bool mInitialIncludedState;

        private Brush mViewSheetSetNameColor;
        private FontWeight mViewSheetSetNameFontWeight;
        /// <summary>
        /// Null for sets made from a name. GetIsModified then skips the name comparison.
        /// </summary>
        private readonly Autodesk.Revit.DB.ViewSheetSet mViewSheetSet;

        /// <summary>
        /// A view to use as a deletion flag.
        /// </summary>
        private static readonly ElementId mDeletedViewId = new ElementId(-2L);

        /// <summary>
        /// Private initialization helper for shared data. Initializes the following:
        /// AutomationId
        /// mViews
        /// mInitialViews(empty)
        /// mInitialIncludedState
        /// Included
        /// ViewSheetSetNameColor
        /// ViewSheetSetNameFontWeight
        /// </summary>
        /// <param name="included">Initial Included state.</param>
        private ExportViewSetData(bool included)
        {
            // Pre-increment, so the first set gets id 1 and no set gets 0.
            AutomationId = ++mLastAutomationId;
            mViews = new List<View>();
            // Empty baseline for new sets. The ViewSheetSet constructor replaces it after this
            // constructor has run.
            mInitialViews = new View[0];

            // Sets both the fixed baseline and the editable flag to the same value. Going through
            // the property raises PropertyChanged, but nothing is subscribed yet.
            mInitialIncludedState = Included = included;

            // Starts with the same default name color and weight as list items.
            ViewSheetSetNameColor = ExportViewListItemData._defaultViewNameColor;
            ViewSheetSetNameFontWeight = ExportViewListItemData._defaultViewNameFontWeight;
        }

        /// <summary>
        /// Constructs an ExportViewSetData from a ViewSheetSet and a boolean; initializes the following:
        /// ViewSheetSetId
        /// ViewSheetSetName
        /// mViewSheetSet
        /// mInitialViews
        /// </summary>
        /// <param name="viewSheetSet">An existing ViewSheetSet.</param>
        /// <param name="included">True for initial exported state, false otherwise.</param>
        public ExportViewSetData(Autodesk.Revit.DB.ViewSheetSet viewSheetSet, bool included)
            : this(included)
        {
            ViewSheetSetName = viewSheetSet.Name;
            ViewSheetSetId = viewSheetSet.Id;
            // Kept so GetIsModified can compare the edited name against the set's current name,
            // read at that later moment.
            mViewSheetSet = viewSheetSet;

            // Track initial Views in a temporary list since imteration is forward only.
            mInitialViews = GetViews(viewSheetSet).ToArray<View>();

            // Add all initial Views
            mViews.AddRange(mInitialViews);
        }

        /// <summary>
        /// Constructs an "marked new" ExportViewSetData from a string name; adds mViews and sets mInitialState to false, and initializes the following:
        /// ViewSheetSetName
        /// ViewSheetSetId
        /// </summary>
        /// <param name="setName">The new name for the set.</param>
        /// <param name="included">True for initial exported state, false otherwise.</param>
        public ExportViewSetData(string setName, bool included)
            : this(included)
        {
            ViewSheetSetName = setName;
            // InvalidElementId is what makes IsNew true for this set.
            ViewSheetSetId = ElementId.InvalidElementId;
        }

        /// <summary>
        /// UniqueID used to ensure binding to an element works (some WPF tab bindings don't work with the default generated TreeViewItem.
        /// </summary>
        public int AutomationId { get; private set; }

        /// <summary>
        /// Gets the integer indicating the number of Views in this Set.
        /// </summary>
        public int Count { get { return mViews.Count; } }

        /// <summary>
        /// Gets the a View at the indicated index of this Set.
        /// </summary>
        public View GetView(int index)
        {
            // An out-of-range index returns null instead of throwing.
            if (index < 0 || index >= this.Count)
            {
                return null;
            }

            return mViews[index];
        }

        /// <summary>
        /// Copies the Views of this set to the other set.
        /// </summary>
        /// <param name="otherData"></param>
        public void AssignViewsTo(ExportViewSetData otherData)
        {
            // Copying into itself is skipped. AddView would change mViews while this foreach walks
            // it, and that throws InvalidOperationException.
            if ((otherData == null) || (otherData == this))
            {
                return;
            }

            foreach (View v in mViews)
            {
                // Views already in the target are skipped, so this merges into the target and
                // keeps the target's existing views.
                otherData.AddView(v);
            }
        }

        /// <summary>
        /// Adds this View to the set if it is not already present.
        /// </summary>
        /// <param name="view">View to add.</param>
        public void AddView(View view)
        {
            // Duplicates are found by Id through Contains, so two View objects with the same Id
            // count as one.
            if (!Contains(view))
            {
                mViews.Add(view);
            }
        }

        /// <summary>
        /// Removes the indicated View from the ViewSheetSet if it is present.
        /// </summary>
        /// <param name="view">View to remove.</param>
        public void RemoveView(View view)
        {
            if (view == null) return;
            if (view.Id == null) return;
            foreach (View v in mViews)
            {
                if (v.Id == view.Id)
                {
                    // Removing inside the foreach works only because the method returns right
                    // away. Going on with the loop would throw. At most one entry matches because
                    // AddView keeps Ids unique.
                    mViews.Remove(v);
                    return;
                }
            }
        }

        /// <summary>
        /// Checks to see if the given View is contained in this set.
        /// </summary>
        /// <param name="view">View to check for.</param>
        /// <returns>True if contained, false otherwise.</returns>
        public bool Contains(View view)
        {
            if (view == null) return false;
            if (view.Id == null) return false;
            foreach (View v in mViews)
            {
                if (v.Id == view.Id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This function determines if this set has actually been modified. You really only need it if this isn't a new set or a deleted set
        /// because those will always return true.
        /// </summary>
        /// <returns>True if this set is new, deleted, or modified. False of what it was initially.</returns>
        public bool GetIsModified()
        {
            // New and deleted sets always count as modified, whatever their views, flag or name.
            if (this.IsNew || this.IsDeleted)
            {
                return true;
            }

            // With equal counts and unique Ids, an empty Except means the same views in any order.
            // Example: initial {A,B} and now {B,A} is unmodified, but {A,C} is modified.
            if (mInitialViews.Count != mViews.Count)
            {
                return true;
            }

            if (mInitialViews.Select(v => v.Id).Except(mViews.Select(v => v.Id)).Any())
            {
                return true;
            }

            // A change to the export flag alone counts as modified. The name check that follows
            // applies only to existing sets.
            if (Included != mInitialIncludedState)
            {
                return true;
            }

            // No changes to Views, se see if the DB's name is different and return accordingly.
            return mViewSheetSet != null && ViewSheetSetName != mViewSheetSet.Name;
        }

        /// <summary>
        /// True if this is a new, otherwise false.
        /// </summary>
        public bool IsNew { get { return this.ViewSheetSetId == ElementId.InvalidElementId; } }

        /// <summary>
        /// True if this set is marked to be deleted, otherwise false.
        /// </summary>
        public bool IsDeleted { get { return this.ViewSheetSetId == mDeletedViewId; } }

        /// <summary>
        /// Mark this set to be deleted.
        /// </summary>
        public void Delete()
        {
            // Overwrites the Id, so the original Id is lost and IsNew turns false, even for a set
            // that started as new.
            this.ViewSheetSetId = mDeletedViewId;
        }

        /// <summary>
        /// Indicates if this set contains export specific data, e.g., the included state.
        /// </summary>
        public bool Included
        {
            get { return mIncluded; }
            set
            {
                // PropertyChanged is raised on every set, even when the value is unchanged.
                mIncluded = value;
                EmitPropertyChanged("Included");
            }
        }

        /// <summary>
        /// Actual name of the Set.
        /// </summary>
        public string ViewSheetSetName
        {
            get { return mSetName; }
            set
            {
                mSetName = value;
                EmitPropertyChanged("ViewSheetSetName");
            }
        }

        /// <summary>
        /// ElementId of this Set.
        /// </summary>
        public ElementId ViewSheetSetId { get; private set; }

        /// <summary>
        /// Gets a ViewSet representing the Views of this set.
        /// </summary>
        public ViewSet ViewSet
        {
            get
            {
                // A new ViewSet is built on every get, so changes to the returned set never reach
                // mViews.
                ViewSet viewSet = new ViewSet();
                foreach (View v in mViews)
                {
                    viewSet.Insert(v);
                }
                return viewSet;
            }
        }

        /// <summary>
        /// Gets or sets the color for this Views name.
        /// </summary>
        public Brush ViewSheetSetNameColor
        {
            get
            {
                return mViewSheetSetNameColor;
            }
            set
            {
                mViewSheetSetNameColor = value;
                EmitPropertyChanged("ViewSheetSetNameColor");
            }
        }

        /// <summary>
        /// Gets or sets the font weight for this Views name.
        /// </summary>
        public FontWeight ViewSheetSetNameFontWeight
        {
            get
            {
                return mViewSheetSetNameFontWeight;
            }
            set
            {
                mViewSheetSetNameFontWeight = value;
                EmitPropertyChanged("ViewSheetSetNameFontWeight");
            }
        }

        /// <summary>
        /// Helper function for forward iterating the Views.
        /// </summary>
        /// <param name="viewSheetSet">The ViewSheetSet to iterate.</param>
        /// <returns></returns>
        private IEnumerable<Autodesk.Revit.DB.View> GetViews(Autodesk.Revit.DB.ViewSheetSet viewSheetSet)
        {
            // The cast assumes every item in the sheet set's Views is a View.
            Autodesk.Revit.DB.ViewSetIterator viewIter = viewSheetSet.Views.ForwardIterator();
            while (viewIter.MoveNext())
            {
                yield return (Autodesk.Revit.DB.View)viewIter.Current;
            }
        }

        /// <summary>
        /// Internal dynamic update emitter.
        /// </summary>
        /// <param name="property"></param>
        private void EmitPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
