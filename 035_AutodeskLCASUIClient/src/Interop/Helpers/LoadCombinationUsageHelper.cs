/*
 * Reads and writes Revit LoadUsage elements as simple id/name records. Reads collect every
 * LoadUsage in the document, or one by id, and copy each element's id value and name into
 * LoadCombinationUsageData. A save takes one LoadCombinationUsageSaveData batch and applies
 * deletes, then edits, then creates. A failed edit returns before any create runs. The response
 * carries either an error code with the name being processed or a map from incoming ids to new
 * element ids. The members are static and share only the Revit document passed in, which Revit
 * only lets them modify while a transaction is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.LCASUIClient.Interop.Helpers
{
    public static class LoadCombinationUsageHelper
    {
        public static LoadCombinationUsageData[] GetLoadCombinationUsages(Autodesk.Revit.DB.Document _revitDoc)
        {
            var collector = new Autodesk.Revit.DB.FilteredElementCollector(_revitDoc);

            // OfClass keeps only LoadUsage elements, so the cast below never yields null; the
            // result array is sized to match, so slot i holds element i.
            var loadCombinationUsageElements = collector.OfClass(typeof(Autodesk.Revit.DB.Structure.LoadUsage)).ToElements();

            var returnLoadCombinationUsages = new LoadCombinationUsageData[loadCombinationUsageElements.Count];
            for (var i = 0; i < loadCombinationUsageElements.Count; i++)
            {
                LoadCombinationUsageData returnData = new LoadCombinationUsageData();
                var loadCombinationUsageFromDoc = loadCombinationUsageElements.ElementAt(i) as Autodesk.Revit.DB.Structure.LoadUsage;

                SetReturnLoadCombinationUsageData(ref returnData, loadCombinationUsageFromDoc);

                returnLoadCombinationUsages[i] = returnData;
            }

            return returnLoadCombinationUsages;
        }
        /// <summary>
        /// All three arrays must be non-null, since each helper reads Length before anything else;
        /// empty arrays simply skip their step.
        /// </summary>
        public static SaveDataResponse SaveLoadCombinationUsages(Autodesk.Revit.DB.Document _revitDoc, LoadCombinationUsageSaveData loadCombinationUsageSaveData)
        {
            long[] deletedLoadCombinationUsages = loadCombinationUsageSaveData.DeletedLoadCombinationUsages;
            LoadCombinationUsageData[] editedLoadCombinationUsages = loadCombinationUsageSaveData.EditedLoadCombinationUsages;
            LoadCombinationUsageData[] createdLoadCombinationUsages = loadCombinationUsageSaveData.CreatedLoadCombinationUsages;

            // Deletes run first, so names held by deleted usages are gone before edits and creates
            // check uniqueness; a delete failure is rethrown and escapes this method uncaught.
            DeleteLoadCombinationUsages(_revitDoc, deletedLoadCombinationUsages);

            var editResult = EditLoadCombinationUsages(_revitDoc, editedLoadCombinationUsages);
            // Edits applied before the failing item stay applied; only the creates are skipped.
            if (!editResult.Success)
            {
                return editResult;
            }
            return CreateLoadCombinationUsages(_revitDoc, createdLoadCombinationUsages);
        }

        /// <summary>
        /// The id must name a LoadUsage; otherwise the as-cast gives null and
        /// SetReturnLoadCombinationUsageData dereferences it.
        /// </summary>
        public static LoadCombinationUsageData GetLoadCombinationUsage(Autodesk.Revit.DB.Document _revitDoc, long id)
        {
            var returnData = new LoadCombinationUsageData();
            ElementId tempGeneratedId = new ElementId(id);

            var loadCombinationUsageFromDoc = _revitDoc.GetElement(tempGeneratedId) as Autodesk.Revit.DB.Structure.LoadUsage;

            SetReturnLoadCombinationUsageData(ref returnData, loadCombinationUsageFromDoc);

            return returnData;
        }

        /// <summary>
        /// The incoming Id is used only to check whether a LoadUsage already exists under it; the
        /// new element gets its id from Revit. For example, if incoming Id 5 already names a
        /// LoadUsage, nothing is created and null is returned.
        /// </summary>
        public static LoadCombinationUsageData? CreateLoadCombinationUsage(Autodesk.Revit.DB.Document _revitDoc, LoadCombinationUsageData incomingLoadCombinationUsage)
        {
            ElementId tempGeneratedId = new ElementId(incomingLoadCombinationUsage.Id);
            var anExisting = _revitDoc.GetElement(tempGeneratedId);
            if (!(anExisting is Autodesk.Revit.DB.Structure.LoadUsage))
            {
                var result = Autodesk.Revit.DB.Structure.LoadUsage.Create(_revitDoc, incomingLoadCombinationUsage.Name);

                var returnData = new LoadCombinationUsageData();

                SetReturnLoadCombinationUsageData(ref returnData, result);
                return returnData;
            }

            return null;
        }

        /// <summary>
        /// Returns null when the id does not name a LoadUsage. Exceptions from setting Name, such
        /// as a duplicate name, reach EditLoadCombinationUsages, which turns them into error codes.
        /// </summary>
        public static LoadCombinationUsageData? EditLoadCombinationUsage(Autodesk.Revit.DB.Document _revitDoc, LoadCombinationUsageData incomingLoadCombinationUsage)
        {
            try
            {
                ElementId tempGeneratedId = new ElementId(incomingLoadCombinationUsage.Id);
                var foundEditLoadCombinationUsage = _revitDoc.GetElement(tempGeneratedId);

                if (foundEditLoadCombinationUsage is Autodesk.Revit.DB.Structure.LoadUsage editedLoadCombinationUsage)
                {
                    editedLoadCombinationUsage.Name = incomingLoadCombinationUsage.Name;
                    var returnData = new LoadCombinationUsageData();
                    SetReturnLoadCombinationUsageData(ref returnData, editedLoadCombinationUsage);

                    return returnData;
                }
            }
            catch (Exception)
            {
                throw;
            }

            return null;
        }

        /// <summary>
        /// The struct is passed by ref so the caller's own copy receives the values; Id.Value is
        /// the long form of the ElementId, matching the long Id the client sends.
        /// </summary>
        private static void SetReturnLoadCombinationUsageData(ref LoadCombinationUsageData returnData, Autodesk.Revit.DB.Structure.LoadUsage loadCombinationUsageFromDoc)
        {
            returnData.Id = loadCombinationUsageFromDoc.Id.Value;
            returnData.Name = loadCombinationUsageFromDoc.Name;
        }

        /// <summary>
        /// Ids that no longer resolve to an element are skipped silently, so deleting an already
        /// removed usage is not an error.
        /// </summary>
        private static void DeleteLoadCombinationUsages(Autodesk.Revit.DB.Document _revitDoc, long[] deletedLoadCombinationUsages)
        {
            if (deletedLoadCombinationUsages.Length == 0)
            {
                return;
            }

            try
            {
                for (var i = 0; i < deletedLoadCombinationUsages.Length; i++)
                {

                    ElementId tempGeneratedId = new ElementId(deletedLoadCombinationUsages[i]);
                    var foundElementToDelete = _revitDoc.GetElement(tempGeneratedId);

                    if (foundElementToDelete != null)
                    {
                        _revitDoc.Delete(tempGeneratedId);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// The loop stops at the first exception, and currentLoadName then still holds the name of
        /// the item that failed, which is reported as MetaData.
        /// </summary>
        private static SaveDataResponse EditLoadCombinationUsages(Autodesk.Revit.DB.Document _revitDoc, LoadCombinationUsageData[] editedLoadCombinationUsages)
        {
            SaveDataResponse creaetResult = new SaveDataResponse
            {
                Success = true
            };

            string currentLoadName = string.Empty; // Keep track of the current usage name in the loop for error handling

            if (editedLoadCombinationUsages.Length == 0)
            {
                return creaetResult;
            }

            try
            {
                for (var i = 0; i < editedLoadCombinationUsages.Length; i++)
                {
                    currentLoadName = editedLoadCombinationUsages[i].Name;
                    // A null result, meaning the id named no LoadUsage, is not treated as a
                    // failure.
                    var result = EditLoadCombinationUsage(_revitDoc, editedLoadCombinationUsages[i]);
                }
            }
            catch (Exception e)
            {
                creaetResult.Success = false;

                // The error code is chosen by matching Revit's message text, so a differently
                // worded message falls through to the generic code.
                if (e.Message.Contains("Name must be unique"))
                {
                    creaetResult.Error = new ErrorWithData { ErrorMessage = "REVIT_UNIQUE_USAGE_NAME_EDIT_ERROR_NAME", MetaData = currentLoadName };
                }
                else
                {
                    creaetResult.Error = new ErrorWithData() { ErrorMessage = "REVIT_GENERIC_SAVE_ERROR_NAME", MetaData = currentLoadName };
                }
            }
            return creaetResult;
        }
        /// <summary>
        /// CreatedRecordsIdMap is keyed by the incoming Id. For example, an incoming {Id 3, Name
        /// "Wind"} that creates an element whose id value is 412 yields map[3] = 412.
        /// </summary>
        private static SaveDataResponse CreateLoadCombinationUsages(Autodesk.Revit.DB.Document _revitDoc, LoadCombinationUsageData[] createdLoadCombinationUsages)
        {
            SaveDataResponse creaetResult = new SaveDataResponse
            {
                CreatedRecordsIdMap = new Dictionary<long, long>(),
                Success = true
            };
            string currentLoadName = string.Empty; // Keep track of the current usage name in the loop for error handling
            if (createdLoadCombinationUsages.Length == 0)
            {
                return creaetResult;
            }

            try
            {
                for (var i = 0; i < createdLoadCombinationUsages.Length; i++)
                {
                    currentLoadName = createdLoadCombinationUsages[i].Name;
                    var result = CreateLoadCombinationUsage(_revitDoc, createdLoadCombinationUsages[i]);

                    // Store this info to use to set created IDs back on the PD client side
                    if (result.HasValue)
                    {
                        // Assigning through the indexer means duplicate incoming ids overwrite
                        // each other instead of throwing.
                        creaetResult.CreatedRecordsIdMap[createdLoadCombinationUsages[i].Id] = result.Value.Id;
                    }
                }
            }
            catch (Exception e)
            {
                creaetResult.Success = false;

                // This match text differs from the one used for edits, because create and rename
                // report duplicate names with different messages.
                if (e.Message.Contains("The given name is not unique"))
                {
                    creaetResult.Error = new ErrorWithData { ErrorMessage = "REVIT_UNIQUE_USAGE_NAME_CREATE_ERROR_NAME", MetaData = currentLoadName };
                }
                else
                {
                    creaetResult.Error = new ErrorWithData() { ErrorMessage = "REVIT_GENERIC_SAVE_ERROR_NAME", MetaData = currentLoadName };
                }
            }
            return creaetResult;
        }
    }

    /// <summary>
    /// A value type, so copies are independent and a default instance has a null Name and Id 0.
    /// </summary>
    public struct LoadCombinationUsageData
    {
        public string Name { get; set; }
        public long Id { get; set; }
    }

    public struct LoadCombinationUsageSaveData
    {
        public LoadCombinationUsageData[] EditedLoadCombinationUsages { get; set; }
        public LoadCombinationUsageData[] CreatedLoadCombinationUsages { get; set; }
        public long[] DeletedLoadCombinationUsages { get; set; }
    }
}
