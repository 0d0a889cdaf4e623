/*
 * This view model drives a view sheet set picker for one Revit document. It keeps the printable
 * views and the document's sheet sets, and mirrors the chosen set's view ids into each view's
 * Included flag. The constructor loads both lists, picks a starting set and seeds the filter
 * state. That filter state is held in static members of the ViewEntity type, so it is shared by
 * every view entity. Selecting a set reverts the previous one, then reorders the views either by
 * the auto-sort schemas or with included views on top. Filter and search setters change that
 * shared state and have every view re-raise Visible, so bound rows re-evaluate themselves.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.Addin.ViewSheetSetUI.Controller;
using Autodesk.Revit.Addin.ViewSheetSetUI.Model;
using Autodesk.Revit.Addin.ViewSheetSetUI.Properties;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Autodesk.Revit.Addin.ViewSheetSetUI.ViewModel
{
    public class ViewSheetSetViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Choice order: the set matching the stored default id, but only if it is a
        /// ViewSheetSetEntity. If no default id is stored, the in-session set is used. Otherwise
        /// the first set in name order is used. A valid default id that matches nothing skips the
        /// in-session branch and falls to the first set. An empty list yields null, which the
        /// setter ignores.
        /// </summary>
        private void SetDefaultViewSheetSet(ViewSheetSetUIData data)
        {
            var defaultSetId = data.GetDefaultViewSheetSetId();
            if (defaultSetId != ElementId.InvalidElementId)
            {
                var defaultViewSheetSet = ViewSheetSets.SingleOrDefault(vss => vss.Id == defaultSetId);

                if (defaultViewSheetSet != null && defaultViewSheetSet is ViewSheetSetEntity)
                {
                    CurrentViewSheetSetEntity = defaultViewSheetSet;
                    return;
                }
            }
            // get in-session only view sets
            else if (ViewSheetSets.OfType<InSessionViewSheetSetEntity>().Any())
            {
                var inSessionViewSheetSets = ViewSheetSets.OfType<InSessionViewSheetSetEntity>();

                if (inSessionViewSheetSets.Any())
                {
                    // Single throws when more than one in-session set exists, so this branch
                    // relies on there being at most one.
                    CurrentViewSheetSetEntity = inSessionViewSheetSets.Single();
                    return;
                }
            }

            CurrentViewSheetSetEntity = ViewSheetSets.FirstOrDefault();
        }

        /// <summary>
        /// Holds three fixed items (2D, 3D, all sheets), then one item per printable sheet
        /// collection, then a last item keyed by InvalidElementId.
        /// </summary>
        private ViewFilterItem[] _viewFilterItems;

        internal ViewSheetSetViewModel(Document doc, ViewSheetSetUIData data)
        {
            // This must be assigned before SetDefaultViewSheetSet runs, because selecting a set
            // can reach SortViewIdsBySchemas, which reads it.
            _viewSheetSetUIData = data;
            // While Suspended is true, OnPropertyChanged drops every notification, so any raised
            // during loading never reach listeners.
            Suspended = true;
            PrintableViews = ViewSheetSetUtility.GetPrintableViews(doc);
            Suspended = false;

            // The sets are ordered by name, so the FirstOrDefault fallback in
            // SetDefaultViewSheetSet picks the alphabetically first set.
            ViewSheetSets = new ObservableCollection<IViewSheetSetEntity>(
                ViewSheetSetUtility.GetViewSheetSetList(doc, data)
                .OrderBy(view => view.Name));

            // This runs after both lists are filled, because the CurrentViewSheetSetEntity setter
            // walks PrintableViews and may resort them.
            SetDefaultViewSheetSet(data);

            // The HideUnCheckedViews setter returns early when the value is unchanged. This line
            // therefore keeps the shared flag in step even when selecting the set left
            // _hideUnCheckedViews false.
            ViewEntity.EnableVisble = _hideUnCheckedViews;
            ViewEntity.Show2DViews = true;
            ViewEntity.Show3DViews = true;
            ViewEntity.ShowAllSheets = true;
            ViewEntity.SearchString = string.Empty;
            _viewFilterItems = new[]
            {
                new ViewFilterItem(ViewFilterType.Show2DViews, this),
                new ViewFilterItem(ViewFilterType.Show3DViews, this),
                new ViewFilterItem(ViewFilterType.ShowAllSheets, this)
            };
            // Every collection starts shown. Each key in this dictionary gets exactly one
            // ShowCollectionSheets filter item. The extra InvalidElementId entry gets an item
            // built without a document.
            ViewEntity.ShowCollectionSheets = new Dictionary<ElementId, bool>();
            foreach (var s in ViewSheetSetUtility.GetPrintableSheetCollectionIds(doc))
            {
                ViewEntity.ShowCollectionSheets[s] = true;
                _viewFilterItems = _viewFilterItems.Append(new ViewFilterItem(ViewFilterType.ShowCollectionSheets, this, s, doc)).ToArray();
            }
            ViewEntity.ShowCollectionSheets[ElementId.InvalidElementId] = true;
            _viewFilterItems = _viewFilterItems.Append(new ViewFilterItem(ViewFilterType.ShowCollectionSheets, this, ElementId.InvalidElementId, null)).ToArray();
            DefaultSheetSchemaId = BrowserOrganization.GetCurrentBrowserOrganizationForSheets(doc).Id;
            DefaultViewSchemaId = BrowserOrganization.GetCurrentBrowserOrganizationForViews(doc).Id;
        }

        private ViewSheetSetUIData _viewSheetSetUIData;

        /// <summary>
        /// Ignores null and the current value. For example, picking a set with ViewIds {A, B} while
        /// the views are A, B and C leaves A and B included and C excluded. Every view is also
        /// marked inactive, and HideUnCheckedViews becomes true because the set is non-empty.
        /// Preview refreshing stays disabled while the Included flags change.
        /// </summary>
        public IViewSheetSetEntity CurrentViewSheetSetEntity
        {
            get => _currentViewSheetSetEntity;
            set
            {
                if (value != null && _currentViewSheetSetEntity != value)
                {
                    // The outgoing set is reverted before the switch, so edits it never saved are
                    // not carried over.
                    _currentViewSheetSetEntity?.Revert();

                    _currentViewSheetSetEntity = value;

                    DisablePreviewRefreshing = true;

                    foreach (var pv in PrintableViews)
                    {
                        pv.Active = false;
                        if (_currentViewSheetSetEntity.ViewIds.Contains(pv.Id))
                        {
                            pv.Included = true;
                        }
                        else
                        {
                            pv.Included = false;
                        }
                    }

                    DisablePreviewRefreshing = false;

                    // A set with no views shows every view; a set with views hides the unchecked
                    // ones.
                    HideUnCheckedViews = CurrentViewSheetSetEntity.ViewIds.Any();

                    resortViews();

                    OnPropertyChanged(nameof(CurrentViewSheetSetEntity));
                    OnPropertyChanged(nameof(IncludeViewCountInCurrentView));
                    OnPropertyChanged(nameof(NeedSort));
                    OnPropertyChanged(nameof(AllVisibleIncluded));
                }
            }
        }

        private IViewSheetSetEntity _currentViewSheetSetEntity;

        internal ViewFilterItem[] ViewFilterItems => _viewFilterItems;

        public ElementId DefaultSheetSchemaId { get; private set; }

        public ElementId DefaultViewSchemaId { get; private set; }
        internal bool Suspended { get; set; }

        internal bool DisablePreviewRefreshing { get; set; }

        /// <summary>
        /// Tri-state over visible views only. It returns true when all are included and false when
        /// none are. It returns null for a mix, and also when nothing is visible. For example,
        /// visible A (included) and B (not) gives null.
        /// </summary>
        public bool? AllVisibleIncluded
        {
            get
            {
                var visibleViews = PrintableViews.Where(v => v.Visible);
                if (visibleViews.Any())
                {
                    if (visibleViews.All(v => v.Included))
                    {
                        return true;
                    }
                }
                if (visibleViews.Any())
                {
                    if (!visibleViews.Any(v => v.Included))
                    {
                        return false;
                    }
                }
                return null;
            }
            // True adds every missing visible view id to the current set. False and null both
            // remove every visible view id, so an indeterminate click clears the set. Included
            // flags are refreshed only when the set actually changed.
            set
            {
                var visibleViews = PrintableViews.Where(v => v.Visible);
                var changed = false;
                if (value.HasValue && value.Value)
                {
                    foreach (var v in visibleViews)
                    {
                        if (!CurrentViewSheetSetEntity.ViewIds.Contains(v.Id))
                        {
                            CurrentViewSheetSetEntity.ViewIds.Add(v.Id);
                            changed = true;
                        }
                    }
                }
                else
                {
                    foreach (var v in visibleViews)
                    {
                        if (CurrentViewSheetSetEntity.ViewIds.Contains(v.Id))
                        {
                            CurrentViewSheetSetEntity.ViewIds.Remove(v.Id);
                            changed = true;
                        }
                    }
                }
                if (changed)
                {
                    DisablePreviewRefreshing = true;
                    reloadViews();
                    DisablePreviewRefreshing = false;
                }
                OnPropertyChanged(nameof(AllVisibleIncluded));
                OnPropertyChanged(nameof(IncludeViewCountInCurrentView));
                OnPropertyChanged(nameof(NeedSort));

            }
        }

        public int IncludeViewCountInCurrentView => PrintableViews.Count(v => v.Included);

        /// <summary>
        /// Sorting only matters once two or more views are included.
        /// </summary>
        public bool NeedSort => IncludeViewCountInCurrentView > 1;

        /// <summary>
        /// Counts views that are both active and currently visible; hidden active views are not
        /// counted.
        /// </summary>
        public int NumberOfActiveViewInCurrentView => PrintableViews.Count(v => v.Active && v.Visible);

        /// <summary>
        /// Changes the shared 2D filter, refreshes the Filter label and has every view re-raise
        /// Visible. No change is raised for Show2DViews itself.
        /// </summary>
        public bool Show2DViews
        {
            get => ViewEntity.Show2DViews;
            set
            {
                ViewEntity.Show2DViews = value;
                OnPropertyChanged(nameof(Filter));
                foreach (var pv in PrintableViews)
                {
                    pv.EmitPropertyChanged(nameof(ViewEntity.Visible));
                }
            }
        }

        public bool Show3DViews
        {
            get => ViewEntity.Show3DViews;
            set
            {
                ViewEntity.Show3DViews = value;
                OnPropertyChanged(nameof(Filter));
                foreach (var pv in PrintableViews)
                {
                    pv.EmitPropertyChanged(nameof(ViewEntity.Visible));
                }
            }
        }

        /// <summary>
        /// Equal values are ignored. True or false is pushed to every sheet collection filter item.
        /// Null, the mixed state, leaves those items as they are.
        /// </summary>
        public bool? ShowAllSheets
        {
            get => ViewEntity.ShowAllSheets;
            set
            {
                if (ViewEntity.ShowAllSheets == value)
                {
                    return;
                }

                ViewEntity.ShowAllSheets = value;
                OnPropertyChanged(nameof(Filter));
                foreach (var pv in PrintableViews)
                {
                    pv.EmitPropertyChanged(nameof(ViewEntity.Visible));
                }
                if (value.HasValue)
                    UpdateViewFilters(value, ViewFilterType.ShowCollectionSheets);
            }
        }

        /// <summary>
        /// Dictionary Except compares key/value pairs. A dictionary of the same size with identical
        /// pairs is therefore treated as no change. After a change, the all-sheets filter item is
        /// re-checked from the collection items' combined state.
        /// </summary>
        public Dictionary<ElementId, bool> ShowCollectionSheets
        {
            get => ViewEntity.ShowCollectionSheets;
            set
            {
                if (ViewEntity.ShowCollectionSheets.Count() == value.Count() && !ViewEntity.ShowCollectionSheets.Except(value).Any())
                {
                    return;
                }

                ViewEntity.ShowCollectionSheets = value;
                OnPropertyChanged(nameof(Filter));
                foreach (var pv in PrintableViews)
                {
                    pv.EmitPropertyChanged(nameof(ViewEntity.Visible));
                }
                UpdateViewFilters(isAllSheetsSelected(), ViewFilterType.ShowAllSheets);
            }
        }

        /// <summary>
        /// None is shown only when 2D, 3D and all sheets are off and ShowAllSheets is false rather
        /// than null. Example: 2D off, 3D off, ShowAllSheets null falls through to Multiselect. Any
        /// other combination apart from 2D only or 3D only also gives Multiselect.
        /// </summary>
        public string Filter
        {
            get
            {
                var showAllSheets = ShowAllSheets.HasValue && ShowAllSheets.Value;
                if (!Show2DViews && !Show3DViews && !showAllSheets)
                {
                    if (ShowAllSheets.HasValue)
                    {
                        return Resources.STR_None;
                    }
                }
                if (Show2DViews && !Show3DViews && !showAllSheets)
                {
                    return Resources.STR_Filter_2DViews;
                }
                if (Show3DViews && !Show2DViews && !showAllSheets)
                {
                    return Resources.STR_Filter_3DViews;
                }
                return Resources.STR_Multiselect;
            }
        }

        /// <summary>
        /// A change re-evaluates visibility for every view. The counts and the tri-state value
        /// depend on which views are visible, so they are re-raised too.
        /// </summary>
        public string SearchString
        {
            get => ViewEntity.SearchString;
            set
            {
                if (ViewEntity.SearchString != value)
                {
                    ViewEntity.SearchString = value;
                    foreach (var pv in PrintableViews)
                    {
                        pv.EmitPropertyChanged(nameof(ViewEntity.Visible));
                    }
                    OnPropertyChanged(nameof(AllVisibleIncluded));
                    OnPropertyChanged(nameof(IncludeViewCountInCurrentView));
                    OnPropertyChanged(nameof(NeedSort));
                }
            }
        }

        public ObservableCollection<IViewSheetSetEntity> ViewSheetSets { get; set; }

        public ObservableCollection<ViewEntity> PrintableViews { get; private set; }

        /// <summary>
        /// Only views that are not included re-raise Visible. ShowColumnHandler receives the
        /// inverse of the new value.
        /// </summary>
        public bool HideUnCheckedViews
        {
            get => _hideUnCheckedViews;
            set
            {
                if (_hideUnCheckedViews == value)
                {
                    return;
                }

                _hideUnCheckedViews = value;

                ViewEntity.EnableVisble = _hideUnCheckedViews;

                foreach (var pv in PrintableViews.Where(v => !v.Included))
                {
                    pv.EmitPropertyChanged(nameof(ViewEntity.Visible));
                }

                ReIndexIncludedViews();
                OnPropertyChanged(nameof(HideUnCheckedViews));
                OnPropertyChanged(nameof(AllVisibleIncluded));
                OnShowColumn(new ShowUnselectedListItemEventArgs(!value));
            }
        }

        /// <summary>
        /// Notifications are dropped both when nobody listens and while Suspended is true.
        /// </summary>
        internal void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null && !Suspended)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<ShowUnselectedListItemEventArgs> ShowColumnHandler;

        protected virtual void OnShowColumn(ShowUnselectedListItemEventArgs e)
        {
            ShowColumnHandler?.Invoke(this, e);
        }

        /// <summary>
        /// Resyncs each view's Included flag from the current set's ViewIds, then touches the
        /// included views.
        /// </summary>
        internal void reloadViews()
        {
            foreach (var pv in PrintableViews)
            {
                pv.Included = CurrentViewSheetSetEntity.ViewIds.Contains(pv.Id);
            }
            ReIndexIncludedViews();
        }

        /// <summary>
        /// Auto-sort sets follow their sheet and view schemas; the others put included views first,
        /// in set order.
        /// </summary>
        internal void resortViews()
        {
            if (CurrentViewSheetSetEntity.IsAutoSort)
            {
                UpdatePrintableViewsAutoSort(CurrentViewSheetSetEntity.ViewIds.ToHashSet());
            }
            else
            {
                UpdatePrintableViewsWithSelectedOnTop(CurrentViewSheetSetEntity.ViewIds);
            }
            ReIndexIncludedViews();
        }

        private bool _hideUnCheckedViews;

        /// <summary>
        /// Every path that changes Included flags or order ends here, so each included view has
        /// Touch called on it.
        /// </summary>
        private void ReIndexIncludedViews()
        {
            foreach (var v in PrintableViews.Where(pv => pv.Included))
            {
                v.Touch();
            }
        }

        /// <summary>
        /// When the schema order already matches the list, only Included flags are updated in
        /// place, with notifications. Otherwise the list is rebuilt in schema order. Each view is
        /// suspended while its Included flag is set, and views whose id is absent from the sorted
        /// ids are not re-added.
        /// </summary>
        private void UpdatePrintableViewsAutoSort(ISet<ElementId> selectedViewIds)
        {
            var sortedViewIds = SortViewIdsBySchemas(PrintableViews.Select(pv => pv.View.Id).ToList(), CurrentViewSheetSetEntity.SheetSchemaId, CurrentViewSheetSetEntity.ViewSchemaId);
            if (sortedViewIds.SequenceEqual(PrintableViews.Select(pv => pv.Id)))
            {
                foreach (var pv in PrintableViews)
                {
                    pv.Included = selectedViewIds.Contains(pv.Id);
                }
            }
            else
            {
                var items = new List<ViewEntity>();
                foreach (var vid in sortedViewIds)
                {
                    var vp = PrintableViews.FirstOrDefault(pv => pv.Id == vid);
                    if (vp != null)
                    {
                        vp.Suspended = true;
                        vp.Included = selectedViewIds.Contains(vid);
                        vp.Suspended = false;
                        items.Add(vp);
                    }
                }

                PrintableViews.Clear();
                items.ForEach(ve => PrintableViews.Add(ve));
                OnPropertyChanged(nameof(PrintableViews));
            }
        }
        /// <summary>
        /// Null or empty input returns a new empty list. Otherwise the shared in-session state of
        /// the UI data is used to do the sorting. The current state is saved, the ids and schemas
        /// are written with auto-sort on, and the ids are read back in their new order.
        /// </summary>
        public IList<ElementId> SortViewIdsBySchemas(IList<ElementId> viewIdsToOrder, ElementId sortBySheetSchemaId, ElementId sortByViewSchemaId)
        {
            if (viewIdsToOrder == null || viewIdsToOrder.Count == 0)
            {
                return Enumerable.Empty<ElementId>().ToList();
            }

            var oldInSessionViewIds = _viewSheetSetUIData.GetInSessionViewIds();
            var oldInSessionIsAutoSortMode = _viewSheetSetUIData.GetInSessionIsAutoSortMode();
            var oldInSessionSheetSchemaId = _viewSheetSetUIData.GetInSessionSheetSchemaId();
            var oldInSessionViewSchemaId = _viewSheetSetUIData.GetInSessionViewSchemaId();

            try
            {
                _viewSheetSetUIData.SetInSessionViewIds(viewIdsToOrder);
                _viewSheetSetUIData.SetInSessionAutoSortSchemas(sortBySheetSchemaId, sortByViewSchemaId);
                _viewSheetSetUIData.SetInSessionIsAutoSortMode(true);

                // The finally block runs after this value is read, so the caller gets the sorted
                // ids and the saved in-session ids, schemas and mode are restored. That restore
                // also happens if a setter throws.
                return _viewSheetSetUIData.GetInSessionViewIds();
            }
            finally
            {
                _viewSheetSetUIData.SetInSessionViewIds(oldInSessionViewIds);
                _viewSheetSetUIData.SetInSessionAutoSortSchemas(oldInSessionSheetSchemaId, oldInSessionViewSchemaId);
                _viewSheetSetUIData.SetInSessionIsAutoSortMode(oldInSessionIsAutoSortMode);
            }
        }

        /// <summary>
        /// Included views are ordered by their position in selectedViewIds. An included view whose
        /// id is not in that list gets index -1 and sorts first. Excluded views follow, ordered by
        /// ViewEntitySequenceComparer.
        /// </summary>
        private void UpdatePrintableViewsWithSelectedOnTop(IList<ElementId> selectedViewIds)
        {
            var selected = PrintableViews
                .Where(v => v.Included)
                .OrderBy(v => selectedViewIds.IndexOf(v.Id))
                .ToList();

            var sortedUnselected = PrintableViews
                .Where(v => !v.Included)
                .OrderBy(v => v, new ViewEntitySequenceComparer())
                .ToList();

            var sortedPrintableViews = selected.Concat(sortedUnselected);

            PrintableViews.Clear();
            foreach (var vp in sortedPrintableViews)
            {
                PrintableViews.Add(vp);
            }

            OnPropertyChanged(nameof(PrintableViews));
        }

        /// <summary>
        /// Collects the distinct IsChecked values of the sheet collection items. {true, false}
        /// gives null, {true} gives true, and {false} or {null} gives false.
        /// </summary>
        private bool? isAllSheetsSelected()
        {
            var selectedState = new HashSet<bool?>();
            foreach (var vsi in _viewFilterItems)
            {
                if (vsi.ViewFilterType == ViewFilterType.ShowCollectionSheets)
                {
                    selectedState.Add(vsi.IsChecked);
                }
            }
            if (selectedState.Count() > 1)
            {
                return null;
            }
            return selectedState.Contains(true);
        }

        /// <summary>
        /// Only items whose type is listed and whose state differs are changed, so unchanged items
        /// raise no IsChecked notification.
        /// </summary>
        private void UpdateViewFilters(bool? isChecked, params ViewFilterType[] filterTypes)
        {
            foreach (var vsi in _viewFilterItems)
            {
                if (filterTypes.Contains(vsi.ViewFilterType))
                {
                    if (vsi.IsChecked != isChecked)
                    {
                        vsi.IsChecked = isChecked;
                        vsi.EmitPropertyChanged(nameof(ViewFilterItem.IsChecked));
                    }
                }
            }
        }
    }
}
