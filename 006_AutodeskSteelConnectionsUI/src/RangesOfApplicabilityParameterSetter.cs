/*
 * Exposes one applicability condition per property and input object for editing in the UI, and
 * reads and writes those conditions in whichever range row the parent UI currently has selected.
 * Each edit rebuilds that row's condition array, swaps the row back into the table's Rows array,
 * and raises property changes so bound cells re-validate. Text that fails validation is held in
 * the parent's error store under a key built from the row, object, property and column. That
 * stored text then takes precedence over the saved value when the cell is read. RangesUtils builds
 * these descriptors for a section shape and clears section and beam conditions that the shape no
 * longer offers.
 */
using Autodesk.AdvanceSteel.ApplicabilityRanges;
using Autodesk.AdvanceSteel.ClassInformation;
using Autodesk.AdvanceSteel.CommandManager;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.DotNetRoots.Units;
using Autodesk.AdvanceSteel.Documents.Database;
using Autodesk.AdvanceSteel.Documents;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.Revit.DB.Structure.StructuralSections;
using Autodesk.Revit.DB;
using Autodesk.SteelConnectionsDB;
using Autodesk.SteelConnectionsUI.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UserInterfaceUtility.MVVM;
using System.Linq;

namespace Autodesk.SteelConnectionsUI
{
	/// <summary>
	/// Binds one property of one input object to a condition, with validation through
	/// IDataErrorInfo.
	/// </summary>
	public class RangeParameterDescriptor : ObservableObject, IDataErrorInfo
	{
		public RuleApplicabilityPropertyId PropertyId { get; }
		internal RuleApplicabilityCondition? Data { get; set; }
		internal RangesOfApplicabilityDataUI ParentRangesUi { get; }
		/// <summary>
		/// Resolved on every read, so the descriptor always follows the parent's current selection
		/// and never keeps a row of its own.
		/// </summary>
		internal string? RangesRowKey
		{ get
			{
				return ParentRangesUi?.RangesListData?.SelectedItem;
			}
		}
		internal RuleApplicabilityRangeRow? ParentRangesRow
		{
			get
			{
				return ParentRangesTable?.Rows?.FirstOrDefault((Func<RuleApplicabilityRangeRow, bool>)(row => row.Key == RangesRowKey));
			}
		}

		internal RuleApplicabilityRangeTable? ParentRangesTable { get
			{
				return ParentRangesUi?.RangeTable;
			}
		}
		internal int ObjectIdx { get; }
		internal string Name { get; }

		/// <summary>
		/// Removes every condition for this property and object, duplicates included, then appends
		/// Data if there is one. A null Data therefore deletes the condition from the row.
		/// </summary>
		internal void UpdateRangeToSourceRanges()
		{
			if (ParentRangesRow?.Ranges != null)
			{
				List<RuleApplicabilityCondition> updatedRanges = ParentRangesRow.Ranges.ToList();
				updatedRanges.RemoveAll((RuleApplicabilityCondition r) => r.PropertyId == PropertyId && r.ObjectId == ObjectIdx);
				if (Data != null) { updatedRanges.Add(Data);  }
				RuleApplicabilityRangeRow rowCopy = ParentRangesRow;
				rowCopy.Ranges = updatedRanges.ToArray();

				// Reassigning the row into the table swaps it into a new Rows array rather than
				// only changing the row in place.
				UpdateRow(ParentRangesTable, rowCopy);
				IsSet = (Data != null);
			}
		}

		/// <summary>
		/// Replaces each row whose key matches the new row's key; a null table is ignored.
		/// </summary>
		public static void UpdateRow(RuleApplicabilityRangeTable? rangesTable, RuleApplicabilityRangeRow rowNew)
		{
			if (rangesTable != null) {
				rangesTable.Rows = rangesTable.Rows.Select((RuleApplicabilityRangeRow rowExisting) => (rowExisting.Key == rowNew.Key) ? rowNew : rowExisting).ToArray();
			}
		}

