/*
 * Turns the results of a connectivity check into summary counts and a tree of items in three
 * categories: errors, warnings and ignored. InitModelView clears the tree, copies the totals from
 * the JObjectConverter into ConnectivityViewModel, then adds one header item for each non-empty
 * result list, with element or node entries under it. The three toggle buttons decide which
 * categories stay visible. This works because the control plugs itself into the tree's default
 * filter as an extra filter, and the toggle command re-applies that filter.
 */
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.AnalyticalAutomationTools.ViewModel;
using Autodesk.AnalyticalAutomationTools.Logic;
using Autodesk.AnalyticalAutomationTools.Properties;

namespace Autodesk.AnalyticalAutomationTools.UI
{
    /// <summary>
    /// Interaction logic for ModelConnectivity.xaml
    /// </summary>
    public partial class ModelConnectivity : UserControl, ITreeViewFilter
    {
        #region [Properties]

        /// <summary>
        /// Get the ViewModel for Analytical Quality Checks.
        /// </summary>
        public ConnectivityViewModel View { get; } = new ConnectivityViewModel();

        #endregion

        #region [Constructors]

        /// <summary>
        /// Constructor to initialize this page.
        /// </summary>
        public ModelConnectivity()
        {
            InitializeComponent();
            // XAML bindings resolve against the view model, which exists before the constructor
            // body runs because it is created in the property initializer.
            DataContext = View;

            // Every toggle click runs OnToggleCommand, so the tree is re-filtered against the new
            // toggle states straight away.
            View.ToggleCommand = new Weave.Wpf.Commands.RelayCommand<object>(OnToggleCommand);

            // This control is attached as the additional filter only when the tree uses
            // DefaultTreeViewFilter; with any other filter type it is not attached.
            if (View.TreeView.TreeViewFilter is DefaultTreeViewFilter)
            {
                ((DefaultTreeViewFilter)View.TreeView.TreeViewFilter).AdditionalFilter = this;
            }
        }

        #endregion

        #region [Public Methods]

        /// <summary>
        /// Additional TreeView to apply TreeView Checkbox filter.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Filter(BaseItem item)
        {
            if (item is null)
            {
                return false;
            }
            // An item passes when the toggle for its category is checked. For example, with only
            // toggleButton2 checked, a Warnings item passes and an Errors or Ignored item fails.
            return (toggleButton1.IsChecked.Value && item.Category == ItemCategory.Errors)
                || (toggleButton2.IsChecked.Value && item.Category == ItemCategory.Warnings)
                || (toggleButton3.IsChecked.Value && item.Category == ItemCategory.Ignored);
        }

