/*
 * Defines the JSON shapes for tree state, tree items and tab state. Each JsonProperty attribute
 * fixes the key name, so the C# property name and its casing do not affect serialization. For
 * example, the lowercase selections property still reads and writes "Selections". When Newtonsoft
 * finds a key missing from the input, the list properties stay null and the int and bool
 * properties stay 0 and false.
 */
using Autodesk.Revit.UI;
using System.Collections.Generic;
using Newtonsoft.Json;
using Autodesk.Revit.ApplicationServices;

namespace ProjectBrowser
{
	public class TreeStatus
	{
		/// <summary>
		/// The serialized key comes from the attribute, so renaming this property does not change
		/// the JSON.
		/// </summary>
		[JsonProperty("Selections")]
		public List<int> selections { get; set; }
		[JsonProperty("ActiveItems")]
		public List<int> ActiveItems { get; set; }
        [JsonProperty("ExpandedItems")]
        public List<int> ExpandedItems { get; set; }
		[JsonProperty("ExpandedItemsInSearch")]
		public List<int> ExpandedItemsInSearch { get; set; }
        [JsonProperty("FirstVisibleIndex")]
		public int FirstVisibleIndex { get; set; }
		[JsonProperty("ShouldScroll")]
		public bool ShouldScroll { get; set; }
	}

	public class TreeItemData
	{
        /// <summary>
        /// The JSON keys here are short and lowercase, unlike the PascalCase keys in TreeStatus.
        /// Both must keep matching what the page sends and expects.
        /// </summary>
        [JsonProperty("title")]
        public string TreeItemTitle { get; set; }
        [JsonProperty("id")]
        public int TreeItemId { get; set; }
        [JsonProperty("type")]
        public int TreeItemType { get; set; }
        /// <summary>
        /// One JSON "data" integer fills this property, and its meaning depends on the caller.
        /// </summary>
        [JsonProperty("data")]
        public int ParentOrOtherData { get; set; }
        [JsonProperty("stateIdx")]
        public int StateImageIdx { get; set; }
        [JsonProperty("typeForImage")]
        public int TypeForImage { get; set; }
        [JsonProperty("canExpandByDoubleClick")]
        public bool CanExpandByDoubleClick { get; set; }
		[JsonProperty("isEdited")]
        public bool isEdited { get; set; }
    }

    public class TabInfo
	{
		/// <summary>
		/// Tab types travel as plain integers, and an absent activeTabType reads as 0.
		/// </summary>
		[JsonProperty("activeTabType")]
		public int ActiveTabType { get; set; }
		[JsonProperty("visibleTabTypes")]
		public List<int> VisibleTabTypes { get; set; }
		[JsonProperty("firstVisIndexes")]
		public List<int> FirstVisIndexes { get; set; }
	}

}