		/// <summary>
		/// Loads any existing condition for this property and object from the selected row. If
		/// there are duplicates, it logs them and keeps the first, and the next edit's
		/// UpdateRangeToSourceRanges drops the rest.
		/// </summary>
		public RangeParameterDescriptor(SectionShapeUtils.RuleApplicabilityPropDesc prop,
			RangesOfApplicabilityDataUI rangesUi, int objectIndex)
		{
			this.PropertyId = prop.PropId;
			this.ParentRangesUi = rangesUi;
			this.ObjectIdx = objectIndex;
			this.UnitTypeId = prop.UnitType;
			this.Name = prop.Name;

			if (ParentRangesRow?.Ranges != null)
			{
				var rangesAssociated = ParentRangesRow.Ranges.Where(r => r.PropertyId == this.PropertyId && r.ObjectId == this.ObjectIdx);
				if(rangesAssociated != null && rangesAssociated.Count() > 0) { 
					if (rangesAssociated.Count() > 1) {
						Console.Error.WriteLine(string.Format("Duplicate conditions found for input element {0}.", this.ObjectIdx));
					}
					Data = rangesAssociated.First();
					IsSet = true;
				}
			}
		}

		/// <summary>
		/// Uses Name when it is non-empty. Otherwise it names the enum member from the group and
		/// subgroup, with every leading 'k' trimmed, so a member kX yields X.
		/// </summary>
		public string Key
		{
			get {
				if (!string.IsNullOrEmpty(Name)) { return Name; } 
				if (PropertyId != null && PropertyId.ObjectPropertyGroup > 0) {
					if (PropertyId.ObjectPropertySubGroup > 0) {
						switch (PropertyId.ObjectPropertyGroup) {
						case (int)RuleApplicabilityPropertyId.ePropertyGroup.Section:
						var strS = ((RuleApplicabilityPropertyId.eSectionShapeProperties)PropertyId.ObjectPropertySubGroup).ToString();
						return strS.TrimStart('k');
						case (int)RuleApplicabilityPropertyId.ePropertyGroup.Material:
						var strM = ((RuleApplicabilityPropertyId.eMaterialProperties)PropertyId.ObjectPropertySubGroup).ToString();
						return strM.TrimStart('k');
						case (int)RuleApplicabilityPropertyId.ePropertyGroup.Load:
						var strL = ((RuleApplicabilityPropertyId.eLoadProperties)PropertyId.ObjectPropertySubGroup).ToString();
						return strL.TrimStart('k');
						}
					} else {
						// A subgroup of zero means the group value itself is read as a beam
						// property.
						var str = ((RuleApplicabilityPropertyId.eBeamProperties)PropertyId.ObjectPropertyGroup).ToString();
						return str.TrimStart('k');
					}
				}
				// Reached when there is no property id, the group is not positive, or a positive
				// subgroup sits in a group other than Section, Material or Load.
				return "Undefined";
			}
	   }

