/*
 * Lets the user choose which numbering parameters, drawn from the given categories, form a
 * parametric rule, and whether matching uses geometry or per-category built-in matching. The
 * internal constructor splits the document's parameters into an available list and a selected
 * list. It then puts a filtered, name-sorted default view over the available list, which the
 * search box and the source combo box both refresh. Include and exclude handlers move items
 * between the two collections and keep a selection and the count label current, while the move
 * handlers reorder the selected list. OK copies the checkbox states into the caller's dictionary
 * and closes with a true result; Cancel closes with false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.UI.Windows;
using NumberingUI.Properties;

namespace Autodesk.NumberingUI.GUI;

public partial class ParametricRuleDialog : ChildWindow, INotifyPropertyChanged
{
	/// <summary>
	/// Host window handle, passed to SetParent in the constructor before the visual tree is built.
	/// </summary>
	private readonly nint MainWindowHandle;

	/// <summary>
	/// Used by CheckNotType to look up the element behind a parameter id.
	/// </summary>
	private readonly Autodesk.Revit.DB.Document Document;

	private bool _matchGeometry;

	private bool _parametricRule;

	private bool _fabricSheetBuitInMatching = false;

	private bool _couplerSheetBuitInMatching = false;

	private bool _rebarSheetBuitInMatching = false;

	private string _availableParamsCount;

	public ObservableCollection<ParametersSource> AvailableParameterSources { get; private set; } = new ObservableCollection<ParametersSource>();

	/// <summary>
	/// Computed once in the constructor as "more than one source" and raises no change
	/// notification.
	/// </summary>
	public bool AvailableParameterSourcesEnabled { get; private set; }

	public ObservableCollection<ParameterInfo> AvailableParameters { get; private set; } = new ObservableCollection<ParameterInfo>();

	public ObservableCollection<ParameterInfo> SelectedParameters { get; private set; } = new ObservableCollection<ParameterInfo>();

	public ParametricRuleStringDetails StringDetails { get; private set; }

	/// <summary>
	/// The constructor replaces this default with the caller's own dictionary instance, so
	/// UpdateBuiltInMatches writes results the caller can read back.
	/// </summary>
	public Dictionary<BuiltInCategory, bool> UseBuiltInMatchingForCategories { get; set; } = new Dictionary<BuiltInCategory, bool>();


	/// <summary>
	/// Visible only when manual ordering is enabled, which is also the case where the selected list
	/// is left unsorted.
	/// </summary>
	public Visibility EnableParametersManualOrdering { get; private set; } = Visibility.Hidden;


	public ParametricRuleDialog()
	{
		InitializeComponent();
	}

	public event PropertyChangedEventHandler PropertyChanged;

	public bool MatchGeometry
	{
		get
		{
			return _matchGeometry;
		}
		set
		{
			if (_matchGeometry != value)
			{
				_matchGeometry = value;
				OnPropertyChanged("MatchGeometry");
			}
		}
	}

	/// <summary>
	/// Unlike MatchGeometry, the setter has no equality check, so every assignment raises the
	/// notification and re-evaluates the OK button's enabled binding.
	/// </summary>
	public bool ParametricRule
	{
		get
		{
			return _parametricRule;
		}
		set
		{
			_parametricRule = value;
			OnPropertyChanged("ParametricRule");
			RefreshButtonBindings();
			if (_parametricRule)
			{
				// searchTextBox exists only after InitializeComponent, so this property must not
				// be set to true before that call.
				searchTextBox.Focus();
			}
		}
	}

	public bool FabricSheetBuitInMatching
	{
		get
		{
			return _fabricSheetBuitInMatching;
		}
		set
		{
			_fabricSheetBuitInMatching = value;
			OnPropertyChanged("FabricSheetBuitInMatching");
		}
	}

	public bool CouplerBuitInMatching
	{
		get
		{
			return _couplerSheetBuitInMatching;
		}
		set
		{
			_couplerSheetBuitInMatching = value;
			OnPropertyChanged("CouplerBuitInMatching");
		}
	}

	public bool RebarBuitInMatching
	{
		get
		{
			return _rebarSheetBuitInMatching;
		}
		set
		{
			_rebarSheetBuitInMatching = value;
			OnPropertyChanged("RebarBuitInMatching");
		}
	}

	public string AvailableParamsCount
	{
		get
		{
			return _availableParamsCount;
		}
		set
		{
			_availableParamsCount = value;
			OnPropertyChanged("AvailableParamsCount");
		}
	}

	internal ParametricRuleDialog(nint mainWindowHandle, ParametricRuleStringDetails stringDetails, bool enableParameterOrdering, bool matchingDialog, Autodesk.Revit.DB.Document document, IEnumerable<Autodesk.Revit.DB.NumberingParameter> parameters, bool matchByGeometry, Dictionary<BuiltInCategory, bool> useBuiltInMatchingForCategories, IList<BuiltInCategory> categoryIds)
	{
		Document = document;
		// Runs before InitializeComponent so the collections are already replaced when bindings
		// first read them; the count it computes here ignores the filter, which is installed later
		// and recounted below.
		FillDataFromDocument(document, parameters, matchByGeometry, useBuiltInMatchingForCategories, categoryIds);
		MainWindowHandle = mainWindowHandle;
		StringDetails = stringDetails;
		EnableParametersManualOrdering = (enableParameterOrdering ? Visibility.Visible : Visibility.Hidden);
		SetParent(mainWindowHandle);
		InitializeComponent();
		// Only matching dialogs decide the geometry checkbox's visibility; otherwise it keeps its
		// markup default.
		if (matchingDialog)
		{
			CalculateVisibilityForRegularGeometryMatching(categoryIds);
		}
		if (useBuiltInMatchingForCategories.Count > 0)
		{
			FillValueForBuiltInCheckBoxes(useBuiltInMatchingForCategories);
		}
		DataContext = this;
		availableParameterList.DataContext = this;
		selectedParameterList.DataContext = this;
		availableParametersComboBox.DataContext = this;
		// The default view is shared per collection, so every later
		// GetDefaultView(AvailableParameters).Refresh() reuses this filter and name sort.
		CollectionView collectionView = (CollectionView)CollectionViewSource.GetDefaultView(AvailableParameters);
		collectionView.Filter = FilterAvailableParametersInterface;
		collectionView.SortDescriptions.Add(new SortDescription
		{
			PropertyName = "Name",
			Direction = ListSortDirection.Ascending
		});
		// With manual ordering on, the selected list shows collection order, so Move handlers
		// change what the user sees; with it off, name sorting hides any reordering.
		if (!enableParameterOrdering)
		{
			((CollectionView)CollectionViewSource.GetDefaultView(SelectedParameters)).SortDescriptions.Add(new SortDescription
			{
				PropertyName = "Name",
				Direction = ListSortDirection.Ascending
			});
		}
		// Selecting the first source makes the filter limit the list by source from the first
		// display.
		availableParametersComboBox.SelectedIndex = 0;
		AvailableParameterSourcesEnabled = AvailableParameterSources.Count > 1;
		UpdateAvailableParamsCount();
		// Any preselected parameters mean an existing parametric rule, so the rule is switched on
		// and the first selected item is highlighted.
		if (SelectedParameters.Count != 0)
		{
			ParametricRule = true;
			searchTextBox.Focus();
			selectedParameterList.SelectedIndex = 0;
		}
		availableParameterList.SelectedIndex = 0;
	}

	/// <summary>
	/// For each of three fixed category keys that the dictionary holds, shows the matching checkbox
	/// or grid and copies in its stored value; absent keys leave their control hidden.
	/// </summary>
	private void FillValueForBuiltInCheckBoxes(Dictionary<BuiltInCategory, bool> useBuiltInMatchingForCategories)
	{
		if (useBuiltInMatchingForCategories.ContainsKey((BuiltInCategory)(-2009000L)))
		{
			RebarBuitInMatchingGrid.Visibility = Visibility.Visible;
			RebarBuitInMatching = useBuiltInMatchingForCategories[(BuiltInCategory)(-2009000L)];
		}
		if (useBuiltInMatchingForCategories.ContainsKey((BuiltInCategory)(-2009060L)))
		{
			CouplerBuitInMatchingCheckbox.Visibility = Visibility.Visible;
			CouplerBuitInMatching = useBuiltInMatchingForCategories[(BuiltInCategory)(-2009060L)];
		}
		if (useBuiltInMatchingForCategories.ContainsKey((BuiltInCategory)(-2009016L)))
		{
			FabricSheetBuitInMatchingCheckbox.Visibility = Visibility.Visible;
			FabricSheetBuitInMatching = useBuiltInMatchingForCategories[(BuiltInCategory)(-2009016L)];
		}
	}

	/// <summary>
	/// Hides the geometry checkbox as soon as any requested category is in the fixed list and
	/// returns early; for example, an empty categoryIds skips the loop and leaves it Visible.
	/// </summary>
	private void CalculateVisibilityForRegularGeometryMatching(IList<BuiltInCategory> categoryIds)
	{
		List<BuiltInCategory> list = new List<BuiltInCategory>
		{
			(BuiltInCategory)(-2009000L), (BuiltInCategory)(-2009060L), (BuiltInCategory)(-2009016L), (BuiltInCategory)(-2001327L), (BuiltInCategory)(-2009630L), (BuiltInCategory)(-2000160L), (BuiltInCategory)(-2002000L), (BuiltInCategory)(-2008107L), (BuiltInCategory)(-2000833L), (BuiltInCategory)(-2008185L),
			(BuiltInCategory)(-2009017L), (BuiltInCategory)(-2009009L), (BuiltInCategory)(-2009003L), (BuiltInCategory)(-2005203L), (BuiltInCategory)(-2005202L), (BuiltInCategory)(-2005201L), (BuiltInCategory)(-2009662L), (BuiltInCategory)(-2009657L), (BuiltInCategory)(-2009046L), (BuiltInCategory)(-2003200L),
			(BuiltInCategory)(-2003600L)
		};
		foreach (BuiltInCategory categoryId in categoryIds)
		{
			if (list.Contains(categoryId))
			{
				MachGeometryCheckbox.Visibility = Visibility.Hidden;
				return;
			}
		}
		MachGeometryCheckbox.Visibility = Visibility.Visible;
	}

	/// <summary>
	/// OkButton is still null when FillDataFromDocument calls this before InitializeComponent, so
	/// the null check skips the update rather than throwing.
	/// </summary>
	private void RefreshButtonBindings()
	{
		((OkButton != null) ? OkButton.GetBindingExpression(UIElement.IsEnabledProperty) : null)?.UpdateTarget();
	}

	/// <summary>
	/// An item passes if the current source accepts it and its name contains the search text,
	/// ignoring case; for example, "len" keeps "Length". Items that are not ParameterInfo pass only
	/// while the search box is empty.
	/// </summary>
	private bool FilterAvailableParametersInterface(object item)
	{
		string text = searchTextBox.Text;
		if (item is ParameterInfo parameterInfo)
		{
			if (availableParametersComboBox.SelectedItem is ParametersSource parametersSource && !parametersSource.AvailableParameter(parameterInfo))
			{
				return false;
			}
			CheckNotType(parameterInfo);
			if (string.IsNullOrEmpty(text))
			{
				return true;
			}
			return parameterInfo.Name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
		}
		if (string.IsNullOrEmpty(text))
		{
			return true;
		}
		return false;
	}

	private bool CheckNotType(ParameterInfo parameterInfo)
	{
		ElementId parameterId = parameterInfo.Parameter.ParameterId;
		Autodesk.Revit.DB.Element element = Document.GetElement(parameterId);
		Autodesk.Revit.DB.ParameterElement parameterElement = element as Autodesk.Revit.DB.ParameterElement;
		return true;
	}

	/// <summary>
	/// Counts by enumerating the view, so only items that pass the filter are counted; it returns 0
	/// if the default view is not a CollectionView.
	/// </summary>
	private int GetFilteredAvailableParametersCount()
	{
		if (!(CollectionViewSource.GetDefaultView(AvailableParameters) is CollectionView collectionView))
		{
			return 0;
		}
		return collectionView.Cast<object>().Count();
	}

	private void UpdateAvailableParamsCount()
	{
		int filteredAvailableParametersCount = GetFilteredAvailableParametersCount();
		// The label shows the resource prefix followed by the filtered count.
		AvailableParamsCount = $"{Resource1.String_GenericAvailableParamsListBox} {filteredAvailableParametersCount}";
	}

	private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
	{
		// Refresh re-runs the filter for every item, after which the count is recomputed from the
		// new view.
		CollectionViewSource.GetDefaultView(AvailableParameters).Refresh();
		UpdateAvailableParamsCount();
	}

	private void availableParametersComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		CollectionViewSource.GetDefaultView(AvailableParameters).Refresh();
		UpdateAvailableParamsCount();
	}

	/// <summary>
	/// Each parameter from the categories goes into exactly one list, using
	/// NumberingParameterEqualityComparer to test whether it is in the rule; a null parameters puts
	/// every one into the available list.
	/// </summary>
	private void FillDataFromDocument(Autodesk.Revit.DB.Document document, IEnumerable<Autodesk.Revit.DB.NumberingParameter> parameters, bool matchByGeometry, Dictionary<BuiltInCategory, bool> useBuiltInMatchingForCategories, IEnumerable<BuiltInCategory> categoryIds)
	{
		IEnumerable<ParameterInfo> allFromCategories = ParameterInfo.GetAllFromCategories(document, categoryIds, ElementId.InvalidElementId, true);
		List<ParameterInfo> selected = new List<ParameterInfo>();
		List<ParameterInfo> available = new List<ParameterInfo>();
		if (parameters != null)
		{
			selected = allFromCategories.Where((ParameterInfo param) => parameters.Contains(param.Parameter, new NumberingParameterEqualityComparer())).ToList();
			available = allFromCategories.Where((ParameterInfo param) => !parameters.Contains(param.Parameter, new NumberingParameterEqualityComparer())).ToList();
		}
		else
		{
			available = allFromCategories.ToList();
		}
		// Sources are built from the available list only, so they describe what can still be
		// added.
		AvailableParameterSources = new ObservableCollection<ParametersSource>(ParametersSource.GetParametersSourcesFromCategories(document, categoryIds, available));
		AvailableParameters = new ObservableCollection<ParameterInfo>(available);
		SelectedParameters = new ObservableCollection<ParameterInfo>(selected);
		MatchGeometry = matchByGeometry;
		UseBuiltInMatchingForCategories = useBuiltInMatchingForCategories;
		UpdateAvailableParamsCount();
		RefreshButtonBindings();
	}

	/// <summary>
	/// Moves the highlighted available parameter into the selected list, then keeps a nearby
	/// available item highlighted.
	/// </summary>
	private void IncludeSelButton_Click(object sender, RoutedEventArgs e)
	{
		if (!(availableParameterList.SelectedItem is ParameterInfo parameterInfo))
		{
			return;
		}
		int index = availableParameterList.SelectedIndex;
		AvailableParameters.Remove(parameterInfo);
		// The index is checked against the filtered count because the list shows the view; for
		// example, removing the last of 5 visible items (index 4) leaves 4, so the index becomes
		// 3, and an emptied view gives -1, which clears the selection.
		if (index == GetFilteredAvailableParametersCount())
		{
			index = GetFilteredAvailableParametersCount() - 1;
		}
		availableParameterList.SelectedIndex = index;
		SelectedParameters.Add(parameterInfo);
		SelectedParameters.OrderBy(parameter => parameter);
		selectedParameterList.SelectedItem = parameterInfo;
		UpdateAvailableParamsCount();
		RefreshButtonBindings();
	}

	/// <summary>
	/// Invoking through the automation peer raises the button's normal click, and only when the
	/// button is enabled.
	/// </summary>
	private void availableParameterList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
	{
		if (IncludeSelButton.IsEnabled)
		{
			ButtonAutomationPeer buttonAutomationPeer = new ButtonAutomationPeer(IncludeSelButton);
			((System.Windows.Automation.Provider.IInvokeProvider)buttonAutomationPeer.GetPattern(PatternInterface.Invoke)).Invoke();
		}
	}

	private void ExcludeSelButton_Click(object sender, RoutedEventArgs e)
	{
		if (selectedParameterList.SelectedItem is ParameterInfo parameterInfo)
		{
			int index = selectedParameterList.SelectedIndex;
			SelectedParameters.Remove(parameterInfo);
			// Same last-item adjustment as in the include handler, but against the unfiltered
			// selected count, because that list has no filter.
			if (index == SelectedParameters.Count)
			{
				index = SelectedParameters.Count - 1;
			}
			selectedParameterList.SelectedIndex = index;
			AvailableParameters.Add(parameterInfo);
			availableParameterList.SelectedItem = parameterInfo;
			// The returned item joins the filtered, sorted available view, so the count label is
			// recomputed.
			UpdateAvailableParamsCount();
			RefreshButtonBindings();
		}
	}

	private void MoveUpButton_Click(object sender, RoutedEventArgs e)
	{
		if (selectedParameterList.SelectedItem is ParameterInfo parameterInfo)
		{
			// Position in the underlying collection, which matches what is shown only when the
			// selected list is not name-sorted.
			int index = SelectedParameters.IndexOf(parameterInfo);
			if (index > 0)
			{
				SelectedParameters.Move(index, index - 1);
			}
		}
	}

	private void MoveDownButton_Click(object sender, RoutedEventArgs e)
	{
		if (selectedParameterList.SelectedItem is ParameterInfo parameterInfo)
		{
			int index = SelectedParameters.IndexOf(parameterInfo);
			// Keeps the last item in place; together with the index > 0 check above, the ends
			// never move out of range.
			if (index < SelectedParameters.Count - 1)
			{
				SelectedParameters.Move(index, index + 1);
			}
		}
	}

	private void OkButton_Click(object sender, RoutedEventArgs e)
	{
		// With the rule switched off, no parameters are returned even if some were picked.
		if (!ParametricRule)
		{
			SelectedParameters.Clear();
		}
		if (UseBuiltInMatchingForCategories.Count > 0)
		{
			UpdateBuiltInMatches();
		}
		// DialogResult is set on the hosting window, which the caller reads to tell OK from
		// Cancel.
		Window.GetWindow(this).DialogResult = true;
		Window.GetWindow(this).Close();
	}

	/// <summary>
	/// Writes back only keys already in the dictionary, so the caller's key set never changes.
	/// </summary>
	private void UpdateBuiltInMatches()
	{
		if (UseBuiltInMatchingForCategories.ContainsKey((BuiltInCategory)(-2009000L)))
		{
			UseBuiltInMatchingForCategories[(BuiltInCategory)(-2009000L)] = RebarBuitInMatching;
		}
		if (UseBuiltInMatchingForCategories.ContainsKey((BuiltInCategory)(-2009060L)))
		{
			UseBuiltInMatchingForCategories[(BuiltInCategory)(-2009060L)] = CouplerBuitInMatching;
		}
		if (UseBuiltInMatchingForCategories.ContainsKey((BuiltInCategory)(-2009016L)))
		{
			UseBuiltInMatchingForCategories[(BuiltInCategory)(-2009016L)] = FabricSheetBuitInMatching;
		}
	}

	private void CancelButton_Click(object sender, RoutedEventArgs e)
	{
		Window.GetWindow(this).DialogResult = false;
		Window.GetWindow(this).Close();
	}

	/// <summary>
	/// Callers pass explicit property names, so CallerMemberName serves only as a default.
	/// </summary>
	protected void OnPropertyChanged([CallerMemberName] string name = null)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}
}
