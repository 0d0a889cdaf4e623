/*
 * Holds the editing state behind a view of the applicability ranges of a Revit structural
 * connection: the range table loaded for the connection's type, extra data for each range, and
 * validation errors stored under composite string keys. RangesOfApplicabilityDataUI owns a
 * RangesListDataContext, which adds, removes, renames and duplicates table rows, and an
 * InputMembersDataContext, which lists the connection's connected elements. Each InputMemberData
 * reaches its external values through that context, which resolves them against the currently
 * selected range. Error keys are built by GetKeyForRangeParamData and parsed back by
 * GetRangeParamFromKey, so renaming a range rewrites them, and error changes publish the range
 * names that still carry errors. StringOrWildcard and SectionShapeUI wrap list entries, with an
 * "any" entry sorted first.
 */
#region Namespaces

using Autodesk.AdvanceSteel.ApplicabilityRanges;
using Autodesk.Revit.DB.Structure;
using Autodesk.SteelConnectionsDB;
using Autodesk.SteelConnectionsUI.GUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using UserInterfaceUtility.MVVM;

#endregion // Namespaces

namespace Autodesk.SteelConnectionsUI
{
   /// <summary>
   /// Root of the range editing state; both child contexts keep a reference back to it and read its
   /// table, dictionaries and error store directly.
   /// </summary>
   public sealed class RangesOfApplicabilityDataUI
   {
      internal Autodesk.Revit.DB.Document document;
      internal Autodesk.Revit.DB.Structure.StructuralConnectionHandler connection;
      /// <summary>
      /// Row table for the connection's type; the list context replaces its Rows array on every
      /// add, remove, rename or duplicate.
      /// </summary>
      internal RuleApplicabilityRangeTable RangeTable;
      /// <summary>
      /// Keyed by range row key, so entries must be moved or removed whenever a row is renamed or
      /// deleted.
      /// </summary>
      internal Dictionary<string, RangeSpecificData> rangesSpecificData;

      /// <summary>
      /// Keyed by strings from GetKeyForRangeParamData; SetErrorValue removes an entry instead of
      /// storing null.
      /// </summary>
      internal Dictionary<string, object> Errors;
      public RangesListDataContext RangesListData { get; private set; }
      public InputMembersDataContext InputMembersDataContext { get; set; }

      /// <summary>
      /// Static, so the expanded or collapsed state of each section carries over to every later
      /// instance in the same process.
      /// </summary>
      internal static bool SectionExpanded { get; set; } = true;
      internal static bool MaterialExpanded { get; set; } = false;
      internal static bool MemberEndForcesExpanded { get; set; } = false;

      /// <summary>
      /// The array form is what string.Split(string[], StringSplitOptions) takes; joining uses only
      /// its single element.
      /// </summary>
      static readonly string[] sep = new[] { "@§@" };

      public RangesOfApplicabilityDataUI(Autodesk.Revit.DB.Document document, StructuralConnectionHandler connection)
      {
         this.document = document;
         this.connection = connection;
         // The connection's type element is cast with "as", so an element of another type passes
         // null to GetRanges.
         this.RangeTable = ApplicabilityRangesAccess.GetRanges(document.GetElement(connection.GetTypeId()) as StructuralConnectionHandlerType);

         // The list context is created first because
         // InputMembersDataContext.CurrentRangeSpecificUIData reads parent.RangesListData.
         RangesListData = new RangesListDataContext(this);
         rangesSpecificData = new Dictionary<string, RangeSpecificData>();
         Errors = new Dictionary<string, object>();

         InputMembersDataContext = new InputMembersDataContext(this.document, this.connection, this);

         // The InputMembersDataContext constructor has already run Update once; this call repeats
         // it only if the connection is still valid.
         UpdateRangeDataContext();
      }

      public void UpdateRangeDataContext()
      {
         if (connection.IsValidObject)
         {
            InputMembersDataContext.Update(this.document, this.connection);
         }
      }

