/*
 * Reads and writes Revit LoadNature elements in the same way as the usage helper, with
 * differences. The nature named "none" is hidden from listings, and NoneLoadNatureId keeps it
 * available. Creating and editing fall back to a lookup by name, where text up to the first colon
 * is ignored, so an existing nature is reused rather than duplicated. SaveLoadNatures only edits
 * and then creates. The deletions in the save data are left to the separate public
 * DeleteLoadNatures. Creation failures set Success to false without any error detail.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB; // Revit API

namespace Autodesk.LCASUIClient.Interop.Helpers
{
    public static class LoadNatureHelper
    {
        /// <summary>
        /// Compared with ==, so the match is exact and case-sensitive.
        /// </summary>
        public const string LOAD_NATURE_NONE_NAME = "none";

        /// <summary>
        /// Uses a List because the "none" nature is skipped, so the result size is not known in
        /// advance.
        /// </summary>
        public static LoadNatureData[] GetLoadNatures(Autodesk.Revit.DB.Document _revitDoc)
        {
            var collector = new Autodesk.Revit.DB.FilteredElementCollector(_revitDoc);
            var loadNatureElements = collector.OfClass(typeof(Autodesk.Revit.DB.Structure.LoadNature)).ToElements();

            var returnLoadNatures = new List<LoadNatureData>();

            for (var i = 0; i < loadNatureElements.Count; i++)
            {
                var loadNatureFromDoc = loadNatureElements.ElementAt(i) as Autodesk.Revit.DB.Structure.LoadNature;
                if (loadNatureFromDoc.Name == LOAD_NATURE_NONE_NAME) {
                    continue;
                }

                var returnData = new LoadNatureData();

                SetReturnLoadNatureData(ref returnData, loadNatureFromDoc);

                returnLoadNatures.Add(returnData);
            }

            return returnLoadNatures.ToArray();
        }

        /// <summary>
        /// Edits run before creations. If an edit fails, the edit response is returned and no
        /// natures are created.
        /// </summary>
        public static SaveDataResponse SaveLoadNatures(Autodesk.Revit.DB.Document _revitDoc, LoadNatureSaveData loadNaturesSaveData)
        {
            LoadNatureData[] editedLoadNatures = loadNaturesSaveData.EditedLoadNatures;
            LoadNatureData[] createdLoadNatures = loadNaturesSaveData.CreatedLoadNatures;
            var editResult = EditLoadNatures(_revitDoc, editedLoadNatures);
            if (!editResult.Success)
            {
                return editResult;
            }
            return CreateLoadNatures(_revitDoc, createdLoadNatures);
        }

        /// <summary>
        /// The id must name a LoadNature; otherwise the null cast result throws inside
        /// SetReturnLoadNatureData.
        /// </summary>
        public static LoadNatureData GetLoadNature(Autodesk.Revit.DB.Document _revitDoc, long id)
        {
            ElementId tempGeneratedId = new ElementId(id);

            var loadNatureFromDoc = _revitDoc.GetElement(tempGeneratedId) as Autodesk.Revit.DB.Structure.LoadNature;

            var returnData = new LoadNatureData();
            SetReturnLoadNatureData(ref returnData, loadNatureFromDoc);

            returnData.Name = loadNatureFromDoc.Name;
            returnData.Id = loadNatureFromDoc.Id.Value;

            return returnData;
        }

        /// <summary>
        /// Returns null when the Id already names a LoadNature. Otherwise, for a name such as
        /// "Group: Snow", it looks up "Snow". An existing nature with that name is returned
        /// unchanged; if none exists, a nature named "Snow" is created, using the stripped name
        /// rather than the original.
        /// </summary>
        public static LoadNatureData? CreateLoadNature(Autodesk.Revit.DB.Document _revitDoc, LoadNatureData incomingLoadNature)
        {
            ElementId tempGeneratedId = new ElementId(incomingLoadNature.Id);
            var anExisting = _revitDoc.GetElement(tempGeneratedId);
            if (!(anExisting is Autodesk.Revit.DB.Structure.LoadNature))
            {
                var returnData = CheckLoadNature(_revitDoc, incomingLoadNature.Name);
                // CheckLoadNature signals "not found" with an Id of -1.
                if (returnData.Id <= 0)
                {
                    var result = Autodesk.Revit.DB.Structure.LoadNature.Create(_revitDoc, returnData.Name);
                    SetReturnLoadNatureData(ref returnData, result);
                }
                    
                return returnData;
            }

            return null;
        }

        /// <summary>
        /// Has three outcomes: rename the nature found by id; otherwise return an existing nature
        /// whose colon-stripped name matches, without renaming it; otherwise throw.
        /// </summary>
        public static LoadNatureData EditLoadNature(Autodesk.Revit.DB.Document _revitDoc, LoadNatureData incomingLoadNature)
        {
            ElementId tempGeneratedId = new ElementId(incomingLoadNature.Id);
            var foundEditLoadNature = _revitDoc.GetElement(tempGeneratedId);

            if (foundEditLoadNature is Autodesk.Revit.DB.Structure.LoadNature editedLoadNature)
            {
                editedLoadNature.Name = incomingLoadNature.Name;
                var returnData = new LoadNatureData();
                SetReturnLoadNatureData(ref returnData, editedLoadNature);

                return returnData;
            }

            var exisitingName = CheckLoadNature(_revitDoc, incomingLoadNature.Name);
            if (exisitingName.Id > 0)
            {
                return exisitingName;
            }

            // This exception carries the default message, so EditLoadNatures reports it with the
            // generic key.
            throw new Exception();
        }

        /// <summary>
        /// Returns the "None" load nature. If not found, create the load nature
        /// </summary>
        /// <param name="_revitDoc"></param>
        public static ElementId NoneLoadNatureId(Autodesk.Revit.DB.Document _revitDoc)
        {
            // Scans for the first nature whose name is exactly "none".
            var collector = new Autodesk.Revit.DB.FilteredElementCollector(_revitDoc);
            var loadNatureElements = collector.OfClass(typeof(Autodesk.Revit.DB.Structure.LoadNature)).ToElements();

            ElementId noneLoadNatureId = null;

            for (var i = 0; i < loadNatureElements.Count; i++)
            {
                var loadNatureFromDoc = loadNatureElements.ElementAt(i) as Autodesk.Revit.DB.Structure.LoadNature;
                if (loadNatureFromDoc.Name == LOAD_NATURE_NONE_NAME)
                {
                    noneLoadNatureId = loadNatureFromDoc.Id;
                    break;
                }
            }

            if (noneLoadNatureId == null) // This should never happen. If the IF-clause gets true, "none" load nature
                                          // does not exists in the model, which can only happen if the load nature is 
                                          // deleted from the model - and this client code does not allow that, and
                                          // Load Case's don't know how to delete load natures, so they will not do that anyway.
            {
                // The fallback adds an element, so it needs an open transaction. The result stays
                // null if Create returns null.
                noneLoadNatureId = Autodesk.Revit.DB.Structure.LoadNature.Create(_revitDoc, LOAD_NATURE_NONE_NAME)?.Id;
            }

            return noneLoadNatureId;
        }

        private static void SetReturnLoadNatureData(ref LoadNatureData returnData, Autodesk.Revit.DB.Structure.LoadNature loadNatureFromDoc)
        {
            returnData.Id = loadNatureFromDoc.Id.Value;
            returnData.Name = loadNatureFromDoc.Name;
        }

        /// <summary>
        /// Public and not called by SaveLoadNatures. Ids that resolve to no element are skipped,
        /// and exceptions propagate. The array must not be null.
        /// </summary>
        public static void DeleteLoadNatures(Autodesk.Revit.DB.Document _revitDoc, long[] deletedLoadNatures)
        {
            if (deletedLoadNatures.Length == 0)
            {
                return;
            }
            try
            {
                for (var i = 0; i < deletedLoadNatures.Length; i++)
                {

                    ElementId tempGeneratedId = new ElementId(deletedLoadNatures[i]);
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

            return;
        }


        /// <summary>
        /// Search for a load nature by name and return its data. If the name contains a colon, only the text
        /// following the first colon is compared.
        /// If there is no result, return the compared name with an Id of -1
        /// </summary>
        /// <param name="_revitDoc"></param>
        /// <param name="name"></param>
        private static LoadNatureData CheckLoadNature(Autodesk.Revit.DB.Document _revitDoc, string name)
        {
            var collector = new Autodesk.Revit.DB.FilteredElementCollector(_revitDoc);
            var loadNatureElements = collector.OfClass(typeof(Autodesk.Revit.DB.Structure.LoadNature)).ToElements();

            string toCompareName = name;
            // For "Wind: Gust", IndexOf gives 4, Remove(0, 5) leaves " Gust", and TrimStart yields
            // "Gust". Only leading whitespace is trimmed, and text after a later colon stays.
            if (name.Contains(":"))
            {
                toCompareName = name.Remove(0, name.IndexOf(":") + 1).TrimStart();
            }

            Autodesk.Revit.DB.Structure.LoadNature loadNatureFromDoc;
            LoadNatureData returnData = new LoadNatureData();
            for (var i = 0; i < loadNatureElements.Count; i++)
            {
                loadNatureFromDoc = loadNatureElements.ElementAt(i) as Autodesk.Revit.DB.Structure.LoadNature;

                if (loadNatureFromDoc.Name == toCompareName)
                {
                    loadNatureFromDoc = loadNatureElements.ElementAt(i) as Autodesk.Revit.DB.Structure.LoadNature;

                    SetReturnLoadNatureData(ref returnData, loadNatureFromDoc);
                    return returnData;
                }
            }

            // The stripped name is returned, so CreateLoadNature creates the nature under the
            // stripped name.
            returnData.Name = toCompareName;
            returnData.Id = -1;
            return returnData;
        }

        /// <summary>
        /// Edits run in order and stop at the first exception, leaving earlier renames applied. The
        /// name of the failing item is reported as MetaData.
        /// </summary>
        private static SaveDataResponse EditLoadNatures(Autodesk.Revit.DB.Document _revitDoc, LoadNatureData[] editedLoadNatures)
        {
            SaveDataResponse creaetResult = new SaveDataResponse
            {
                Success = true
            };

            string currentLoadName = string.Empty; // Keep track of the current load nature name in the loop for error handling

            if (editedLoadNatures.Length == 0)
            {
                return creaetResult;
            }

            try
            {
                for (var i = 0; i < editedLoadNatures.Length; i++)
                {
                    currentLoadName = editedLoadNatures[i].Name;
                    var result = EditLoadNature(_revitDoc, editedLoadNatures[i]);
                }
            } 
            catch (Exception e) 
            {
                creaetResult.Success = false;

                if (e.Message.Contains("Name must be unique"))
                {
                    creaetResult.Error = new ErrorWithData { ErrorMessage = "REVIT_UNIQUE_NATURE_NAME_EDIT_ERROR_NAME", MetaData = currentLoadName };
                }
                else
                {
                    creaetResult.Error = new ErrorWithData() { ErrorMessage = "REVIT_GENERIC_SAVE_ERROR_NAME", MetaData = currentLoadName }; 
                }
            }
            return creaetResult;
        }
        /// <summary>
        /// A null result is turned into an exception so the batch is flagged as failed. Unlike the
        /// usage helper, no Error or item name is set, and earlier creations remain in the
        /// document.
        /// </summary>
        private static SaveDataResponse CreateLoadNatures(Autodesk.Revit.DB.Document _revitDoc, LoadNatureData[] createdLoadNatures)
        {
            SaveDataResponse creaetResult = new SaveDataResponse
            {
                Success = true,
                CreatedRecordsIdMap = new Dictionary<long, long>()
            };

            if (createdLoadNatures.Length == 0)
            {
                return creaetResult;
            }

            try
            {
                for (var i = 0; i < createdLoadNatures.Length; i++)
                {
                    var result = CreateLoadNature(_revitDoc, createdLoadNatures[i]);
                    if (result == null)
                    {
                        throw new Exception();
                    }

                    // Store this info to use to set created IDs back on the PD client side
                    creaetResult.CreatedRecordsIdMap[createdLoadNatures[i].Id] = result.Value.Id;
                }
            }
            catch (Exception)
            {
                creaetResult.Success = false;
            }
            return creaetResult;
        }
    }

    /// <summary>
    /// Id is -1 when the data comes from a failed lookup in CheckLoadNature.
    /// </summary>
    public struct LoadNatureData
    {
        public string Name { get; set; }
        public long Id { get; set; }
    }

    /// <summary>
    /// SaveLoadNatures reads only the edited and created arrays.
    /// </summary>
    public struct LoadNatureSaveData
    {
        public LoadNatureData[] EditedLoadNatures { get; set; }
        public LoadNatureData[] CreatedLoadNatures { get; set; }
        public long[] DeletedLoadNatures { get; set; }
    }
}