        /// <summary>
        /// Group converter nodes into a easy to parse Data Schema.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="converter"></param>
        public void InitModelView(Document document, JObjectConverter converter)
        {
            //Clear all children items
            View.TreeView.Children.Clear();

            // The summary figures are set before the tree is built, so they update even when the
            // document check below returns early.
            View.ConnectivityPercentage = converter.ConnectivityPercentage;
            View.ConnectedNodesCount = converter.ConnectedNodesCount;
            View.TotalNodesCount = converter.TotalNodesCount;

            // Each unconnected group counts as one error, whatever its size. For example, 3
            // unconnected nodes plus 2 groups of 5 elements give an ErrorsCount of 5, not 13.
            View.ErrorsCount = converter.UnconnectedAnalyticalNodes.Count + converter.UnconnectedGroups.Count;
            View.WarningsCount = converter.ElemsRequireBoundaryConditions.Count + converter.CloseNodes.Count;
            View.IgnoredCount = converter.FloorNodes.Count + converter.OpeningNodes.Count;

            // Without a document, element ids can't be resolved to category names, so the tree
            // stays empty and only the counts are shown.
            if (document is null || converter is null)
            {
                return;
            }

            // A header is added only for a non-empty list, so categories with no results don't
            // appear in the tree.
            if (converter.UnconnectedAnalyticalNodes.Count > 0)
            {
                var item = Properties.Resources.R134.CreateItem(null, ItemCategory.Errors);
                View.TreeView.Children.Add(item);

                for (int index = 0; index < converter.UnconnectedAnalyticalNodes.Count; index++)
                {
                    // The label joins a resource prefix with the node value, and the node value is
                    // also passed to CreateItem as the item's data.
                    var child = (Properties.Resources.R135 + " : " + converter.UnconnectedAnalyticalNodes[index]).CreateItem(converter.UnconnectedAnalyticalNodes[index], ItemCategory.Errors);
                    item.Children.Add(child);
                }
            }

            if (converter.UnconnectedGroups.Count > 0)
            {
                var item = Properties.Resources.R136.CreateItem(null, ItemCategory.Errors);
                View.TreeView.Children.Add(item);

                for (int index = 0; index < converter.UnconnectedGroups.Count; index++)
                {
                    // Group labels are numbered from 1: the group at index 0 is labelled with the
                    // R137 text and " : 1".
                    var child = ($"{Properties.Resources.R137} : {index + 1}").CreateItem(null, ItemCategory.Errors);
                    item.Children.Add(child);
                    for (int element = 0; element < converter.UnconnectedGroups[index].Count; element++)
                    {
                        // Ids that don't resolve to an element in the document are skipped.
                        // Elements with an empty category name are skipped too. A group header can
                        // therefore have fewer children than the group has ids, or none at all.
                        var revitElement = document.GetElement(converter.UnconnectedGroups[index][element]);
                        if (revitElement is object)
                        {
                            string revitElementCategoryName = revitElement.Category.Name;
                            if (!string.IsNullOrEmpty(revitElementCategoryName) == true)
                            {
                                var elementItem = (revitElementCategoryName + " : " + converter.UnconnectedGroups[index][element]).CreateItem(converter.UnconnectedGroups[index][element], ItemCategory.Errors);
                                child.Children.Add(elementItem);
                            }
                        }
                    }
                }
            }

            // Elements that need boundary conditions are listed flat under one warning header,
            // each labelled by its Revit category name and id.
            if (converter.ElemsRequireBoundaryConditions.Count > 0)
            {
                var item = Properties.Resources.R138.CreateItem(null, ItemCategory.Warnings);
                View.TreeView.Children.Add(item);

                for (int index = 0; index < converter.ElemsRequireBoundaryConditions.Count; index++)
                {
                    var revitElement = document.GetElement(converter.ElemsRequireBoundaryConditions[index]);
                    if (revitElement is object)
                    {
                        string revitElementCategoryName = revitElement.Category.Name;
                        if (!string.IsNullOrEmpty(revitElementCategoryName) == true)
                        {
                            var child = (revitElementCategoryName + " : " + converter.ElemsRequireBoundaryConditions[index]).CreateItem(converter.ElemsRequireBoundaryConditions[index], ItemCategory.Warnings);
                            item.Children.Add(child);
                        }
                    }
                }
            }

            if (converter.CloseNodes.Count > 0)
            {
                var item = Properties.Resources.R139.CreateItem(null, ItemCategory.Warnings);
                View.TreeView.Children.Add(item);

                for (int index = 0; index < converter.CloseNodes.Count; index++)
                {
                    // Sets of close nodes are numbered from 1 with the same R137 prefix as
                    // unconnected groups, but they fall under the warning category.
                    var child = ($"{Properties.Resources.R137} : {index + 1}").CreateItem(null, ItemCategory.Warnings);
                    item.Children.Add(child);
                    for (int element = 0; element < converter.CloseNodes[index].Count; element++)
                    {
                        var revitElement = document.GetElement(converter.CloseNodes[index][element]);
                        if (revitElement is object)
                        {
                            string revitElementCategoryName = revitElement.Category.Name;
                            if (!string.IsNullOrEmpty(revitElementCategoryName) == true)
                            {
                                var elementItem = (revitElementCategoryName + " : " + converter.CloseNodes[index][element]).CreateItem(converter.CloseNodes[index][element], ItemCategory.Warnings);
                                child.Children.Add(elementItem);

                            }
                        }
                    }
                }
            }

            // Floor nodes and opening nodes are only counted in IgnoredCount and listed for
            // reference. They are labelled the same way as unconnected nodes but tagged Ignored,
            // so toggleButton3 controls them.
            if (converter.FloorNodes.Count > 0)
            {
                var item = Properties.Resources.R140.CreateItem(null, ItemCategory.Ignored);
                View.TreeView.Children.Add(item);

                for (int index = 0; index < converter.FloorNodes.Count; index++)
                {
                    var child = (Properties.Resources.R135 + " : " + converter.FloorNodes[index]).CreateItem(converter.FloorNodes[index], ItemCategory.Ignored);
                    item.Children.Add(child);
                }
            }

            if (converter.OpeningNodes.Count > 0)
            {
                var item = Properties.Resources.R141.CreateItem(null, ItemCategory.Ignored);
                View.TreeView.Children.Add(item);

                for (int index = 0; index < converter.OpeningNodes.Count; index++)
                {
                    var child = (Properties.Resources.R135 + " : " + converter.OpeningNodes[index]).CreateItem(converter.OpeningNodes[index], ItemCategory.Ignored);
                    item.Children.Add(child);
                }
            }
        }

        #endregion

        #region [Methods]

        /// <summary>
        /// Needed to apply a custom TreeView filter applying by Checkbox.
        /// </summary>
        /// <param name="sender"></param>
        private void OnToggleCommand(object sender)
        {
            // The tree re-runs its filter, which calls Filter on items with the current IsChecked
            // state of each toggle.
            View.TreeView.ApplyFilter();
        }

        #endregion
    }
}
