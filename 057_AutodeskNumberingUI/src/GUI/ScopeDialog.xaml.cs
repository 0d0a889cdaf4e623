/*
 * Presents a dialog in which the user picks model categories to number and an output parameter
 * that is valid across all of them. The constructor builds the category list from the document's
 * schedulable categories and installs a filter predicate on the default collection view of Scopes.
 * It then loads the parameters valid for the currently checked categories and preselects the
 * parameter passed in. Typing in the filter box or toggling HideUnChecked re-runs the view filter.
 * GetAvailableNumberParametersFromCategories rebuilds the parameter list from whatever is checked
 * at that moment. OK checks that at least one category and one parameter are chosen and closes the
 * host window with a true result, while Cancel and Escape close it with false.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows;
using NumberingUI.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Category = Autodesk.Revit.DB.Category;

namespace Autodesk.NumberingUI.GUI
{
    // Interaction logic for ScopeDialog.xaml
    public partial class ScopeDialog : ChildWindow, INotifyPropertyChanged
    {
        private bool _hideUnChecked;
        /// <summary>
        /// Set in the constructor and used by the parameter queries; FillDataFromDocument runs
        /// before it is assigned and works from its argument instead.
        /// </summary>
        private readonly Document Document;
        private readonly IntPtr MainWindowHandle;
        private readonly UIApplication UIApplication;

        /// <summary>
        /// FillDataFromDocument replaces this collection wholesale, and the setter raises no change
        /// notification, so the constructor sets DataContext and the view filter only after that
        /// replacement.
        /// </summary>
        public ObservableCollection<CategoryInfo> Scopes { get; set; } = new ObservableCollection<CategoryInfo>();
        private ObservableCollection<ParameterInfo> _availableNumberingParameters = new ObservableCollection<ParameterInfo>();
        public ObservableCollection<ParameterInfo> AvailableNumberingParameters
        {
            get => _availableNumberingParameters;
            set
            {
                if (_availableNumberingParameters == value)
                    return;
                _availableNumberingParameters = value;
                OnPropertyChanged(nameof(AvailableNumberingParameters));
            }
        }

        public bool HideUnChecked
        {
            get
            {
                return _hideUnChecked;
            }
            set
            {
                if (_hideUnChecked != value)
                {
                    _hideUnChecked = value;
                    OnPropertyChanged(nameof(HideUnChecked));
                    // Refresh re-runs FilterAvailableCategoriesInInterface, which reads
                    // HideUnChecked through ConcatenateUncheckedFilter, so the field has to be
                    // updated first.
                    CollectionViewSource.GetDefaultView(Scopes).Refresh();
                }
            }
        }

        /// <summary>
        /// Set by the constructor when the passed parameter is found, and by OK;
        /// GetAvailableNumberParametersFromCategories uses it to reselect the matching item after
        /// rebuilding the list.
        /// </summary>
        internal ParameterInfo? NumberingOutputParameter { get; set; }

        public event PropertyChangedEventHandler? PropertyChanged;

        internal ScopeDialog(IntPtr mainWindowHandle, Document document, UIApplication? uiApp, IList<BuiltInCategory>? used, NumberingParameter outputParameter = null)
        {
            SetParent(mainWindowHandle);

            InitializeComponent();
            // Replaces Scopes, so the filter below must be attached afterwards, because
            // GetDefaultView returns the view of the new collection instance.
            FillDataFromDocument(document, used);

            UIApplication = uiApp;
            MainWindowHandle = mainWindowHandle;
            Document = document;
            DataContext = this;

            ScopeDiagNumberingParameterComboBox.DataContext = this;
            ScopeDiagFilterCategoriesTextBox.DataContext = this;

            ScopeDiagOkButton.Click += OkButton_Click;
            ScopeDiagCancelButton.Click += CancelButton_Click;

            if (CollectionViewSource.GetDefaultView(Scopes) is CollectionView viewSource)
                viewSource.Filter = FilterAvailableCategoriesInInterface;

            // Needs the Document field assigned above for its parameter queries;
            // NumberingOutputParameter is still null at this point, so the block below restores
            // the selection instead.
            GetAvailableNumberParametersFromCategories();

            if (outputParameter != null)
            {
                // Compares through Parameter.Equal against the given NumberingParameter; when
                // several entries match, the first is both selected and remembered, and with no
                // match nothing is selected.
                var paramsFound = AvailableNumberingParameters
                    .Where(paramInfo => paramInfo.Parameter.Equal(outputParameter))
                    .ToList();

                // No equal parameter found
                if (paramsFound.Count == 0)
                    return;
                ScopeDiagNumberingParameterComboBox.SelectedItem = paramsFound.First();
                
                NumberingOutputParameter = paramsFound.First();
            }
        }

        // Save the state of the expanded property
        private static Dictionary<string, bool> SaveExpandedState(TreeView treeView)
        {
            // Keys are category names, so two items with the same Name share one entry and the
            // later item's state is kept.
            var expandedStates = new Dictionary<string, bool>();

            foreach (var item in treeView.Items)
            {
                CategoryInfo category = item as CategoryInfo;
                expandedStates[category.Name] = category.IsExpanded;
            }

            return expandedStates;
        }

        // Restore the state of the expanded property
        private static void RestoreExpandedState(TreeView treeView, Dictionary<string, bool> expandedStates)
        {
            foreach (var item in treeView.Items)
            {
                CategoryInfo category = item as CategoryInfo;
                // Items whose names are missing from the saved map keep their current IsExpanded
                // value.
                if (expandedStates.TryGetValue(category.Name, out bool isExpanded))
                {
                    category.IsExpanded = isExpanded;
                }
            }
        }

        void ScopeDiagCategoriesTreeView_Loaded(object sender, RoutedEventArgs e)
        {
            BindIsExpected(ScopeDiagCategoriesTreeView);
        }

        private void BindIsExpected(TreeView treeView)
        {
            // Each time the generator finishes creating containers, every top-level TreeViewItem
            // is rebound two-way to its CategoryInfo.IsExpanded, so expansion changes flow both
            // ways between the row and the data object; child rows are not bound here.
            treeView.ItemContainerGenerator.StatusChanged += (_, _) =>
            {
                if (treeView.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                {
                    foreach (var item in treeView.Items)
                    {
                        if (treeView.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem treeViewItem)
                        {
                            if (item is CategoryInfo category)
                            {
                                var binding = new System.Windows.Data.Binding("IsExpanded")
                                {
                                    Source = category,
                                    Mode = BindingMode.TwoWay,
                                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                };
                                treeViewItem.SetBinding(TreeViewItem.IsExpandedProperty, binding);
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// A parameter is kept when the given source offers it and CanBeNumberingOutputParameter
        /// accepts it for the whole set of checked categories, each converted from BuiltInCategory
        /// to an ElementId; that ElementId set is rebuilt for every parameter.
        /// </summary>
        private IEnumerable<ParameterInfo> GetValidNumberingParameters(ParametersSource paramSource, List<ParameterInfo> allParams, List<BuiltInCategory> categories)
        {
            var results = new List<ParameterInfo>();
            foreach (var param in allParams)
            {
                if (!paramSource.AvailableParameter(param)) continue;
                
                // It's valid in all the categories if it's valid in all the source categories
                if (param.Parameter.CanBeNumberingOutputParameter(Document, categories.Select(ct =>new ElementId(ct)).ToHashSet()))
                    results.Add(param);
            }
            return results;
        }

        public List<BuiltInCategory> GetCheckedCategories()
        {
            // Walks one level of nesting and lists checked parents and checked children in Scopes
            // order, each parent before its children; an unchecked parent does not exclude its
            // checked children.
            var bics = new List<BuiltInCategory>();

            foreach (var category in Scopes)
            {
                if (category.IsChecked)
                    bics.Add(category.BuiltInCategory);

                if (category.Children.Count != 0)
                { 
                    foreach (var child in category.Children)
                    {
                        if (child.IsChecked)
                            bics.Add(child.BuiltInCategory);
                    }
                }
             }

            return bics;
        }

        public void GetAvailableNumberParametersFromCategories()
        {
            var bics = GetCheckedCategories();
           System.Diagnostics.Debug.Assert(bics.Count != 0);

            // With no checked category the parameter list becomes empty and no reselection is
            // attempted.
            if (bics.Count == 0)
            {
                AvailableNumberingParameters = new ObservableCollection<ParameterInfo>();
                return;
            }

            var allParameters = new List<ParameterInfo>(ParameterInfo.GetAllFromCategories(Document, bics, ElementId.InvalidElementId, false));
            var paramsSource = new List<ParametersSource>(ParametersSource.GetParametersSourcesFromCategories (Document, bics, allParameters));

            // Each assignment is a new collection instance, so the setter raises a change
            // notification every time; the list stays empty when no parameter source is found, and
            // only the first source is consulted otherwise.
            AvailableNumberingParameters = new ObservableCollection<ParameterInfo>(); // Empty it before adding new ones
            if (paramsSource.Count == 0) return;
            AvailableNumberingParameters = new ObservableCollection<ParameterInfo>(GetValidNumberingParameters(paramsSource.First(), allParameters, bics));

            // Restore Default Selection
            if (NumberingOutputParameter != null)
            {
                // Reselects the entry equal to the remembered output parameter, so the choice
                // survives a change of checked categories as long as that parameter is still valid
                // for them.
                var equalParameters = AvailableNumberingParameters
                    .Where(paramInfo => paramInfo.Parameter.Equal(NumberingOutputParameter.Parameter))
                    .ToList();

                // There is no match
                if (equalParameters.Count == 0)
                    return;
                ScopeDiagNumberingParameterComboBox.SelectedItem = equalParameters.First();
            }
        }

        /// <summary>
        /// Applies the hide-unchecked rule on top of a text-match result, where a category counts
        /// as checked if it or any direct child is checked. Example: with HideUnChecked true, an
        /// unchecked parent with one checked child passes returnValue through unchanged, while a
        /// parent with nothing checked gives false. With HideUnChecked false, returnValue is always
        /// passed through.
        /// </summary>
        private bool ConcatenateUncheckedFilter(CategoryInfo category, bool returnValue)
        {
            bool showIfUnchecked = false;
            if (!category.IsChecked)
            {
                foreach (var subcategory in category.Children)
                {
                    if (subcategory.IsChecked)
                    {
                        showIfUnchecked = true;
                        break;
                    }
                }
            }
            else
            {
                showIfUnchecked = true;
            }

            if (!HideUnChecked)
                return returnValue;
            return returnValue && showIfUnchecked;
        }

        // Predicate used as the filter of the categories view
        private bool FilterAvailableCategoriesInInterface(object item)
        {
            if (item is not CategoryInfo category) return false;

            // An empty filter text shows every category, subject only to the hide-unchecked rule.
            if (string.IsNullOrEmpty(ScopeDiagFilterCategoriesTextBox.Text))
            {
                return ConcatenateUncheckedFilter(category, true);
            }

            // Case-insensitive substring match, so typing wal matches a category named Walls.
            if (category.Name.IndexOf(ScopeDiagFilterCategoriesTextBox.Text, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return ConcatenateUncheckedFilter(category, true);
            }

            // When only a child matches, the parent row is shown, but the hide-unchecked test uses
            // that first matching child's checked state rather than the parent's.
            foreach(var subcategory in category.Children)
            {
                if (subcategory.Name.IndexOf(ScopeDiagFilterCategoriesTextBox.Text, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return ConcatenateUncheckedFilter(subcategory, true);
                }
            }

            // Passing false makes the result false whatever HideUnChecked is.
            return ConcatenateUncheckedFilter(category, false);
        }

        public void RefreshTreeView()
        {
            // Expansion states are captured by name before the refresh and written back after it,
            // so rows keep the expansion they had before filtering.
            var expandedStates = SaveExpandedState(ScopeDiagCategoriesTreeView);
            CollectionViewSource.GetDefaultView(Scopes).Refresh();
            RestoreExpandedState(ScopeDiagCategoriesTreeView, expandedStates);
        }

        private void FilterCategoriesTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            RefreshTreeView();
        }

        private void FillDataFromDocument(Document document, IList<BuiltInCategory>? used)
        {
            var myScopes = new List<CategoryInfo>();
            used ??= Array.Empty<BuiltInCategory>();
            // A debug-mode flag chooses between a flat list, in which subcategories carry their
            // parent's name, and a parent/child tree.
            bool squashChildCategories = Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("NumberingSquashScopeTreeView");

            IEnumerable<BuiltInCategory> validCategories = ViewSchedule.GetValidCategoriesForSchedule().Select(cid => (BuiltInCategory)cid.Value);
           
            // Appends one extra category to the schedulable set; the same value also appears in
            // the allowed analytical set below.
            validCategories = validCategories.Concat(new[] { (BuiltInCategory)(-2005301) });
            
            // Analytical-model categories are kept only when listed here; every other category
            // type that is not Model is dropped.
            var allowedAnalyticalCategories = new HashSet<BuiltInCategory> { (BuiltInCategory)(-2009657), (BuiltInCategory)(-2009662), (BuiltInCategory)(-2009645), (BuiltInCategory)(-2009665), (BuiltInCategory)(-2009664), (BuiltInCategory)(-2005301), (BuiltInCategory)(-2005201), (BuiltInCategory)(-2005202), (BuiltInCategory)(-2005203) };

            foreach (var bic in validCategories)
            {
                // Obtains the category from the document
                Category cat = null;
                // Some BICs a validated in schedules, but not valid to be categories (wall finish, pipe segments)
                // thus we check the category is actually valid
                try
                {
                    // Any exception from the lookup is treated the same as a null result, so the
                    // category is skipped.
                    cat = document.Settings.Categories.get_Item(bic);
                }
                catch 
                {
                    cat = null;
                }
                // To be listed, a category must be visible in the UI, valid, and accepted by
                // NumberingSchema.ValidateSteelScopeCategory.
                if (cat == null || !cat.IsVisibleInUI || !cat.IsValid || !NumberingSchema.ValidateSteelScopeCategory(cat.Id))
                    continue; // If category is not valid, skip it.

                // Analytical categories
                if (cat.CategoryType == CategoryType.AnalyticalModel)
                {
                    if (!allowedAnalyticalCategories.Contains(bic))
                        continue;
                }
                else if (cat.CategoryType != CategoryType.Model)
                    continue; // Models Categories

                if (squashChildCategories)
                    AddToScopeSquashed(cat, bic, used, myScopes);
                else
                    AddToScope(cat, bic, used, myScopes);
            }

            // Sort the available categories for the scope
            Scopes = new ObservableCollection<CategoryInfo>(myScopes.OrderBy(static c => c.Name).ToList());

            // Squashed mode produces no children, so only the top-level sort applies.
            if (squashChildCategories)
                return;

            //  Sort all the  main categories and the  children categories
            foreach (CategoryInfo category in Scopes)
            {
                if (category.Children.Count == 0) continue;
                var sortedChildren = category.Children.OrderBy(static c => c.Name);
                // Children is replaced with a sorted copy rather than sorted in place.
                category.Children = new ObservableCollection<CategoryInfo>(sortedChildren.ToList());
            }
        }

        /// <summary>
        /// Builds a two-level tree in which top-level categories go straight into myScopes and a
        /// subcategory is added under its parent, creating the parent entry on demand. Example: if
        /// a subcategory arrives before its parent, the parent is created from cat.Parent with its
        /// own used flag. When the parent's own turn comes, the Id check finds it and adds nothing.
        /// </summary>
        private void AddToScope(Category cat, BuiltInCategory bic, IList<BuiltInCategory> used, List<CategoryInfo> myScopes)
        {
            string name = cat.Name;

            bool isUsed = used.Contains(bic);

            // If its a parent category, there is no parent to add it to, so we create it
            if (cat.Parent == null)
            {
                if (!myScopes.Where(item => item.Id == cat.Id).Any())
                    myScopes.Add(new CategoryInfo(bic, cat.Id, name, this, isUsed));
            }
            else
            {
                // It's not in the scope, we need to add it
                var isParentCategoryAlreadyAdded = myScopes.Where(p => p.Id == cat.Parent.Id);
                if (isParentCategoryAlreadyAdded.Count() == 0)
                {
                    var parentIsUsed = used.Contains(cat.Parent.BuiltInCategory);
                    myScopes.Add(new CategoryInfo(cat.Parent.BuiltInCategory, cat.Parent.Id, cat.Parent.Name, this, parentIsUsed));
                }

                // Parent category guaranteed have been added already
                var parentCategory = myScopes.Where(p => p.Id == cat.Parent.Id).First();
                parentCategory.Children.Add(new CategoryInfo(bic, cat.Id, name, this, isUsed));
            }
        }

        /// <summary>
        /// Adds every category as a top-level entry; a subcategory B under parent A is named A - B,
        /// so the parent stays visible in the flat list.
        /// </summary>
        private void AddToScopeSquashed(Category cat, BuiltInCategory bic, IList<BuiltInCategory> used, List<CategoryInfo> myScopes)
        {
            string name = cat.Name;

            if (cat.Parent != null)
                name = $"{cat.Parent.Name} - {cat.Name}";

            bool isUsed = used.Contains(bic);
            myScopes.Add(new CategoryInfo(bic, cat.Id, name, this, isUsed));
        }

        /// <summary>
        /// Each failed check shows an error dialog and returns without closing, so the user can
        /// correct the choice. NumberingOutputParameter is overwritten from the combo box and
        /// becomes null when nothing is selected.
        /// </summary>
        void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (GetCheckedCategories().Count == 0)
            {
                TaskDialog error = new(Resource1.String_GenericError);
                error.TitleAutoPrefix = false;
                error.MainInstruction = Resource1.String_ScopeDialogErrorCategoryMI;
                error.MainContent = Resource1.String_ScopeDialogErrorCategoryMC;
                error.Show();
                return;
            }

            NumberingOutputParameter = ScopeDiagNumberingParameterComboBox.SelectedItem as ParameterInfo;
            if (NumberingOutputParameter == null)
            {
                TaskDialog error = new(Resource1.String_GenericError);
                error.TitleAutoPrefix = false;
                error.MainInstruction = Resource1.String_ScopeDialogErrorOutputParamMI;
                error.MainContent = Resource1.String_ScopeDialogErrorOutputParamMC;
                error.Show();
                return;
            }

            // DialogResult is set on the hosting Window before it is closed: true here and false
            // on Cancel.
            Window.GetWindow(this).DialogResult = true;
            Window.GetWindow(this).Close();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // Escape takes the same path as Cancel, after the base handler has run.
            if (e.Key == Key.Escape)
            {
                CancelButton_Click(this, new RoutedEventArgs());
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).DialogResult = false;
            Window.GetWindow(this).Close();
        }

        protected void OnPropertyChanged([CallerMemberName] string? name = null)
        {
            // Callers pass the name explicitly with nameof; without an argument the calling
            // member's name is used.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
