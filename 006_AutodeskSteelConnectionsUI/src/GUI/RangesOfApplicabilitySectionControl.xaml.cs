/*
 * Edits the section and material conditions that one input member contributes to the selected row
 * of an applicability ranges table. On load or data-context change, ReadDataAll rebuilds the
 * condition descriptors from the current InputMemberData, and UpdateAll then refills the section
 * shape mode, the family and type lists and the material list from the Revit document. Check-box
 * and combo handlers write user choices back through those descriptors. The radio-button handlers
 * strip the conditions of the mode being left from the row. The updateInProgress flag is shared by
 * all of them so that selection changes made by the code itself are not written back as user
 * edits.
 */
using Autodesk.AdvanceSteel.ApplicabilityRanges;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure.StructuralSections;
using Autodesk.Revit.UI;
using Autodesk.Revit.WPFFramework.Controls;
using Autodesk.SteelConnectionsDB;
using Autodesk.SteelConnectionsUI.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.SteelConnectionsUI.GUI
{
	public partial class RangesOfApplicabilitySectionControl : UserControl, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises PropertyChanged for the named property; with no name given, the caller's member
		/// name is used.
		/// </summary>
		protected void OnPropertyChanged([CallerMemberName] string name = null)
		{
			// Copies the delegate to a local first, so the null check and the call act on the same
			// subscriber list.
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		/// <summary>
		/// Builds a new list on every read, one entry per key of the supported-shapes map, so
		/// indexes from SectionShapeIdx refer to that key order.
		/// </summary>
		public List<SectionShapeUI> SectionShapes
		{
			get
			{
				return SectionShapeUtils.SUPPORTED_SECTION_SHAPES.Keys.Select((StructuralSectionShape shape) => new SectionShapeUI(shape)).ToList<SectionShapeUI>();
			}
		}

		public int SectionShapeIdx
		{
			// Returns -1 when there is no shape descriptor (no context read yet) and 0 when the
			// stored shape is unset or not positive. Otherwise it returns the list position whose
			// shape value equals the stored integer, or -1 from FindIndex if none matches.
			get
			{
				int index = -1;
				if (this.rangeSectionShape != null)
				{
					index = 0;
					int? shapeEnum = this.rangeSectionShape.FixedVal as int?;
					if (shapeEnum != null && shapeEnum.GetValueOrDefault() > 0)
					{
						index = this.SectionShapes.FindIndex((SectionShapeUI shape) => (int)shape.SectionShapeVal == shapeEnum);
					}
				}
				return index;
			}
			set
			{
				// The setter indexes the list directly, so the value must lie between 0 and the
				// shape count minus one; a -1 pushed back from the view would throw here.
				SectionShapeUI sshape = this.SectionShapes[value];
				// Changes are only stored in section-shape mode; otherwise the selection is
				// ignored and nothing is written.
				if (this.rangeSectionShape != null && this.BySectionShape)
				{
					// The parameter rows are replaced with those of the new shape before the shape
					// itself is stored.
					this.RangeSectionParams = RangesUtils.GetParamsForShape(sshape.SectionShapeVal, this.rangesUi, this.context.InputMemberNumber);
					// A negative shape value clears the stored shape rather than saving the
					// negative number.
					if ((int)sshape.SectionShapeVal >= 0)
					{
						this.rangeSectionShape.FixedVal = new int?((int)sshape.SectionShapeVal);
					}
					else
					{
						this.rangeSectionShape.FixedVal = null;
					}
					// Notified here because both the shape and the parameter list it depends on
					// have just changed.
					this.OnPropertyChanged("HaveSectionShapeParams");
				}
			}
		}

		private RuleApplicabilityRangeRow RangesRow
		{
			get
			{
				// Finds the table row whose key is the item currently selected in the ranges list;
				// yields null when no row matches.
				return ((IEnumerable<RuleApplicabilityRangeRow>)this.rangesUi.RangeTable.Rows).FirstOrDefault((RuleApplicabilityRangeRow row) => row.Key == this.rangesUi.RangesListData.SelectedItem);
			}
		}

		public List<RangeParameterDescriptor> RangeSectionParams
		{
			get
			{
				return this.rangeSectionParams;
			}
			set
			{
				this.rangeSectionParams = value;
				this.OnPropertyChanged("RangeSectionParams");
			}
		}

		public bool HaveSectionShapeParams
		{
			get
			{
				// True when the shape condition is set or at least one of its shape parameters is
				// set; either one counts.
				return ((this.rangeSectionShape != null) && this.rangeSectionShape.IsSet) || ((this.rangeSectionParams != null) && this.rangeSectionParams.Count((RangeParameterDescriptor rpd) => rpd.IsSet) > 0);
			}
		}

		public bool HaveSectionFamilyOrTypes
		{
			get
			{
				// True when either the family condition or the section-types condition is set.
				return ((this.rangeSectionFamily != null) && this.rangeSectionFamily.IsSet) || ((this.rangeSectionTypes != null) && this.rangeSectionTypes.IsSet);
			}
		}

		public bool BySectionShape
		{
			get
			{
				return this.bySectionShape;
			}
			// Raises the notification only on a real change, so re-assigning the same mode does
			// not refresh bound controls.
			set
			{
				if (this.bySectionShape != value)
				{
					this.bySectionShape = value;
					this.OnPropertyChanged("BySectionShape");
				}
			}
		}

		public bool HaveMaterials
		{
			get
			{
				return this.haveMaterials;
			}
			private set
			{
				if (this.haveMaterials != value)
				{
					this.haveMaterials = value;
					this.OnPropertyChanged("HaveMaterials");
				}
			}
		}

		public RangesOfApplicabilitySectionControl()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Reacts only after the control is loaded; before that OnLoad performs the first read.
		/// </summary>
		private void My_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (base.IsLoaded)
			{
				// Commits any cell edit still open in the parameter grid before the descriptors
				// are rebuilt for the new context.
				if (this.rangeSectionParams?.Count > 0)
				{
					this.dgSectionShapeParamsRange.CommitEdit();
				}
				this.ReadDataAll();
				this.UpdateAll();
			}
		}

		private void OnLoad(object sender, RoutedEventArgs e)
		{
			this.ReadDataAll();
			this.UpdateAll();
		}

		/// <summary>
		/// Does nothing without a context. The whole refill runs with updateInProgress set, so
		/// selection events raised while lists are rebuilt are not treated as user edits.
		/// </summary>
		private void UpdateAll()
		{
			if (this.context == null)
			{
				return;
			}
			this.updateInProgress = true;
			this.PopulateSectionShapes();
			this.PopulateSectionAndFamilyTypes();
			this.PopulateMaterials();
			// Expander states come from static properties on RangesOfApplicabilityDataUI, so they
			// are restored the same way for every member shown.
			this.ExpanderSection.IsExpanded = RangesOfApplicabilityDataUI.SectionExpanded;
			this.ExpanderMaterial.IsExpanded = RangesOfApplicabilityDataUI.MaterialExpanded;
			this.updateInProgress = false;
		}

		private void ReadDataAll()
		{
			// A data context that is not InputMemberData, or a ranges list with nothing selected,
			// leaves context null. UpdateAll and the remove handlers then do nothing.
			this.context = (base.DataContext as InputMemberData);
			if (this.context != null && this.context.Parent.parent.RangesListData.EmptySelection)
			{
				this.context = null;
			}
			if (this.context != null)
			{
				this.rangesUi = this.context.Parent.parent;
				// Each descriptor is keyed by a condition property plus this member's number, so
				// it reads and writes only this member's part of the row.
				this.rangeSectionShape = new RangeParameterDescriptor(SectionShapeUtils.CondSectionShapeProp, this.rangesUi, this.context.InputMemberNumber);
				// An unset shape is passed on as -1 so that GetParamsForShape is still called with
				// a defined shape value.
				StructuralSectionShape sshape = new SectionShapeUI((StructuralSectionShape)(this.rangeSectionShape.FixedVal ?? -1)).SectionShapeVal;
				this.RangeSectionParams = RangesUtils.GetParamsForShape(sshape, this.rangesUi, this.context.InputMemberNumber);
				this.rangeSectionFamily = new RangeParameterDescriptor(SectionShapeUtils.CondSectionFamilyProp, this.rangesUi, this.context.InputMemberNumber);
				this.rangeSectionTypes = new RangeParameterDescriptor(SectionShapeUtils.CondSectionTypesProp, this.rangesUi, this.context.InputMemberNumber);
				this.rangeMaterials = new RangeParameterDescriptor(SectionShapeUtils.CondMaterialProp, this.rangesUi, this.context.InputMemberNumber);
				this.HaveMaterials = this.rangeMaterials.IsSet;
				this.OnPropertyChanged("SectionShapeIdx");
				this.OnPropertyChanged("HaveSectionShapeParams");
				// Both modes holding conditions at once is reported to the user;
				// PopulateSectionShapes then gives the shape mode priority.
				if (this.HaveSectionShapeParams && this.HaveSectionFamilyOrTypes)
				{
					SteelModelManager.Instance.UIProxy?.DisplayWarning("Warning", Properties.Resources.RvtExtWarning_InconsisntentRanges, "");
				}
			}
		}

		/// <summary>
		/// Called only through UpdateAll, which has already checked that context is not null.
		/// </summary>
		private void PopulateMaterials()
		{
			List<StringOrWildcard> lstMaterials = new List<StringOrWildcard>();
			Document doc = this.context?.Doc;
			if (doc != null)
			{
				// Lists every document material that has a structural asset of the metal class;
				// materials without a structural asset are skipped.
				using (IEnumerator<ElementId> enumerator = new FilteredElementCollector(doc).WherePasses(new ElementClassFilter(typeof(Material))).ToElementIds().GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ElementId elementId = enumerator.Current;
						Material material = doc.GetElement(elementId) as Material;
						if ((material != null) && (material.StructuralAssetId != ElementId.InvalidElementId))
						{
							PropertySetElement psetElement = doc.GetElement(material.StructuralAssetId) as PropertySetElement;
							StructuralAsset structuralAsset = psetElement.GetStructuralAsset();
							if (structuralAsset.StructuralAssetClass == StructuralAssetClass.Metal)
							{
								lstMaterials.Add(new StringOrWildcard(material.Name));
							}
						}
					}
				}
			}
			// Materials recorded as external for this member are offered even though the document
			// does not contain them.
			if (this.context.ExternalMaterials != null)
			{
				lstMaterials.AddRange(this.context.ExternalMaterials);
			}
			List<StringOrWildcard> selection = null;
			if (this.rangeMaterials?.ListVal != null)
			{
				// Each stored name maps to the existing external object of that name when one
				// exists. Otherwise it becomes a plain entry if the document list already holds an
				// equal item, or a new external entry if it does not.
				selection = ((IEnumerable)this.rangeMaterials.ListVal).Cast<string>().Select((string str) => (this.context.ExternalMaterials?.FirstOrDefault((StringOrWildcard x) => x.Name == str)) ?? (lstMaterials.Contains(new StringOrWildcard(str)) ? new StringOrWildcard(str) : StringOrWildcard.External(str, null))).ToList<StringOrWildcard>();
				// External materials are recorded only the first time, so later refills reuse the
				// same objects when matching names.
				if (this.context.ExternalMaterials == null)
				{
					this.context.ExternalMaterials = selection.Where((StringOrWildcard x) => x.IsExternal).ToList<StringOrWildcard>();
				}
				foreach (StringOrWildcard rangeMaterial in selection)
				{
					if (!lstMaterials.Contains(rangeMaterial))
					{
						lstMaterials.Add(rangeMaterial);
					}
				}
			}
			// The wildcard is inserted after sorting, so it always stays first.
			lstMaterials.Sort();
			lstMaterials.Insert(0, StringOrWildcard.Wildcard);
			// Clearing the selection fires Unchecked handlers; the flag makes them return before
			// writing anything back.
			this.updateInProgress = true;
			this.MaterialsLb.SelectedItems.Clear();
			this.updateInProgress = false;
			this.MaterialsLb.ItemsSource = lstMaterials;
			// Saved materials are re-selected; with no saved material the wildcard alone is
			// selected, meaning any material.
			if ((selection != null) && (selection.Count > 0))
			{
				foreach (StringOrWildcard item in selection)
				{
					this.MaterialsLb.SelectedItems.Add(item);
				}
				Utils.FocusSelectedElementOfList(this.MaterialsLb, true);
				return;
			}
			this.MaterialsLb.SelectedItems.Add(StringOrWildcard.Wildcard);
		}

		/// <summary>
		/// If any section condition exists, the mode follows it: shape mode when shape conditions
		/// are set, family mode when only family or types are set. With no conditions, the
		/// per-range UI choice is used, defaulting to shape mode.
		/// </summary>
		private void PopulateSectionShapes()
		{
			this.BySectionShape = (this.HaveSectionShapeParams || this.HaveSectionFamilyOrTypes) ? this.HaveSectionShapeParams : (this.context.Parent.CurrentRangeSpecificUIData?.DefinedBySectionShapeParameters ?? true);
		}

		private void PopulateSectionAndFamilyTypes()
		{
			// Maps family name to its type names for structural column and framing symbols that
			// count as structural sections, excluding temporary sections. Symbols of one family
			// are grouped under one key.
			this.dictFamilyTypes.Clear();
			List<StringOrWildcard> lstSections = new List<StringOrWildcard>();
			int selIdx = 0;
			this.OnPropertyChanged("HaveSectionFamilyOrTypes");
			if (this.context != null)
			{
				Document doc = this.context?.Doc;
				if (doc != null)
				{
					List<ElementId> lstTempSections = SteelModelCallback.GetTemporarySections(doc);
					this.dictFamilyTypes = (from FamilySymbol famSym in new FilteredElementCollector(doc).WherePasses(new ElementClassFilter(typeof(FamilySymbol))).WherePasses(new ElementMulticategoryFilter(new List<BuiltInCategory>
					{
						BuiltInCategory.OST_StructuralColumns,
						BuiltInCategory.OST_StructuralFraming
					}))
					where SectionShapeUtils.IsStructuralSection(famSym)
					where !lstTempSections.Contains(famSym.Id)
					group famSym by famSym.Family.Name).ToDictionary((IGrouping<string, FamilySymbol> famSym) => famSym.Key, (IGrouping<string, FamilySymbol> famSym) => famSym.Select((FamilySymbol fs) => new StringOrWildcard(fs.Name)));
					// A family known only as external gets an empty type list, so it still appears
					// in the family combo.
					if (this.context.ExternalSectionFamily != null && !this.dictFamilyTypes.ContainsKey(this.context.ExternalSectionFamily.Name))
					{
						this.dictFamilyTypes[this.context.ExternalSectionFamily.Name] = new List<StringOrWildcard>();
					}
				}
				lstSections = this.dictFamilyTypes.Keys.Select((string xName) => new StringOrWildcard(xName)).ToList<StringOrWildcard>();
				// Here the wildcard is sorted together with the family names, unlike the list
				// boxes where it is inserted first.
				lstSections.Add(StringOrWildcard.Wildcard);
				lstSections.Sort();
				// When a family is stored but not found among the combo entries, it is appended as
				// an external family and selected at the last index.
				if (this.rangeSectionFamily?.FixedVal != null)
				{
					StringOrWildcard fw = new StringOrWildcard(this.rangeSectionFamily.FixedVal as string);
					selIdx = lstSections.IndexOf(fw);
					if (selIdx < 0)
					{
						if (this.context.ExternalSectionFamily == null)
						{
							this.context.ExternalSectionFamily = StringOrWildcard.External(this.rangeSectionFamily.FixedVal as string, null);
						}
						lstSections.Add(this.context.ExternalSectionFamily);
						selIdx = lstSections.Count<StringOrWildcard>() - 1;
						this.dictFamilyTypes[this.context.ExternalSectionFamily.Name] = new List<StringOrWildcard>();
					}
					// External types are the stored type names not listed under the stored family
					// in the document. They are computed once per context.
					if (this.context.ExternalSectionTypes == null)
					{
						IEnumerable<object> listVal = this.rangeSectionTypes.ListVal;
						this.context.ExternalSectionTypes = ((listVal != null) ? listVal.Where((object s) => !((IEnumerable<object>)this.dictFamilyTypes[this.rangeSectionFamily.FixedVal as string]).Contains(s)).Select((object s) => StringOrWildcard.External(s as string, null)).ToList<StringOrWildcard>() : null);
					}
					// External types are appended to the stored family's entry so they appear in
					// the type list when that family is selected.
					if (this.context.ExternalSectionTypes != null && this.context.ExternalSectionTypes.Count<StringOrWildcard>() != 0)
					{
						IEnumerable<StringOrWildcard> xExts = this.dictFamilyTypes[this.rangeSectionFamily.FixedVal as string];
						foreach (StringOrWildcard ext in this.context.ExternalSectionTypes)
						{
							xExts = xExts.Append(ext);
						}
						this.dictFamilyTypes[this.rangeSectionFamily.FixedVal as string] = xExts;
					}
				}
			}
			this.SectionFamiliesCombo.ItemsSource = lstSections;
			// Setting SelectedIndex to its current value raises no SelectionChanged event, so the
			// handler is called directly with null arguments to refill the type list.
			if (this.SectionFamiliesCombo.SelectedIndex == selIdx)
			{
				this.SectionFamiliesCombo_SelectionChanged(this.SectionFamiliesCombo, null);
			}
			else
			{
				this.SectionFamiliesCombo.SelectedIndex = selIdx;
			}
		}

		/// <summary>
		/// Also called directly with null event arguments from PopulateSectionAndFamilyTypes.
		/// </summary>
		private void SectionFamiliesCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox cb = sender as ComboBox;
			if (cb != null && cb.SelectedItem != null)
			{
				StringOrWildcard wcItem = cb.SelectedItem as StringOrWildcard;
				List<StringOrWildcard> lstSections = new List<StringOrWildcard>();
				// Stored type names are turned into list items, reusing the external object of the
				// same name so the selection matches the list items.
				List<StringOrWildcard> lstRangeSections = ((this.rangeSectionTypes != null) ? ((IEnumerable)this.rangeSectionTypes.ListVal)?.Cast<string>().Select(delegate(string str)
				{
					IList<StringOrWildcard> externalSectionTypes = this.context.ExternalSectionTypes;
					StringOrWildcard result;
					if (externalSectionTypes == null)
					{
						result = null;
					}
					else
					{
						result = externalSectionTypes.FirstOrDefault((StringOrWildcard x) => x.Name == str);
					}
					return result ?? new StringOrWildcard(str);
				}).ToList<StringOrWildcard>() : null);
				// Choosing the wildcard family clears a stored family and its types, and offers
				// the types of all families plus the external types.
				if (wcItem.IsWildcard)
				{
					if (this.rangeSectionFamily?.FixedVal != null)
					{
						this.rangeSectionFamily.FixedVal = null;
						this.rangeSectionTypes.ListVal = null;
						lstRangeSections?.Clear();
					}
					foreach (KeyValuePair<string, IEnumerable<StringOrWildcard>> section in this.dictFamilyTypes)
					{
						lstSections.AddRange(section.Value);
					}
					if (this.context.ExternalSectionTypes != null)
					{
						lstSections.AddRange(this.context.ExternalSectionTypes);
					}
				}
				else if (this.dictFamilyTypes.ContainsKey(wcItem.Name))
				{
					// Switching to another family stores it and clears the saved types. The
					// previous selection is kept only when the family is external and some saved
					// types are external too.
					if (this.rangeSectionFamily?.FixedVal?.ToString() != wcItem.Name)
					{
						this.rangeSectionFamily.FixedVal = wcItem.Name;
						this.rangeSectionTypes.ListVal = null;
						if (!(wcItem.IsExternal && (lstRangeSections != null) && (lstRangeSections.Count > 0) && lstRangeSections.Any((StringOrWildcard s) => s.IsExternal)))
						{
							lstRangeSections?.Clear();
						}
					}
					if (this.dictFamilyTypes[wcItem.Name] != null)
					{
						lstSections.AddRange(this.dictFamilyTypes[wcItem.Name]);
					}
				}
				else
				{
					SteelModelManager.Instance.UIProxy?.DisplayWarning("Warning", "@Alex Morgan: Something went wrong - non-Any family not found!", "");
				}
				// The wildcard is inserted after sorting so it stays first in the type list.
				lstSections.Sort();
				lstSections.Insert(0, StringOrWildcard.Wildcard);
				// As with materials, the selection is cleared under the flag so the Unchecked
				// handler does not write an empty selection back.
				this.updateInProgress = true;
				this.SectionNamesLb.SelectedItems.Clear();
				this.updateInProgress = false;
				this.SectionNamesLb.ItemsSource = lstSections;
				if ((lstRangeSections != null) && (lstRangeSections.Count<StringOrWildcard>() > 0))
				{
					foreach (StringOrWildcard section2 in lstRangeSections)
					{
						this.SectionNamesLb.SelectedItems.Add(section2);
					}
					Utils.FocusSelectedElementOfList(this.SectionNamesLb, true);
				}
				else
				{
					this.SectionNamesLb.SelectedItems.Add(StringOrWildcard.Wildcard);
				}
				// Types can only be picked once a specific family is chosen.
				this.SectionNamesLb.IsEnabled = !wcItem.IsWildcard;
			}
			// Marked handled so the selection change does not bubble to enclosing selectors.
			if (e != null)
			{
				e.Handled = true;
			}
		}

		private void RemoveSectionShapeParamConditions(object sender, RoutedEventArgs e)
		{
			// Also reached from radio buttons; before loading the handler does nothing, and
			// re-entrant calls return at the flag check.
			if (base.IsLoaded)
			{
				if (e != null && sender is RadioButton)
				{
					e.Handled = true;
				}
				if (this.updateInProgress || this.context == null)
				{
					return;
				}
				this.updateInProgress = true;
				try
				{
					// Keeps every condition of other members. For this member it drops the section
					// shape, the property group 7 and the section weight conditions, since &&
					// binds tighter than || in this filter.
					IEnumerable<RuleApplicabilityCondition> rangesData = from c in this.RangesRow.Ranges
						where c.ObjectId != this.context.InputMemberNumber || c.PropertyId != SectionShapeUtils.CondSectionShapeProp.PropId && c.PropertyId.ObjectPropertyGroup != 7 && c.PropertyId != RuleApplicabilityPropertyId.kSection_Weight
						select c;
					// The row is rewritten only when at least one condition was actually removed.
					if (rangesData.Count<RuleApplicabilityCondition>() < this.RangesRow.Ranges.Length)
					{
						this.UpdateRanges(rangesData);
					}
					if (this.context.Parent.CurrentRangeSpecificUIData != null)
					{
						// Records family mode for this range so that PopulateSectionShapes chooses
						// it when no condition remains.
						this.context.Parent.CurrentRangeSpecificUIData.DefinedBySectionShapeParameters = false;
					}
					// Re-reading rebuilds the descriptors from the rewritten row before the lists
					// are refilled.
					this.ReadDataAll();
					this.PopulateSectionShapes();
					this.PopulateSectionAndFamilyTypes();
				}
				catch
				{
				}
				// Reset after the try block, so an exception caught inside still leaves the
				// control responsive.
				this.updateInProgress = false;
			}
		}

		private void RemoveSectionFamilyConditions(object sender, RoutedEventArgs e)
		{
			if (base.IsLoaded)
			{
				if (e != null && sender is RadioButton)
				{
					e.Handled = true;
				}
				if (this.updateInProgress || this.context == null)
				{
					return;
				}
				this.updateInProgress = true;
				try
				{
					// Keeps every condition of other members and drops only this member's family
					// and section-types conditions.
					IEnumerable<RuleApplicabilityCondition> rangesData = from c in this.RangesRow.Ranges
						where c.ObjectId != this.context.InputMemberNumber || (c.PropertyId != SectionShapeUtils.CondSectionFamilyProp.PropId && c.PropertyId != SectionShapeUtils.CondSectionTypesProp.PropId)
						select c;
					if (rangesData.Count<RuleApplicabilityCondition>() < this.RangesRow.Ranges.Length)
					{
						this.UpdateRanges(rangesData);
					}
					if (this.context.Parent.CurrentRangeSpecificUIData != null)
					{
						// Records shape mode for this range; only the mode is refreshed, as the
						// family lists are not shown in that mode.
						this.context.Parent.CurrentRangeSpecificUIData.DefinedBySectionShapeParameters = true;
					}
					this.ReadDataAll();
					this.PopulateSectionShapes();
				}
				catch
				{
				}
				this.updateInProgress = false;
			}
		}

		/// <summary>
		/// Replaces the selected row's conditions with the filtered set and pushes the row back to
		/// the table.
		/// </summary>
		private void UpdateRanges(IEnumerable<RuleApplicabilityCondition> purgedRanges)
		{
			if (purgedRanges != null)
			{
				RuleApplicabilityRangeRow row = this.RangesRow;
				row.Ranges = purgedRanges.ToArray<RuleApplicabilityCondition>();
				RangeParameterDescriptor.UpdateRow(this.rangesUi.RangeTable, row);
			}
		}

		private void MaterialItemCheckBox_Checked(object sender, RoutedEventArgs e)
		{
			if (e != null)
			{
				e.Handled = true;
			}
			if (this.updateInProgress)
			{
				return;
			}
			CheckBox cbMaterialName = sender as CheckBox;
			if (cbMaterialName != null)
			{
				this.updateInProgress = true;
				// Checking the wildcard clears all other materials. Checking a real material
				// removes the wildcard, so the two are never selected together.
				if (StringOrWildcard.CheckIsWildcard(cbMaterialName.Content))
				{
					this.MaterialsLb.SelectedItems.Clear();
					this.MaterialsLb.SelectedItems.Add(StringOrWildcard.Wildcard);
				}
				else if (this.MaterialsLb.SelectedItems.Contains(StringOrWildcard.Wildcard))
				{
					this.MaterialsLb.SelectedItems.Remove(StringOrWildcard.Wildcard);
				}
			}
			// The selection is written back after the flag is reset, including when the sender is
			// not a check box.
			this.updateInProgress = false;
			this.SetMaterialRage();
		}

		private void MaterialItemCheckBox_Unchecked(object sender, RoutedEventArgs e)
		{
			if (e != null)
			{
				e.Handled = true;
			}
			if (this.updateInProgress)
			{
				return;
			}
			CheckBox cbMaterialName = sender as CheckBox;
			if (cbMaterialName != null)
			{
				this.updateInProgress = true;
				// Unchecking the last material selects the wildcard again, so the list never shows
				// an empty selection.
				if (this.MaterialsLb.SelectedItems.Count == 0)
				{
					this.MaterialsLb.SelectedItems.Add(StringOrWildcard.Wildcard);
				}
				this.updateInProgress = false;
				this.SetMaterialRage();
			}
		}

		/// <summary>
		/// Writes the selected names without the wildcard; with only the wildcard selected the
		/// stored list is empty.
		/// </summary>
		private void SetMaterialRage()
		{
			if (this.rangeMaterials != null)
			{
				IEnumerable<string> xStrVals = from x in ((IEnumerable)this.MaterialsLb.SelectedItems).Cast<StringOrWildcard>()
					where !x.IsWildcard
					select x into x
					select x.Value;
				this.rangeMaterials.ListVal = xStrVals;
			}
		}

		/// <summary>
		/// Same mapping as for materials, applied to the section-types condition.
		/// </summary>
		private void SetSectionNameRange()
		{
			if (this.rangeSectionTypes != null)
			{
				IEnumerable<string> xStrVals = from x in ((IEnumerable)this.SectionNamesLb.SelectedItems).Cast<StringOrWildcard>()
					where !x.IsWildcard
					select x into x
					select x.Value;
				this.rangeSectionTypes.ListVal = xStrVals;
			}
		}

		private void SectionNameCheckBox_Checked(object sender, RoutedEventArgs e)
		{
			if (e != null)
			{
				e.Handled = true;
			}
			if (this.updateInProgress)
			{
				return;
			}
			CheckBox cbSectionName = sender as CheckBox;
			if (cbSectionName != null)
			{
				this.updateInProgress = true;
				// Mirrors the material rule: the wildcard and named types exclude each other.
				if (StringOrWildcard.CheckIsWildcard(cbSectionName.Content))
				{
					this.SectionNamesLb.SelectedItems.Clear();
					this.SectionNamesLb.SelectedItems.Add(StringOrWildcard.Wildcard);
				}
				else if (this.SectionNamesLb.SelectedItems.Contains(StringOrWildcard.Wildcard))
				{
					this.SectionNamesLb.SelectedItems.Remove(StringOrWildcard.Wildcard);
				}
			}
			// Unlike the material handler, the value is written while the flag is still set.
			this.SetSectionNameRange();
			this.updateInProgress = false;
		}

		private void SectionNameCheckBox_Unchecked(object sender, RoutedEventArgs e)
		{
			if (e != null)
			{
				e.Handled = true;
			}
			if (this.updateInProgress)
			{
				return;
			}
			CheckBox cbSectionName = sender as CheckBox;
			if (cbSectionName != null)
			{
				this.updateInProgress = true;
				// An emptied type selection falls back to the wildcard before being written back.
				if (this.SectionNamesLb.SelectedItems.Count == 0)
				{
					this.SectionNamesLb.SelectedItems.Add(StringOrWildcard.Wildcard);
				}
				this.SetSectionNameRange();
				this.updateInProgress = false;
			}
		}

		private void dgSectionShapeParamsRange_LoadingRow(object sender, DataGridRowEventArgs e)
		{
			// Tags each row with its position, for example "SectionGrid_Row0" for the first row.
			e.Row.Tag = "SectionGrid_Row" + e.Row.GetIndex().ToString();
		}

		private void dgSectionShapeParamsRange_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
		{
			this.dgSectionShapeParamsRange.UnselectAllCells();
		}

		private void DataGrid_BeginCellEdit(object sender, RoutedEventArgs e)
		{
			DataGridCell cell = e.OriginalSource as DataGridCell;
			DataGrid dg = sender as DataGrid;
			// Starts editing only for a single selected, editable cell that is not already in edit
			// mode.
			if (dg != null && cell != null && !cell.IsReadOnly && cell.IsEditing == false && dg.SelectedCells.Count == 1)
			{
				dg.BeginEdit(e);
				if (e != null)
				{
					e.Handled = true;
				}
			}
		}

		private void DataGrid_EndCellEdit(object sender, RoutedEventArgs e)
		{
			DataGridCell cell = e.OriginalSource as DataGridCell;
			DataGrid dg = sender as DataGrid;
			// Commits only a cell that is currently being edited.
			if (dg != null && cell != null && !cell.IsReadOnly && cell.IsEditing)
			{
				dg.CommitEdit();
				if (e != null)
				{
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Stores each expander's state in the static properties that UpdateAll reads, so the
		/// choice carries over when another member is shown.
		/// </summary>
		private void Expander_Toggle(object sender, RoutedEventArgs e)
		{
			if (sender != null && sender is Expander)
			{
				Expander expander = sender as Expander;
				if (expander.Name == "ExpanderSection")
				{
					RangesOfApplicabilityDataUI.SectionExpanded = expander.IsExpanded;
				}
				else if (expander.Name == "ExpanderMaterial")
				{
					RangesOfApplicabilityDataUI.MaterialExpanded = expander.IsExpanded;
				}
				if (e != null)
				{
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Marks selection changes handled so they stop bubbling to parent selectors.
		/// </summary>
		private void Suppress_SelectEventHandler(object sender, SelectionChangedEventArgs e)
		{
			if (sender != null)
			{
				if (e != null)
				{
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Null when the data context is not member data or the ranges list has no selection.
		/// </summary>
		private InputMemberData context;

		private RangesOfApplicabilityDataUI rangesUi;

		private RangeParameterDescriptor rangeSectionShape;

		private List<RangeParameterDescriptor> rangeSectionParams;

		private RangeParameterDescriptor rangeSectionFamily;

		private RangeParameterDescriptor rangeSectionTypes;

		private RangeParameterDescriptor rangeMaterials;

		/// <summary>
		/// Family name to type list for the current document, plus external families and types;
		/// rebuilt on every refill of the family combo.
		/// </summary>
		private Dictionary<string, IEnumerable<StringOrWildcard>> dictFamilyTypes = new Dictionary<string, IEnumerable<StringOrWildcard>>();

		/// <summary>
		/// Starts in shape mode until PopulateSectionShapes sets it from the stored conditions.
		/// </summary>
		private bool bySectionShape = true;

		private bool haveMaterials;

		/// <summary>
		/// Set while the code itself changes selections or conditions, so handlers return without
		/// treating those changes as user input.
		/// </summary>
		private bool updateInProgress;
	}
}