		public Object? MinVal
		{
			get
			{
				// Rejected input still waiting in the error store is returned before the saved
				// minimum, so the cell keeps showing what the user typed.
				string key = RangesOfApplicabilityDataUI.GetKeyForRangeParamData(RangesRowKey, ObjectIdx, PropertyId, "MinVal");
				Object? errorVal = ParentRangesUi.GetErrorValue(key);

				if(errorVal == null)
				{
					return ((Data as RuleApplicabilityConditionRange)?.MinVal != null) ? ValueFromRuleData((Data as RuleApplicabilityConditionRange)?.MinVal) : null;
				}
				return errorVal;
			}
			set
			{
				// Writes when the condition is unset or the value differs from what is displayed.
				if(!IsSet || MinVal?.Equals(value) != true)
				{
					try
					{
						var changed = false;
						// update the range and notify
						RuleApplicabilityConditionRange? range = Data as RuleApplicabilityConditionRange;

						// Null clears the range, and UpdateRangeToSourceRanges then removes the
						// condition. A non-double, non-null value leaves the existing range
						// unchanged.
						if (value == null)
						{
							range = null;
						}
						else if(value is double)
						{
							if(range == null) { range = GetNewCondition<RuleApplicabilityConditionRange>(); }

							range.MinVal = RuleDataFromValue(value);
							// A missing maximum is filled in: a minimum of 5 gives 5..5, while a
							// minimum of -3 gives -3..0.
							if (MaxVal == null)
							{
								if(MaxVal == null && (double)value < 0)
								{
									range.MaxVal = RuleDataFromValue(0.0);
								} else {
									range.MaxVal = RuleDataFromValue(value);
								}
								changed = true;
							}
						}
						var minValKey = RangesOfApplicabilityDataUI.GetKeyForRangeParamData(RangesRowKey, ObjectIdx, PropertyId, "MinVal");
						Object? errorVal = null;
						Data = range;
						UpdateRangeToSourceRanges();
						OnPropertyChanged("MinVal");
						// The indexer call also clears the stored error when the value is valid.
						// Strings and invalid numbers are kept in the store so the getter can show
						// them.
						if (value is string || this["MinVal"] != null)
						{
							errorVal = ParentRangesUi.SetErrorValue(minValKey, value);
						} 
						else
						{
							errorVal = ParentRangesUi.SetErrorValue(minValKey, null);
						}
						if(errorVal is double || errorVal != ParentRangesUi.GetErrorValue(minValKey))
						{
							changed = true;
						}
						// Raises MaxVal as well, because errors about inversion depend on both
						// bounds.
						if(changed) { 
							OnPropertyChanged("MaxVal");
						}
					}
					catch (Exception) { }
				}
			}
		}
		public Object? MaxVal
		{
			get {
				string key = RangesOfApplicabilityDataUI.GetKeyForRangeParamData(RangesRowKey, ObjectIdx, PropertyId, "MaxVal");
				Object? errorVal = ParentRangesUi.GetErrorValue(key);

				if (errorVal == null)
				{
					return ((Data as RuleApplicabilityConditionRange)?.MaxVal != null) ? ValueFromRuleData((Data as RuleApplicabilityConditionRange)?.MaxVal) : null;
				}
				return errorVal;
			}
			set
			{
				// Mirrors the MinVal setter. A missing minimum becomes 0 for a positive maximum (7
				// gives 0..7) and otherwise equals the maximum.
				if(!IsSet || MaxVal?.Equals(value) != true)
				{
				try
				{
						var changed = false;
						// update the range and notify
						RuleApplicabilityConditionRange? range = Data as RuleApplicabilityConditionRange;

						if (value == null)
						{
							range = null;
						}
						else if (value is double)
						{
							if (range == null) { range = GetNewCondition<RuleApplicabilityConditionRange>(); }

							range.MaxVal = RuleDataFromValue(value);
							if (MinVal == null)
							{
								if (MinVal == null && (double)value > 0)
								{
									range.MinVal = RuleDataFromValue(0.0);
								}
								else
								{
									range.MinVal = RuleDataFromValue(value);
								}
								changed = true;
							}
						}
						var maxValKey = RangesOfApplicabilityDataUI.GetKeyForRangeParamData(RangesRowKey, ObjectIdx, PropertyId, "MaxVal");
						Object? errorVal = null;
						Data = range;
						UpdateRangeToSourceRanges();
						OnPropertyChanged("MaxVal");
						if (value is string || this["MaxVal"] != null)
						{
							errorVal = ParentRangesUi.SetErrorValue(maxValKey, value);
						} 
						else
						{
							errorVal = ParentRangesUi.SetErrorValue(maxValKey, null);
						}
						if(errorVal is double || errorVal != ParentRangesUi.GetErrorValue(maxValKey))
						{
							changed = true;
						}
						if(changed) { 
							OnPropertyChanged("MinVal");
						}
					}
					catch (Exception) { }
				}
			}
		}

		public IEnumerable<Object>? ListVal
		{
			get
			{
				IEnumerable<Object>? result = null;
				// Only list conditions produce values; a failed conversion yields null.
				if (Data != null && Data.Type == RuleApplicabilityProperty.ePropType.List)
				{
					try
					{
						result = ValuesFromRuleData(Data as RuleApplicabilityConditionList);
					}
					catch
					{
					}
				}
				return result;
			}
			set
			{
				try
				{
					RuleApplicabilityConditionList? condList = Data as RuleApplicabilityConditionList;
					if (condList == null) { condList = GetNewCondition<RuleApplicabilityConditionList>(); }

					// A list holding only nulls counts as empty and removes the condition.
					// Otherwise all items, nulls included, are stored.
					if (value != null && value.Count((Object o) => o != null) > 0)
					{
						condList.Items = value.Select(o => RuleDataFromValue(o));
						Data = condList;
					}
					else
					{
						Data = null;
					}
					UpdateRangeToSourceRanges();
					OnPropertyChanged("ListVal");
					OnPropertyChanged("FixedVal");
				}
				catch (Exception) { }
			}
		}

		public Object? FixedVal
		{
			get
			{
				Object? result = null;
				result = ListVal?.FirstOrDefault();
				return result;
			}
			// Stores a one-item list, so setting null clears the condition through the ListVal
			// setter.
			set
			{
				if (FixedVal?.Equals(value) != true)
				{
					ListVal = new List<Object>() { value };

					OnPropertyChanged("FixedVal");
					OnPropertyChanged("MinVal");
					OnPropertyChanged("MaxVal");
					OnPropertyChanged("ListVal");
				}
			}
		}