      static internal string GetKeyForRangeParamData(string rangeRowKey, int objectIdx, RuleApplicabilityPropertyId propId, [CallerMemberName] string name = null)
      {
         return string.Join(sep[0], rangeRowKey, objectIdx, propId.Object, propId.ObjectPropertyGroup, propId.ObjectPropertySubGroup, propId.ObjectProperty, name);
      }

      /// <summary>
      /// Returns null unless the key splits into exactly seven tokens and the index, enum and three
      /// ints all parse. A row key that itself contains the separator yields more tokens and so
      /// gives null.
      /// </summary>
      static internal Tuple<string, int, RuleApplicabilityPropertyId, string> GetRangeParamFromKey(string key)
      {
         Tuple<string, int, RuleApplicabilityPropertyId, string> ret = null;
         var tokens = key.Split(sep, StringSplitOptions.None);
         bool valid = (tokens.Length == 7);
         if (valid)
         {
            // The non-short-circuit &= still runs every TryParse, so each out variable is assigned
            // even after an earlier failure.
            valid &= int.TryParse(tokens[1], out int elemIdx);
            valid &= Enum.TryParse(tokens[2], out RuleApplicabilityPropertyId.eObjects obj);
            valid &= int.TryParse(tokens[3], out int objGroup);
            valid &= int.TryParse(tokens[4], out int subGroup);
            valid &= int.TryParse(tokens[5], out int prop);

            if (valid)
            {
               ret = new Tuple<string, int, RuleApplicabilityPropertyId, string>(tokens[0], elemIdx, new RuleApplicabilityPropertyId(obj, objGroup, subGroup, prop), tokens[6]);
            }
         }
         return ret;
      }

      /// <summary>
      /// Re-keys every error of one range to a new range name and leaves the index, property id and
      /// caller name unchanged.
      /// </summary>
      internal void RenameAllErrorsForRange(string oldRangeRowKey, string newRangeRowKey)
      {
         List<KeyValuePair<string, object>> temp = new List<KeyValuePair<string, object>>();
         List<string> errorsToRemove = new List<string>();
         // Matches are first collected into lists, because removing or adding Dictionary entries
         // while it is being enumerated would throw.
         foreach (var err in Errors)
         {
            var tk = GetRangeParamFromKey(err.Key);
            if (tk.Item1 == oldRangeRowKey)
            {
               errorsToRemove.Add(err.Key);
               // Passes the stored caller name explicitly, so CallerMemberName does not replace it
               // with this method's name.
               temp.Add(new KeyValuePair<string, object>(GetKeyForRangeParamData(newRangeRowKey, tk.Item2, tk.Item3, tk.Item4), err.Value));
            }
         }
         foreach (var errToRemove in errorsToRemove)
            Errors.Remove(errToRemove);

         foreach (var newErr in temp)
         {
            // The indexer overwrites any entry that already exists under the new key.
            Errors[newErr.Key] = newErr.Value;
         }
      }

      /// <summary>
      /// Returns null both for a missing key and for no error.
      /// </summary>
      internal object GetErrorValue(string rangeParamKey)
      {
         object ret = null;
         if(Errors.Keys.Contains(rangeParamKey))
         {
            ret = Errors[rangeParamKey];
         }
         return ret;
      }

      /// <summary>
      /// Stores err, or removes the key when err is null, and returns the previous value (null if
      /// none).
      /// </summary>
      internal object SetErrorValue(string rangeParamKey, object err)
      {
         bool replace = Errors.ContainsKey(rangeParamKey);
         var ret = replace ? Errors[rangeParamKey] : null;
         if(err != null)
         {
            Errors[rangeParamKey] = err;
         }
         else if (replace)
         {
            Errors.Remove(rangeParamKey);
         }
         // Both operands are typed object, so != compares references; a new boxed value equal to
         // the old one still triggers a notification.
         if(ret != err)
         {
            // One row key is sent per error entry, so a range with three errors appears three
            // times in the sequence.
            RangesListData.NotifyFlaggedItemsChanged(Errors.Where(kvp => kvp.Value != null).Select(kvp => GetRangeParamFromKey(kvp.Key).Item1));
         }
         return ret;
      }
   }

