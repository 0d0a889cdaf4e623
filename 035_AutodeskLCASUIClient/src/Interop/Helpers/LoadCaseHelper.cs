/*
 * Converts Revit load cases to and from plain LoadCaseData records and applies a client's edits,
 * creations and deletions to a document. Reads collect every LoadCase element and flag each one
 * that a load element refers to, using one map built from all LoadBase elements. SaveLoadCases
 * runs edits before creations and stops at the first failing batch. Revit exceptions become a
 * SaveDataResponse holding an error key and the name being processed. Incoming nature ids are
 * first looked up in a map of created natures so that they point at document ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.LCASUIClient.Interop.Helpers
{
    /// <summary>
    /// One load case as exchanged with the client; Id and NatureId hold ElementId values, and
    /// IsConnectedWithLoad is true when some load element in the document refers to this case.
    /// </summary>
    public struct LoadCaseData
    {
        public string Name { get; set; }
        public long Id { get; set; }
        public int Number { get; set; }
        public long NatureId { get; set; }
        public bool IsConnectedWithLoad { get; set; }
    }

    /// <summary>
    /// A save request: edited and created cases carry full data, deleted ones only their ids, which
    /// go through DeleteLoadCases.
    /// </summary>
    public struct LoadCaseSaveData
    {
        public LoadCaseData[] EditedLoadCases { get; set; }
        public LoadCaseData[] CreatedLoadCases { get; set; }
        public long[] DeletedLoadCases { get; set; }
    }

    public static class LoadCaseHelper
    {
        public static LoadCaseData[] GetLoadCases(Document _revitDoc)
        {
            FilteredElementCollector collector = new FilteredElementCollector(_revitDoc);
            var loadCaseCollection = collector.OfClass(typeof(LoadCase)).ToElements();
            Dictionary<long, bool> loadCasesIsConnectedLoadMap = GetLoadCasesIsConnectedLoadMap(_revitDoc);
            var loadCases = new LoadCaseData[loadCaseCollection.Count];
            for (int i = 0; i < loadCaseCollection.Count; ++i)
            {
                LoadCaseData loadCaseData = default;
                var loadCaseFromDoc = loadCaseCollection.ElementAt(i) as LoadCase;
                SetReturnLoadCaseData(ref loadCaseData, ref loadCasesIsConnectedLoadMap, loadCaseFromDoc);
                loadCases[i] = loadCaseData;
            }

            return loadCases;
        }

        /// <summary>
        /// If the edit result fails it is returned at once and no creation is attempted; otherwise
        /// the create result, with its CreatedRecordsIdMap, is returned.
        /// </summary>
        public static SaveDataResponse SaveLoadCases(Document _revitDoc, LoadCaseSaveData loadCaseSaveData, Dictionary<long, long> createdLoadNaturesIdMap)
        {
            // Edited are done first just to make sure if we have the same name in edited and created (need to delete and recreate), edited always gets named first
            var editedLoadCases = loadCaseSaveData.EditedLoadCases;
            var createdLoadCases = loadCaseSaveData.CreatedLoadCases;


            var result = EditLoadCases(_revitDoc, editedLoadCases, createdLoadNaturesIdMap);

            if (result.Success == false)
            {
                return result;
            }

            return CreateLoadCases(_revitDoc, createdLoadCases, createdLoadNaturesIdMap); ;
        }

        /// <summary>
        /// The id must name an existing load case: the element is cast with as and
        /// SetReturnLoadCaseData reads it without a null check.
        /// </summary>
        public static LoadCaseData GetLoadCase(Document _revitDoc, long id)
        {
            LoadCaseData loadCaseData = default;
            var loadNatureId = new ElementId(id);
            var loadCaseFromDoc = _revitDoc.GetElement(loadNatureId) as LoadCase;
            Dictionary<long, bool> loadCasesIsConnectedLoadMap = GetLoadCasesIsConnectedLoadMap(_revitDoc);
            SetReturnLoadCaseData(ref loadCaseData, ref loadCasesIsConnectedLoadMap, loadCaseFromDoc);

            return loadCaseData;
        }

        /// <summary>
        /// Creates a case only when incomingLoadCase.Id resolves to no load case; otherwise the
        /// bare Exception at the end is thrown, which CreateLoadCases reports as a generic save
        /// error. LoadCaseData is a struct, so the nature remapping below changes only this
        /// method's copy.
        /// </summary>
        public static LoadCaseData? CreateLoadCase(Document _revitDoc, LoadCaseData incomingLoadCase, Dictionary<long, long> createdLoadNatures)
        {
            try
            {
                LoadCase loadCaseFromDoc = _revitDoc.GetElement(new ElementId(incomingLoadCase.Id)) as LoadCase;
                if (loadCaseFromDoc == null)
                {
                    long createdLoadNatureId;
                    // Example: with createdLoadNatures {-3: 412} and NatureId -3, NatureId becomes
                    // 412, which is not negative, so the case gets nature 412; an unmapped
                    // negative id gets the document's none nature.
                    if (createdLoadNatures.TryGetValue(incomingLoadCase.NatureId, out createdLoadNatureId))
                    {
                        incomingLoadCase.NatureId = createdLoadNatureId;
                    }

                    ElementId natureId = null;
                    if (incomingLoadCase.NatureId < 0)
                    {
                        natureId = LoadNatureHelper.NoneLoadNatureId(_revitDoc);
                    }
                    else
                    {
                        natureId = new ElementId(incomingLoadCase.NatureId);
                    }

                    var newLoadCase = LoadCase.Create(
                        _revitDoc,
                        incomingLoadCase.Name,
                        natureId,
                        LoadCaseCategory.Defined
                    );

                    LoadCaseData returnData = default;
                    // An empty map is enough: a case created a moment ago has no loads, so
                    // IsConnectedWithLoad comes out false.
                    Dictionary<long, bool> loadCasesIsConnectedLoadMap = new Dictionary<long, bool>();

                    SetReturnLoadCaseData(ref returnData, ref loadCasesIsConnectedLoadMap, newLoadCase);

                    return returnData;
                }
            }
            catch (Exception e)
            {
                throw;
            }

            throw new Exception();
        }

        /// <summary>
        /// An id that resolves to no load case is ignored. The rename runs first, so if Revit
        /// rejects the name the nature is left unchanged and the exception reaches EditLoadCases.
        /// </summary>
        public static void EditLoadCase(Document _revitDoc, LoadCaseData incomingLoadCase, Dictionary<long, long> createdLoadNatures)
        {
            try
            {
                LoadCase loadCaseFromDoc = _revitDoc.GetElement(new ElementId(incomingLoadCase.Id)) as LoadCase;

                if (loadCaseFromDoc != null)
                {
                    loadCaseFromDoc.Name = incomingLoadCase.Name;

                    long createdLoadNatureId;
                    if (createdLoadNatures.TryGetValue(incomingLoadCase.NatureId, out createdLoadNatureId))
                    {
                        incomingLoadCase.NatureId = createdLoadNatureId;
                    }

                    // Only a positive id is used as is; zero or a negative id after remapping
                    // selects the none nature.
                    if (incomingLoadCase.NatureId > 0)
                    {
                        loadCaseFromDoc.NatureId = new ElementId(incomingLoadCase.NatureId);
                    }
                    else
                    {
                        loadCaseFromDoc.NatureId = LoadNatureHelper.NoneLoadNatureId(_revitDoc);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// A case missing from the map has no loads and reports false; loadCaseFromDoc must not be
        /// null.
        /// </summary>
        private static void SetReturnLoadCaseData(ref LoadCaseData returnData, ref Dictionary<long, bool> loadCasesIsConnectedLoadMap, LoadCase loadCaseFromDoc)
        {
            returnData.Id = loadCaseFromDoc.Id.Value;
            returnData.Name = loadCaseFromDoc.Name;
            returnData.Number = loadCaseFromDoc.Number;
            returnData.NatureId = loadCaseFromDoc.NatureId.Value;
            returnData.IsConnectedWithLoad = loadCasesIsConnectedLoadMap.TryGetValue(returnData.Id, out var isConnected) && isConnected;
        }

        /// <summary>
        /// Ids that no longer resolve to an element are skipped, so an id already removed does not
        /// fail.
        /// </summary>
        public static void DeleteLoadCases(Document _revitDoc, long[] deletedLoadCases)
        {
            if (deletedLoadCases.Length == 0)
            {
                return;
            }

            try
            {
                for (int i = 0; i < deletedLoadCases.Length; i++)
                {
                    var deletedLoadCaseId = new ElementId(deletedLoadCases[i]);
                    var element = _revitDoc.GetElement(deletedLoadCaseId);
                    if (element != null)
                    {
                        _revitDoc.Delete(deletedLoadCaseId);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Each load element marks its load case true, so the map holds only true values and a case
        /// with several loads appears once. Example: two loads on case 101 and one on 205 give
        /// {101: true, 205: true}.
        /// </summary>
        private static Dictionary<long, bool> GetLoadCasesIsConnectedLoadMap(Document _revitDoc)
        {
            FilteredElementCollector collector = new FilteredElementCollector(_revitDoc);
            var loadBaseCollection = collector.OfClass(typeof(LoadBase)).ToElements();
            Dictionary<long, bool> loadCasesIsConnectedLoadMap = new Dictionary<long, bool>();

            for (int i = 0; i < loadBaseCollection.Count; ++i)
            {
                var loadBaseFromDoc = loadBaseCollection.ElementAt(i) as LoadBase;
                loadCasesIsConnectedLoadMap[loadBaseFromDoc.LoadCaseId.Value] = true;
            }

            return loadCasesIsConnectedLoadMap;
        }

        /// <summary>
        /// Stops at the first exception; cases edited before it stay changed in the document. The
        /// name being edited at that moment becomes MetaData, and duplicate names are told apart
        /// from other failures by searching the exception text.
        /// </summary>
        private static SaveDataResponse EditLoadCases(Document _revitDoc, LoadCaseData[] editedLoadCases, Dictionary<long, long> createdLoadNatures)
        {
            SaveDataResponse result = new SaveDataResponse();
            result.Success = true;
            string incommingLoadCaseName = string.Empty;
            if (editedLoadCases.Length == 0)
            {
                return result;
            }

            try
            {
                for (int i = 0; i < editedLoadCases.Length; ++i)
                {
                    incommingLoadCaseName = editedLoadCases[i].Name;
                    EditLoadCase(_revitDoc, editedLoadCases[i], createdLoadNatures);
                }
            }
            catch (Exception e)
            {
                result.Success = false;
                if (e.Message.Contains("Name must be unique"))
                {
                    result.Error = new() { ErrorMessage = "REVIT_UNIQUE_LOADCASE_NAME_EDIT_ERROR_NAME", MetaData = incommingLoadCaseName };
                }
                else
                {
                    result.Error = new() { ErrorMessage = "REVIT_GENERIC_SAVE_ERROR_NAME", MetaData = incommingLoadCaseName };
                }   
            }

            return result;
        }

        /// <summary>
        /// CreatedRecordsIdMap pairs each incoming Id with the id Revit gave the new case, e.g.
        /// incoming 7 created as 880 gives {7: 880}, the same form LoadCombinationHelper takes as
        /// createdLoadCasesIdMap. On failure it keeps the pairs added before the failing case.
        /// </summary>
        private static SaveDataResponse CreateLoadCases(Document _revitDoc, LoadCaseData[] createdLoadCases, Dictionary<long, long> createdLoadNaturesIdMap)
        {
            // Create
            SaveDataResponse result = new SaveDataResponse();
            result.Success = true;
            string incommingLoadCaseName = string.Empty;

            result.CreatedRecordsIdMap = new Dictionary<long, long>();

            if (createdLoadCases.Length == 0)
            {
                return result;
            }

            try
            {
                for (int i = 0; i < createdLoadCases.Length; ++i)
                {
                    incommingLoadCaseName = createdLoadCases[i].Name;
                    var createdLoadCaseData = CreateLoadCase(_revitDoc, createdLoadCases[i], createdLoadNaturesIdMap);
                    result.CreatedRecordsIdMap[createdLoadCases[i].Id] = (long)createdLoadCaseData?.Id;
                }
            }
            catch (Exception e)
            {
                result.Success = false;
                // The creation path matches its own duplicate-name text, which differs from the
                // one matched for renames in EditLoadCases.
                if (e.Message.Contains("The given name is not unique"))
                {
                    result.Error = new() { ErrorMessage = "REVIT_UNIQUE_LOADCASE_NAME_CREATE_ERROR_NAME", MetaData = incommingLoadCaseName };
                }
                else
                {
                    result.Error = new() { ErrorMessage = "REVIT_GENERIC_SAVE_ERROR_NAME", MetaData = incommingLoadCaseName };
                }
            }

            return result;
        }
    }

}