		/// <summary>
		/// Saved doubles are held in SpecificUnitTypeId units and are converted to Revit internal
		/// units here. This is the inverse of RuleDataFromValue, so a value read back matches the
		/// one that was written.
		/// </summary>
		private Object? ValueFromRuleData(RuleApplicabilityData ruleData)
		{
			Object? result = null;
			try
			{
				if(ruleData != null)
				{
					if(ruleData.Value is double)
					{
						result = UnitUtils.ConvertToInternalUnits((double)ruleData.Value, SpecificUnitTypeId);
					} else {
						result = ruleData.Value;
					}
					return result;
				}
			}
			catch { }
			return null;
		}
		private List<Object>? ValuesFromRuleData(RuleApplicabilityConditionList ruleData)
		{
			try
			{
				if (ruleData != null && ruleData.Items.Count() > 0)
				{
					var first = ruleData.Items.First();
					// The first item decides the conversion. If a later item is not a double, the
					// cast throws and null is returned.
					if (first.Value is double)
					{
						return ruleData.Items.Select(d => UnitUtils.ConvertToInternalUnits((Double)d.Value, SpecificUnitTypeId) as Object).ToList();
					}
					else
					{
						return ruleData.Items.Select(d => d.Value).ToList();
					}
				}
			}
			catch { }
			return null;
		}

		/// <summary>
		/// Stamps the property, object and unit so that the filter in UpdateRangeToSourceRanges
		/// matches this condition later.
		/// </summary>
		private T GetNewCondition<T>() where T : RuleApplicabilityCondition, new()
		{
			T newCondition = new T();
			newCondition.PropertyId = this.PropertyId;
			newCondition.ObjectId = this.ObjectIdx;
			newCondition.Unit = SectionShapeUtils.GetSteelUnitFromRevitUnitType(this.UnitTypeId);
			return newCondition;
		}

		/// <summary>
		/// Converts doubles from internal units to SpecificUnitTypeId units; other values are
		/// stored unchanged.
		/// </summary>
		private RuleApplicabilityData RuleDataFromValue(Object o)
		{
			if (o is double)
			{
				return new RuleApplicabilityData { Value = UnitUtils.ConvertFromInternalUnits((o != null ? (double)o : (double)0), SpecificUnitTypeId) };
			} else {
				return new RuleApplicabilityData { Value = o };
			}
		}



		private bool isSet;
		public bool IsSet {
			get { return this.isSet; }
			private set
			{
				if (this.isSet != value)
				{
					this.isSet = value;
					OnPropertyChanged("IsSet");

					// When the condition is cleared, all value bindings are refreshed so the cells
					// show empty values.
					if (!this.isSet)
					{
						try
						{
							OnPropertyChanged("MinVal");
							OnPropertyChanged("MaxVal");
							OnPropertyChanged("ListVal");
							OnPropertyChanged("FixedVal");
						}
						catch { }
					}
				}
			}
		}

		/// <summary>
		/// True only when both bounds are numbers, for example min 10 with max 5.
		/// </summary>
		private bool AreMinMaxInverted()
		{
			return MinVal is double && MaxVal is double && (double)MinVal > (double)MaxVal;
		}

		/// <summary>
		/// Checks MinVal and MaxVal in order: not a number, then negative (only when the unit
		/// disallows negatives), then inverted bounds. Min 10 with max 5 reports too big on MinVal
		/// and too small on MaxVal.
		/// </summary>
		public string? this[string columnName]
		{
			get
			{
				string? result = null;

				if (columnName == "MinVal" || columnName == "MaxVal")
				{
					if (MinVal != null || MaxVal != null)
					{
						if (columnName == "MinVal" && MinVal != null && !(MinVal is double))
						{
							result = Resources.RvtExtString_ValueIsNotNumberError;
						}
						else if (columnName == "MaxVal" && MaxVal != null && !(MaxVal is double))
						{
							result = Resources.RvtExtString_ValueIsNotNumberError;
						}
						else
						{
							if(SectionShapeUtils.AllowsNegativeValues(UnitTypeId) != true) { 
								if ((columnName == "MinVal" && MinVal != null && (double)MinVal < 0) ||
									(columnName == "MaxVal" && MaxVal != null && (double)MaxVal < 0))
								{
									result = Resources.RvtExtString_ValueIsNegativeError;
								}
								else if (AreMinMaxInverted())
								{
									result = (columnName == "MinVal") ? Resources.RvtExtString_MinValueTooBigError : Resources.RvtExtString_MaxValueTooSmallError;
								}
							}
							else if (AreMinMaxInverted())
							{
								result = (columnName == "MinVal") ? Resources.RvtExtString_MinValueTooBigError : Resources.RvtExtString_MaxValueTooSmallError;
							}
						}
					}
				}

				// Any column with no error, including columns other than MinVal and MaxVal, has
				// its stored error value cleared as a side effect of being read.
				if(result == null)
				{
					// Removes any related error values that already existed.
					var key = RangesOfApplicabilityDataUI.GetKeyForRangeParamData(RangesRowKey, ObjectIdx, PropertyId, columnName);
					ParentRangesUi.SetErrorValue(key, null);
				}
				return result;
			}
		}