   /// <summary>
   /// Exposes the table's row keys as a named list and keeps the table, range data and error keys
   /// in step with the list's edits.
   /// </summary>
   public sealed class RangesListDataContext : ObservableObject, IListManagerDataContext
   {
      RangesOfApplicabilityDataUI parent;

      private string selectedItem;

      public event EventHandler<IEnumerable<string>> FlaggedItemsChanged;

      public string SelectedItem
      {
         get
         {
            return selectedItem;
         }

         set
         {
            // Changing the selection rebuilds the input-member data before the change
            // notifications, so bound views re-read values for the new range.
            if (selectedItem != value)
            {
               selectedItem = value;

               parent.UpdateRangeDataContext();

               OnPropertyChanged("SelectedItem");
               // HasSelection and EmptySelection are computed from selectedItem, so their
               // notifications have to be raised here.
               OnPropertyChanged("HasSelection");
               OnPropertyChanged("EmptySelection");
            }
         }
      }

      public bool HasSelection
      {
         get
         {
            return !string.IsNullOrEmpty(selectedItem);
         }
      }
      public bool EmptySelection
      {
         get
         {
            return !HasSelection;
         }
      }

      public IEnumerable<string> Items
      {
         get
         {
            // Computed from the table on each read; edits show up after the table's Rows array is
            // replaced.
            return parent.RangeTable.Rows.Select(row => row.Key);
         }
      }

      public void NotifyFlaggedItemsChanged(IEnumerable<string> flaggedItems)
      {
         FlaggedItemsChanged?.Invoke(this, flaggedItems);
         return;
      }

      public string FlaggedItemMessage
      {
         get
         {
            return Autodesk.SteelConnectionsUI.Properties.Resources.RvtExtWarning_IncorrectValues;
         }
      }

      public RangesListDataContext(RangesOfApplicabilityDataUI parent)
      {
         this.parent = parent;
      }

      /// <summary>
      /// Returns false for a null or empty name or a name already in the table; otherwise it
      /// appends an empty row and starts its range data with shape-parameter definition.
      /// </summary>
      public bool AddItem(string itemName)
      {
         if (string.IsNullOrEmpty(itemName))
         {
            return false;
         }

         var allRows = parent.RangeTable.Rows.ToList<RuleApplicabilityRangeRow>();

         RuleApplicabilityRangeRow row = allRows.Find((row) => (row.Key == itemName));
         if (row != null) // row with this name already exists, we do not allow multiple rows with the same name
         {
            return false;
         }

         if (!allRows.Select((row) => row.Key).Contains(itemName))
         {
            var newrow = new RuleApplicabilityRangeRow();
            newrow.Key = itemName;

            allRows.Add(newrow);
            // Rows is assigned a new array rather than changed in place.
            parent.RangeTable.Rows = allRows.ToArray();

            parent.rangesSpecificData[itemName] = new RangeSpecificData() { DefinedBySectionShapeParameters = true };

            // Resets the driver index through the field, which raises no property change.
            parent.InputMembersDataContext.ResetDriverIndex();
            return true;
         }

         return false;
      }

      /// <summary>
      /// Deletes the row with this key together with its range data; returns false when no row has
      /// the key. Errors stored under that key are not touched here.
      /// </summary>
      public bool RemoveItem(string itemName)
      {
         var allRows = parent.RangeTable.Rows.ToList<RuleApplicabilityRangeRow>();

         RuleApplicabilityRangeRow row = allRows.Find((row) => (row.Key == itemName));
         if (row != null)
         {
            allRows.Remove(row);
            parent.RangeTable.Rows = allRows.ToArray();

            parent.rangesSpecificData.Remove(itemName);

            parent.InputMembersDataContext.ResetDriverIndex();
            return true;
         }

         return false;
      }

