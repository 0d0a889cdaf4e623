/*
 * Plain value types that carry data between the Revit host and its web UI: reads produce RevitData
 * and ExtensibleStorageData, a save takes RevitSaveData, and replies are wrapped in ApiResponse
 * with a Status string taken from ApiResponseStatus.
 */
using Autodesk.LCASUIClient.Interop.Helpers;
using System.Collections.Generic;

namespace Autodesk.LCASUIClient.Interop
{
	public struct ExtensibleStorageData
	{
		public string JobId { get; set; }
		public string CountryName { get; set; }
		public string StandardName { get; set; }
	}

	public struct RevitData
	{
		public LoadCombinationData[] LoadCombinations { get; set; }
		public LoadCaseData[] LoadCases { get; set; }
		public LoadCombinationUsageData[] LoadCombinationUsages { get; set; }
		public LoadNatureData[] LoadNatures { get; set; }
	}

	public struct RevitSaveData
    {
		public LoadCombinationSaveData LoadCombinations { get; set; }
		public LoadCaseSaveData LoadCases { get; set; }
		public LoadNatureSaveData LoadNatures { get; set; }
		public LoadCombinationUsageSaveData LoadCombinationUsages { get; set; }
	}


	/// <summary>
	/// Envelope that the host serializes to JSON for its string replies; on error Status is the
	/// Error string and Error is filled, while Data keeps its default value.
	/// </summary>
	public struct ApiResponse<T>
	{
		public string Status { get; set; }
		public ErrorWithData Error { get; set; }
		public T Data { get; set; }
	}

	public struct ErrorWithData
	{
		public string ErrorMessage { get; set; }
		public string MetaData { get; set; }
	}

	public struct ApiResponseStatus
	{
		public static string Success = "Success";
		public static string Error = "Error";
	}

	/// <summary>
	/// Returned by each save helper; CreatedRecordsIdMap is handed on to later save steps so they
	/// can refer to records made earlier.
	/// </summary>
	public struct SaveDataResponse
	{
		public Dictionary<long, long> CreatedRecordsIdMap { get; set; }
		public bool Success { get; set; }
		public ErrorWithData Error { get; set; }
	}

}