		public string? Error
		{
			get
			{
				// Reports the MinVal error first, or the MaxVal error when MinVal has none.
				return this["MinVal"] ?? this["MaxVal"];
			}
		}

		public Autodesk.Revit.DB.ForgeTypeId UnitTypeId { get; set; }
		/// <summary>
		/// Worked out from UnitTypeId on every read.
		/// </summary>
		public Autodesk.Revit.DB.ForgeTypeId SpecificUnitTypeId { get { return SectionShapeUtils.GetInvariantUnitTypeFor(UnitTypeId); } }
	}

	/// <summary>
	/// Builds the parameter list for a shape and removes conditions that no longer apply.
	/// </summary>
	internal class RangesUtils
	{

		/// <summary>
		/// Filters model element's shape enumerator to limit the number of range parameters to be displayed.
		/// </summary>
		public static List<RangeParameterDescriptor> GetParamsForShape(StructuralSectionShape shape, RangesOfApplicabilityDataUI rangesUi, int objectIndex)
		{
			// An undefined shape removes all section and beam conditions of this object.
			if (shape == StructuralSectionShape.Undefined)
			{
				RemoveRangesWhere(rangesUi, objectIndex);
			}

			List<RangeParameterDescriptor> result = new List<RangeParameterDescriptor>();
			// Shapes that are not supported get an empty list, and the call below then clears
			// every section and beam condition of this object.
			if (SectionShapeUtils.SUPPORTED_SECTION_SHAPES.Keys.Contains(shape))
			{
				result = SectionShapeUtils.SUPPORTED_SECTION_SHAPES[shape].Select(x => new RangeParameterDescriptor(x, rangesUi, objectIndex)).ToList();
			}

			if (shape != StructuralSectionShape.Undefined)
			{
				RemoveRangesWhere(rangesUi, objectIndex, result);
			}
			return result;
		}

		private static void RemoveRangesWhere(RangesOfApplicabilityDataUI rangesUi, int objectIndex, List<RangeParameterDescriptor>? ret = null)
		{
			// Works on the row for the parent's selected item; if no row matches, nothing is
			// removed.
			var row = rangesUi.RangeTable.Rows.FirstOrDefault((RuleApplicabilityRangeRow row) => row.Key == rangesUi.RangesListData.SelectedItem);

			if(row != null)
			{
				// Selects the element conditions in the Section or Beam group that belong to this
				// object.
				List<RuleApplicabilityCondition> toRemove = row.Ranges
					.Where((RuleApplicabilityCondition c) =>
						{
							if (c.PropertyId.Object == RuleApplicabilityPropertyId.eObjects.Element) {
								if (c.PropertyId.ObjectPropertyGroup == (int)RuleApplicabilityPropertyId.ePropertyGroup.Section ||
									c.PropertyId.ObjectPropertyGroup == (int)RuleApplicabilityPropertyId.ePropertyGroup.Beam)
								{
									return (c.ObjectId == objectIndex);
								}
							}
							return false;
						}
					).ToList();
				foreach (var range in toRemove)
				{
					// A condition is kept only if one of the shape's descriptors has the same
					// PropertyId. Otherwise, creating a descriptor for it and setting ListVal to
					// null sets Data to null and deletes the condition from the row.
					if(ret == null || ret.FirstOrDefault(rpd => rpd.PropertyId == range.PropertyId) == null)
					{

						var newParam = new RangeParameterDescriptor(new SectionShapeUtils.RuleApplicabilityPropDesc(range.PropertyId, range.Unit),
															rangesUi, objectIndex)
						{ ListVal = null };
					}
				}

			}
		}
	}
}