      /// <summary>
      /// Returns true without changes when both names are equal, even if no row has that name, and
      /// false for an empty or taken new name.
      /// </summary>
      public bool RenameItem(string itemName, string newItemName)
      {
         if (string.IsNullOrEmpty(newItemName))
         {
            return false;
         }

         if (itemName.Equals(newItemName))
         {
            return true;
         }

         var allRows = parent.RangeTable.Rows.ToList<RuleApplicabilityRangeRow>();
         RuleApplicabilityRangeRow rowNew = allRows.Find((row) => (row.Key == newItemName));

         // name already exists, we do not allow multiple rows with the same name
         if (rowNew != null)
         {
            return false;
         }

         RuleApplicabilityRangeRow row = allRows.Find((row) => (row.Key == itemName));
         if (row != null)
         {
            // The row object is changed in place; reassigning Rows then stores the same rows in a
            // new array.
            row.Key = newItemName;
            parent.RangeTable.Rows = allRows.ToArray();

            // Moves the per-range data entry when the old name has one.
            if (parent.rangesSpecificData.TryGetValue(itemName, out RangeSpecificData specificData))
               parent.rangesSpecificData[newItemName] = specificData;
            // Runs after the copy above, so the data ends up only under the new name.
            parent.rangesSpecificData.Remove(itemName);

            // Errors are keyed by row name, so they are re-keyed to keep the flags on the renamed
            // range.
            parent.RenameAllErrorsForRange(itemName, newItemName);
            return true;
         }

         return false;
      }

      /// <summary>
      /// Adds a row under newItemName with the source row's Ranges. Fails when the name is empty,
      /// the source is missing or the name is taken.
      /// </summary>
      public bool DuplicateItem(string srcItemName, string newItemName)
      {
         if (string.IsNullOrEmpty(newItemName))
         {
            return false;
         }

         var allRows = parent.RangeTable.Rows.ToList<RuleApplicabilityRangeRow>();
         RuleApplicabilityRangeRow rowSrc = allRows.Find((row) => (row.Key == srcItemName));

         // source item does not exist
         if (rowSrc == null)
         {
            return false;
         }

         RuleApplicabilityRangeRow rowNew = allRows.Find((row) => (row.Key == newItemName));

         // name already exists, we do not allow multiple rows with the same name
         if (rowNew != null)
         {
            return false;
         }

         var newrow = new RuleApplicabilityRangeRow();
         newrow.Key = newItemName;
         newrow.Ranges = rowSrc.Ranges;
         allRows.Add(newrow);
         parent.RangeTable.Rows = allRows.ToArray();

         // The new range gets fresh default data rather than the source range's external values,
         // and unlike AddItem the driver index is kept.
         parent.rangesSpecificData[newItemName] = new RangeSpecificData() { DefinedBySectionShapeParameters = true };

         return true;
      }
   }

   /// <summary>
   /// Lists the connection's connected elements as input members and keeps the driver index.
   /// </summary>
   public sealed class InputMembersDataContext : ObservableObject
   {

      private int driverIdx = 0;
      internal RangesOfApplicabilityDataUI parent;

      public ObservableCollection<InputMemberData> InputMembersData { get; private set; }
      public int DriverIdx
      {
         get { return driverIdx; }
         set
         {
            SetProperty(ref driverIdx, value);
         }
      }

      public InputMembersDataContext(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.Structure.StructuralConnectionHandler connection, RangesOfApplicabilityDataUI rangeDataUI)
      {
         this.parent = rangeDataUI;
         Update(document, connection);
      }

      /// <summary>
      /// Builds one entry per connected element, named with the element resource text and a 1-based
      /// number, e.g. the third element gets number 3 and index 2.
      /// </summary>
      public void Update(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.Structure.StructuralConnectionHandler connection)
      {
         int oldDriverIdx = DriverIdx;

         var inputMembersData = new ObservableCollection<InputMemberData>();
         var connectedElemIds = connection.GetConnectedElementIds();
         for (int i = 0; i < connectedElemIds.Count; ++i)
         {
            inputMembersData.Add(new InputMemberData
            {
               InputMemberId = connectedElemIds[i],
               InputMemberName = string.Format("{0} {1}", Autodesk.SteelConnectionsUI.Properties.Resources.RvtExtString_Element, i + 1),
               InputMemberNumber = i,
               Doc = document,
               Parent = this
            });
         }

         // The collection is assigned only when it is still null.
         if (InputMembersData == null)
         {
            InputMembersData = inputMembersData;
         }
         // Setting -1 first makes the restored index differ from the stored value, so a setter
         // that notifies only on change still raises it.
         DriverIdx = -1;
         DriverIdx = oldDriverIdx;
      }

