/*
 * Converts Revit load combinations to and from LoadCombinationData records and applies a client's
 * edits, creations and deletions to a document. Type and State travel as enum value names, usages
 * as id arrays, and components as load-case ids with factors. SaveLoadCombinations edits before it
 * creates and stops at the first failing batch. Both paths first swap usage and load-case ids
 * through the created-id maps, then write type, state, usages and components through
 * SetNewLoadCombinationData and read the result back. Failures become a SaveDataResponse holding
 * an error key and the name being processed.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.LCASUIClient.Interop.Helpers
{
    /// <summary>
    /// UsageIds and Components are arrays, so copies of this struct share them and the id remapping
    /// in CreateLoadCombination and EditLoadCombination writes through to the caller's data.
    /// </summary>
    public struct LoadCombinationData
    {
        public string Name { get; set; }
        public long Id { get; set; }
        public string Type { get; set; }
        public string State { get; set; }
        public long[] UsageIds { get; set; }
        public LoadCombinationComponentData[] Components { get; set; }
    }

    /// <summary>
    /// One factored term of a combination: a load case id and its multiplier.
    /// </summary>
    public struct LoadCombinationComponentData
    {
        public long LoadCaseId { get; set; }
        public double Factor { get; set; }
    }

    /// <summary>
    /// Deleted combinations are given by id only and are removed through DeleteLoadCombinations.
    /// </summary>
    public struct LoadCombinationSaveData
    {
        public LoadCombinationData[] EditedLoadCombinations { get; set; }
        public LoadCombinationData[] CreatedLoadCombinations { get; set; }
        public long[] DeletedLoadCombinations { get; set; }
    }

    public static class LoadCombinationHelper
    {
        public static LoadCombinationData[] GetLoadCombinations(Document _revitDoc)
        {
            FilteredElementCollector collector = new FilteredElementCollector(_revitDoc);
            var loadCombinationCollection = collector.OfClass(typeof(LoadCombination)).ToElements();
            LoadCombinationData[] loadCombinations = new LoadCombinationData[loadCombinationCollection.Count];
            for (int i = 0; i < loadCombinationCollection.Count; ++i)
            {
                LoadCombinationData loadCombinationData = default;
                var loadCombinationFromDoc = loadCombinationCollection.ElementAt(i) as LoadCombination;
                SetReturnLoadCombinationData(_revitDoc, ref loadCombinationData, loadCombinationFromDoc);
                loadCombinations[i] = loadCombinationData;
            }

            return loadCombinations;
        }

        /// <summary>
        /// Both maps take an incoming id to a document id, in the form SaveLoadCases returns as
        /// CreatedRecordsIdMap; load cases created in the same save must be in the document first,
        /// or components whose ids resolve to no element are dropped.
        /// </summary>
        public static SaveDataResponse SaveLoadCombinations(Document _revitDoc, LoadCombinationSaveData loadCombinationSaveData, Dictionary<long, long> createdLoadCasesIdMap, Dictionary<long, long> createdLoadUsagesIdMap)
        {
            var editedLoadCombinations = loadCombinationSaveData.EditedLoadCombinations;
            var createdLoadCombinations = loadCombinationSaveData.CreatedLoadCombinations;

            var result = EditLoadCombinations(_revitDoc, editedLoadCombinations, createdLoadCasesIdMap, createdLoadUsagesIdMap);
            if (result.Success == false)
            {
                return result;
            }

            return CreateLoadCombinations(_revitDoc, createdLoadCombinations, createdLoadCasesIdMap, createdLoadUsagesIdMap);
        }

        /// <summary>
        /// The id must name an existing load combination: the as cast result is read without a null
        /// check.
        /// </summary>
        public static LoadCombinationData GetLoadCombination(Document _revitDoc, long id)
        {
            LoadCombinationData loadCombinationData = default;
            var loadCombinationId = new ElementId(id);
            var loadCombinationFromDoc = _revitDoc.GetElement(loadCombinationId) as LoadCombination;
            SetReturnLoadCombinationData(_revitDoc, ref loadCombinationData, loadCombinationFromDoc);

            return loadCombinationData;
        }

        /// <summary>
        /// Returns null instead of creating anything when the incoming Id already resolves to a
        /// load combination; CreateLoadCombinations reports that as a generic save error. The
        /// remapping loops write into the UsageIds and Components arrays the caller passed in.
        /// </summary>
        public static LoadCombinationData? CreateLoadCombination(Document _revitDoc, LoadCombinationData incomingLoadCombination, Dictionary<long, long> createdLoadCasesIdMap, Dictionary<long, long> createdLoadUsagesIdMap)
        {
            var loadCombinationIdFromDoc = new ElementId(incomingLoadCombination.Id);
            LoadCombination loadCombinationFromDoc = _revitDoc.GetElement(loadCombinationIdFromDoc) as LoadCombination;

            if (loadCombinationFromDoc == null)
            {
                for (int i = 0; i < incomingLoadCombination.UsageIds.Length; i++)
                {
                    long createdLoadUsage;
                    // Example: with createdLoadUsagesIdMap {-2: 930}, usage -2 becomes 930; ids
                    // not in the map are kept as they are.
                    if (createdLoadUsagesIdMap.TryGetValue(incomingLoadCombination.UsageIds[i], out createdLoadUsage))
                    {
                        incomingLoadCombination.UsageIds[i] = createdLoadUsage;
                    }
                }

                for (int i = 0; i < incomingLoadCombination.Components.Length; i++)
                {
                    long createdLoadCaseId;
                    if (createdLoadCasesIdMap.TryGetValue(incomingLoadCombination.Components[i].LoadCaseId, out createdLoadCaseId))
                    {
                        incomingLoadCombination.Components[i].LoadCaseId = createdLoadCaseId;
                    }
                }

                // Created with the name only; type, state, usages and components are set
                // afterwards on the new element.
                var newLoadCombination = LoadCombination.Create(
                    _revitDoc,
                    incomingLoadCombination.Name
                );

                SetNewLoadCombinationData(_revitDoc, ref newLoadCombination, incomingLoadCombination);

                //setReturnData
                LoadCombinationData returnData = default;
                SetReturnLoadCombinationData(_revitDoc, ref returnData, newLoadCombination);

                return returnData;
            }

            return null;
        }

        /// <summary>
        /// Returns null when the id resolves to no load combination, which EditLoadCombinations
        /// treats as a failure. The rename runs before the other properties, so a rejected name
        /// leaves them unchanged.
        /// </summary>
        public static LoadCombinationData? EditLoadCombination(Document _revitDoc, LoadCombinationData incomingLoadCombination, Dictionary<long, long> createdLoadCasesIdMap, Dictionary<long, long> createdLoadUsagesIdMap)
        {
            var loadCombinationIdFromDoc = new ElementId(incomingLoadCombination.Id);
            LoadCombination loadCombinationFromDoc = _revitDoc.GetElement(loadCombinationIdFromDoc) as LoadCombination;

            if (loadCombinationFromDoc != null)
            {
                for (int i = 0; i < incomingLoadCombination.UsageIds.Length; i++)
                {
                    long createdLoadUsage;
                    if (createdLoadUsagesIdMap.TryGetValue(incomingLoadCombination.UsageIds[i], out createdLoadUsage))
                    {
                        incomingLoadCombination.UsageIds[i] = createdLoadUsage;
                    }
                }

                for (int i = 0; i < incomingLoadCombination.Components.Length; i++)
                {
                    long createdLoadCaseId;
                    if (createdLoadCasesIdMap.TryGetValue(incomingLoadCombination.Components[i].LoadCaseId, out createdLoadCaseId))
                    {
                        incomingLoadCombination.Components[i].LoadCaseId = createdLoadCaseId;
                    }
                }

                loadCombinationFromDoc.Name = incomingLoadCombination.Name;

                SetNewLoadCombinationData(_revitDoc, ref loadCombinationFromDoc, incomingLoadCombination);

                //setReturnData
                LoadCombinationData returnData = default;
                SetReturnLoadCombinationData(_revitDoc, ref returnData, loadCombinationFromDoc);

                return returnData;
            }

            return null;
        }

        private static void SetNewLoadCombinationData(Document _revitDoc, ref LoadCombination newLoadCombination, LoadCombinationData incomingLoadCombination)
        {
            // A type string other than these two leaves the combination's Type as it was.
            switch (incomingLoadCombination.Type)
            {
                case "Combination":
                    newLoadCombination.Type = LoadCombinationType.Combination;
                    break;

                case "Envelope":
                    newLoadCombination.Type = LoadCombinationType.Envelope;
                    break;
            }

            // Any unlisted or null state string falls through to Special.
            switch (incomingLoadCombination.State)
            {
                case "Serviceability":
                    newLoadCombination.State = LoadCombinationState.Serviceability;
                    break;

                case "Ultimate":
                    newLoadCombination.State = LoadCombinationState.Ultimate;
                    break;

                case "ServiceabilityQuasiPermanent":
                    newLoadCombination.State = LoadCombinationState.ServiceabilityQuasiPermanent;
                    break;
                case "ServiceabilityFrequent":
                    newLoadCombination.State = LoadCombinationState.ServiceabilityFrequent;
                    break;

                case "ServiceabilityRare":
                    newLoadCombination.State = LoadCombinationState.ServiceabilityRare;
                    break;

                case "Accidental":
                    newLoadCombination.State = LoadCombinationState.Accidental;
                    break;

                case "Special":
                default:
                    newLoadCombination.State = LoadCombinationState.Special;
                    break;
            }

            // Replaces the whole usage list with the incoming ids.
            newLoadCombination.SetUsageIds(
                incomingLoadCombination.UsageIds.Select(usageId => new ElementId(usageId)).ToList()
            );

            // Components are rebuilt and replace the existing list; an id that resolves to no
            // element is dropped, and one that resolves is taken as a load case.
            IList<LoadComponent> revitLoadComponents = new List<LoadComponent>();
            for (int i = 0; i < incomingLoadCombination.Components.Length; i++)
            {
                var incommingLoadComponent = incomingLoadCombination.Components[i];
                var loadBaseFromDoc = _revitDoc.GetElement(new ElementId(incommingLoadComponent.LoadCaseId));

                if (loadBaseFromDoc != null)
                {
                    var loadCaseFromDoc = loadBaseFromDoc as LoadCase;
                    revitLoadComponents.Add(new LoadComponent(loadCaseFromDoc.Id, incommingLoadComponent.Factor));
                }
            }
            newLoadCombination.SetComponents(revitLoadComponents);
        }

        /// <summary>
        /// State and Type are written as enum names, the form the switches in
        /// SetNewLoadCombinationData compare against. Components that refer to another load
        /// combination, or to an id that resolves to nothing, are left out.
        /// </summary>
        private static void SetReturnLoadCombinationData(Document _revitDoc, ref LoadCombinationData returnData, LoadCombination loadCombinationFromDoc)
        {
            returnData.Id = loadCombinationFromDoc.Id.Value;
            returnData.Name = loadCombinationFromDoc.Name;
            returnData.State = loadCombinationFromDoc.State.ToString();
            returnData.Type = loadCombinationFromDoc.Type.ToString();

            returnData.UsageIds = loadCombinationFromDoc.GetUsageIds().Select(elementId => elementId.Value).ToArray();

            IList<LoadComponent> components = loadCombinationFromDoc.GetComponents();
            List<LoadCombinationComponentData> combinationComponentData = new List<LoadCombinationComponentData>();
            for (int i = 0; i < components.Count; i++)
            {
                LoadComponent component = components[i];
                var loadBaseFromDoc = _revitDoc.GetElement(component.LoadCaseOrCombinationId);
                if (loadBaseFromDoc is LoadCase)
                {
                    combinationComponentData.Add(new()
                    {
                        Factor = component.Factor,
                        LoadCaseId = loadBaseFromDoc.Id.Value,
                    });
                }
            }

            returnData.Components = combinationComponentData.ToArray();
        }

        /// <summary>
        /// A null or empty array returns at once; ids that no longer resolve are skipped.
        /// </summary>
        public static void DeleteLoadCombinations(Document _revitDoc, long[] deletedLoadCombinations)
        {
            if (deletedLoadCombinations == null || deletedLoadCombinations.Length == 0)
            {
                return;
            }

            try
            {
                for (int i = 0; i < deletedLoadCombinations.Length; i++)
                {
                    var deletedLoadCombinationId = new ElementId(deletedLoadCombinations[i]);
                    var element = _revitDoc.GetElement(deletedLoadCombinationId);

                    if (element != null)
                    {
                        _revitDoc.Delete(deletedLoadCombinationId);
                    }
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Stops at the first failure, leaving earlier edits in the document; the name being edited
        /// at that moment becomes MetaData.
        /// </summary>
        private static SaveDataResponse EditLoadCombinations(Document _revitDoc, LoadCombinationData[] editedLoadCombinations, Dictionary<long, long> createdLoadCasesIdMap, Dictionary<long, long> createdLoadUsagesIdMap)
        {
            SaveDataResponse result = new SaveDataResponse();
            result.Success = true;
            string incommingLoadCombinationName = string.Empty;
            if (editedLoadCombinations.Length == 0)
            {
                return result;

            }
            try
            {
                for (int i = 0; i < editedLoadCombinations.Length; ++i)
                {
                    incommingLoadCombinationName = editedLoadCombinations[i].Name;
                    var resultlLoadCombinationData = EditLoadCombination(_revitDoc, editedLoadCombinations[i], createdLoadCasesIdMap, createdLoadUsagesIdMap);

                    if (!resultlLoadCombinationData.HasValue)
                    {
                        // A bare Exception's message lacks the duplicate-name text, so a missing
                        // combination is reported as the generic save error.
                        throw new System.Exception();
                    }
                }
            }
            catch (System.Exception e)
            {
                result.Success = false;
                if (e.Message.Contains("Name must be unique"))
                {
                    result.Error = new() { ErrorMessage = "REVIT_UNIQUE_LOADCOMBINATION_NAME_EDIT_ERROR_NAME", MetaData = incommingLoadCombinationName };
                }
                else
                {
                    result.Error = new() { ErrorMessage = "REVIT_GENERIC_SAVE_ERROR_NAME", MetaData = incommingLoadCombinationName };
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike CreateLoadCases this fills no CreatedRecordsIdMap; each element of
        /// createdLoadCombinations instead gets the id Revit assigned, written back into the
        /// caller's array.
        /// </summary>
        private static SaveDataResponse CreateLoadCombinations(Document _revitDoc, LoadCombinationData[] createdLoadCombinations, Dictionary<long, long> createdLoadCasesIdMap, Dictionary<long, long> createdLoadUsagesIdMap)
        {
            // Create
            SaveDataResponse result = new SaveDataResponse();
            result.Success = true;
            string incommingLoadCombinationName = string.Empty;

            if (createdLoadCombinations.Length == 0)
            {
                return result;
            }


            try
            {
                for (int i = 0; i < createdLoadCombinations.Length; ++i)
                {
                    incommingLoadCombinationName = createdLoadCombinations[i].Name;
                    var createdLoadCaseData = CreateLoadCombination(_revitDoc, createdLoadCombinations[i], createdLoadCasesIdMap, createdLoadUsagesIdMap);
                    if (createdLoadCaseData == null)
                    {
                        throw new System.Exception();
                    }

                    // If a later entry's incoming Id equals the id just assigned,
                    // CreateLoadCombination would find the new combination under it and refuse to
                    // create; that entry takes this entry's old Id, which resolved to no
                    // combination. Example: entries 500 and 501, the first created as 501: the
                    // second becomes 500, the first 501.
                    for (int j = i + 1; j < createdLoadCombinations.Length; j++)
                    {
                        if (createdLoadCombinations[j].Id == createdLoadCaseData.Value.Id)
                        {
                            createdLoadCombinations[j].Id = createdLoadCombinations[i].Id;
                            break;
                        }
                    }

                    createdLoadCombinations[i].Id = createdLoadCaseData.Value.Id;
                }
            }
            catch (System.Exception e)
            {
                result.Success = false;
                // The create path matches its own duplicate-name text, which differs from the one
                // EditLoadCombinations looks for.
                if (e.Message.Contains("The given name is not unique"))
                {
                    result.Error = new() { ErrorMessage = "REVIT_UNIQUE_LOADCOMBINATION_NAME_CREATE_ERROR_NAME", MetaData = incommingLoadCombinationName };
                }
                else
                {
                    result.Error = new() { ErrorMessage = "REVIT_GENERIC_SAVE_ERROR_NAME", MetaData = incommingLoadCombinationName };
                }
            }

            return result;
        }
    }
}