      internal void ResetDriverIndex()
      {
         driverIdx = 0;
      }

      /// <summary>
      /// Returns null when nothing is selected; otherwise it returns the selected range's data and
      /// first creates and stores a default entry if none exists, so later writes persist.
      /// </summary>
      internal RangeSpecificData CurrentRangeSpecificUIData
      {
         get
         {
            RangeSpecificData curRangeData = null;
            if(parent.RangesListData?.SelectedItem != null && !parent.rangesSpecificData.TryGetValue(parent.RangesListData.SelectedItem, out curRangeData))
            {
               curRangeData = new RangeSpecificData();
               parent.rangesSpecificData[parent.RangesListData.SelectedItem] = curRangeData;
            }
            return curRangeData;
         }
      }
   }

   /// <summary>
   /// External section family, section types and materials for one input member; each stays null
   /// until assigned.
   /// </summary>
   class RangeInputElementExternalValues
   {
      internal StringOrWildcard ExternalSectionFamily;
      internal IList<StringOrWildcard> ExternalSectionTypes;
      internal IList<StringOrWildcard> ExternalMaterials;
   }

   /// <summary>
   /// Per-range data; ExternalValues is indexed by input member number.
   /// </summary>
   class RangeSpecificData
   {
      internal bool DefinedBySectionShapeParameters;

      internal List<RangeInputElementExternalValues> ExternalValues;

      internal RangeSpecificData(bool definitionMethod = true)
      {
         DefinedBySectionShapeParameters = definitionMethod;
         ExternalValues = new List<RangeInputElementExternalValues>();
      }
   }

   //Describes one item in the input members datagrid
   public sealed class InputMemberData
   {
      //Revit id of the member to which range will be applied
      public Autodesk.Revit.DB.ElementId InputMemberId { get; set; }

      //A string identification of this member, it also appears in the datagrid column header
      public string InputMemberName { get; set; }

      //index of this member input
      public int InputMemberNumber { get; set; }
      public Autodesk.Revit.DB.Document Doc { get; set; }
      public InputMembersDataContext Parent { get; set; }

      internal StringOrWildcard ExternalSectionFamily { get => MyExternalValues.ExternalSectionFamily; set => MyExternalValues.ExternalSectionFamily = value; }
      internal IList<StringOrWildcard> ExternalSectionTypes { get => MyExternalValues.ExternalSectionTypes; set => MyExternalValues.ExternalSectionTypes = value; }
      internal IList<StringOrWildcard> ExternalMaterials { get => MyExternalValues.ExternalMaterials; set => MyExternalValues.ExternalMaterials = value; }

      /// <summary>
      /// Pads the selected range's list with empty entries up to this member's index, e.g. index 2
      /// on an empty list adds three entries, then returns that slot.
      /// </summary>
      private RangeInputElementExternalValues MyExternalValues
      {
         get
         {
            var rangeSpecificData = Parent.CurrentRangeSpecificUIData;
            while (rangeSpecificData.ExternalValues.Count <= InputMemberNumber)
            {
               rangeSpecificData.ExternalValues.Add(new RangeInputElementExternalValues());
            }
            return rangeSpecificData.ExternalValues[InputMemberNumber];
         }
      }
   }

   /// <summary>
   /// A list value with a display Name and a stored Value; equality, hashing and ordering use Name
   /// and the wildcard flag only.
   /// </summary>
   class StringOrWildcard : IEquatable<StringOrWildcard>, IComparable<StringOrWildcard>, IEquatable<string>, IComparable<string>
   {
      /// <summary>
      /// One shared wildcard instance whose Name and Value are both the "any" resource text.
      /// </summary>
      public static StringOrWildcard Wildcard { get; } = new StringOrWildcard(Autodesk.SteelConnectionsUI.Properties.Resources.RvtExtString_Any) { IsWildcard = true };
      public string Name { get; set; }
      public string Value { get; set; }
      public bool IsWildcard { get; private set; } = false;
      public bool IsExternal { get; private set; } = false;

      public StringOrWildcard(string name, string value)
      {
         Name = name;
         Value = value;
      }
      public StringOrWildcard(string name) : this(name, name) { }

      public static bool CheckIsWildcard(object o)
      {
         return (o as StringOrWildcard)?.IsWildcard ?? false;
      }

      /// <summary>
      /// Marks the value as external; Value falls back to name when none is given.
      /// </summary>
      public static StringOrWildcard External(string name, string value = null)
      {
         return new StringOrWildcard(name, value ?? name) { IsExternal = true };
      }

      /// <summary>
      /// Displays "family : type" but keeps only the type as Value, e.g. family "HSS" and type
      /// "6x6" give Name "HSS : 6x6" and Value "6x6".
      /// </summary>
      public static StringOrWildcard FromFamilyAndType(string family, string type)
      {
         return new StringOrWildcard(family + " : " + type, type);
      }

      public override string ToString()
      {
         return Name;
      }

      /// <summary>
      /// Dispatches on the runtime type, so comparing with a plain string uses the string rule
      /// below.
      /// </summary>
      public override bool Equals(object obj)
      {
         if (obj is string)
            return Equals(obj as string);
         return Equals(obj as StringOrWildcard);
      }

      /// <summary>
      /// Hashes Name only, which matches Equals, since equal instances always share a Name.
      /// </summary>
      public override int GetHashCode()
      {
         return Name.GetHashCode();
      }

      public bool Equals(StringOrWildcard o)
      {
         // A wildcard and a normal entry with the same Name are not equal.
         return (o?.Name == Name && o?.IsWildcard == IsWildcard);
      }
      public bool Equals(string o)
      {
         // A wildcard never equals any string, even its own display text.
         return (!IsWildcard && Name == o);
      }
      /// <summary>
      /// Sorts the wildcard before every normal entry, then orders by string.Compare on Name, which
      /// is culture-sensitive.
      /// </summary>
      public int CompareTo(StringOrWildcard o)
      {
         if (this.IsWildcard && !o.IsWildcard)
            return -1; // wildcard goes first

         if (o.IsWildcard && !IsWildcard)
            return 1;

         return string.Compare(Name, o?.Name);
      }

      public int CompareTo(string o)
      {
         if (!IsWildcard)
         {
            return string.Compare(Name, o);
         }
         else
         {
            // The wildcard sorts before any string, including one equal to its Name.
            return -1; // wildcard goes first
         }
      }
   }

   /// <summary>
   /// Display wrapper for a structural section shape, with a flag for whether it is supported.
   /// </summary>
   public class SectionShapeUI
   {
      public string Name
      {
         get
         {
            // A shape value cast to -1 is shown as the "any" text instead of being looked up
            // through LabelUtils.
            if ((int)SectionShapeVal == -1)
               return Autodesk.SteelConnectionsUI.Properties.Resources.RvtExtString_Any;
            return Autodesk.Revit.DB.LabelUtils.GetStructuralSectionShapeName(SectionShapeVal);
         }
      }
      public string InternalName
      {
         get
         {
            return SectionShapeVal.ToString();
         }
      }
      public string ASName
      {
         get
         {
            return "Not used!";
         }
      }

      public bool IsSupported { get; set; }
      public Autodesk.Revit.DB.Structure.StructuralSections.StructuralSectionShape SectionShapeVal { get; set; }
      public SectionShapeUI(Autodesk.Revit.DB.Structure.StructuralSections.StructuralSectionShape e) { SectionShapeVal = e; }
   }
}
