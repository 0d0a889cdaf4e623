/*
 * Declares the contract for an external server that creates, draws, picks, recolors, describes and
 * refreshes external data types held in a Revit document. Creation goes through the
 * GetNewExternalDataType overloads or CreateExternalDataTypeFromSourceId. Most later calls take
 * the ExternalDataType back together with a handle type or instance id. Objects inside the data
 * are addressed by Int32 keys. Picking returns lists of these keys, and the color and selection
 * methods take them back.
 */
namespace Autodesk.Revit.DB
{
public interface IExternalDataTypeServer : Autodesk.Revit.DB.ExternalService.IExternalServer
{
System.Collections.Generic.IList<Autodesk.Revit.DB.ExternalDataPropertyInfo> GetTypePropertiesNames();
/// <summary>
/// Creates the data from a local file path. The link options and initial transform are passed
/// straight through to the implementation.
/// </summary>
Autodesk.Revit.DB.ExternalDataType GetNewExternalDataType(Autodesk.Revit.DB.Document doc, System.String filePath, Autodesk.Revit.DB.ExternalData.CoordinationModelLinkOptions linkOptions, Autodesk.Revit.DB.Transform initialTrf);
/// <summary>
/// Creates the data from account, project, file and view identifiers. This is the only creation
/// overload with an out message, which C# requires to be assigned on every normal return.
/// </summary>
Autodesk.Revit.DB.ExternalDataType GetNewExternalDataType(Autodesk.Revit.DB.Document doc, System.String accountId, System.String projectId, System.String fileId, System.String viewName, Autodesk.Revit.DB.ExternalData.CoordinationModelLinkOptions linkOptions, Autodesk.Revit.DB.Transform initialTrf, out System.String exceptionMessage);
/// <summary>
/// Builds a new data type from an existing one. The isLocal flag chooses the variant.
/// </summary>
Autodesk.Revit.DB.ExternalDataType GetNewExternalDataType(Autodesk.Revit.DB.Document doc, System.Boolean isLocal, Autodesk.Revit.DB.ExternalDataType curData);
void DataRemoved(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.ExternalDataType data);
void Draw(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.View view, Autodesk.Revit.DB.DisplayStyle displayStyle, Autodesk.Revit.DB.ExternalDataType data, Autodesk.Revit.DB.ElementId handleInstanceId);
Autodesk.Revit.DB.Outline GetOutline(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.View view, Autodesk.Revit.DB.ExternalDataType data);
Autodesk.Revit.DB.ExternalDataTypeStatus GetStatus(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.ElementId handleTypeId, Autodesk.Revit.DB.ExternalDataType data);
/// <summary>
/// Together with the next two methods, this forms an update path. This one returns data, the
/// request returns nothing, and UpdateToLatestExternalData reports success as a Boolean.
/// </summary>
Autodesk.Revit.DB.ExternalDataType GetLatestExternalData(Autodesk.Revit.DB.ElementId handleTypeId, Autodesk.Revit.DB.ExternalDataType data);
void RequestUpdateToLatestExternalData(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.ElementId handleTypeId, Autodesk.Revit.DB.ExternalDataType data);
System.Boolean UpdateToLatestExternalData(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.ElementId handleTypeId, Autodesk.Revit.DB.ExternalDataType data);
void DataUnloaded(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.ElementId handleTypeId, Autodesk.Revit.DB.ExternalDataType data);
/// <summary>
/// Receives both the current and the new data, so the implementation can compare them or carry
/// state from one to the other.
/// </summary>
void DataReloaded(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.ElementId handleTypeId, Autodesk.Revit.DB.ExternalDataType curData, Autodesk.Revit.DB.ExternalDataType newData);
/// <summary>
/// Hit-testing takes integer screen coordinates plus a tolerance. It returns Int32 object keys that
/// can be passed back as objectIds.
/// </summary>
System.Collections.Generic.IList<System.Int32> PickPoint(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.View view, Autodesk.Revit.DB.ExternalDataType data, Autodesk.Revit.DB.ElementId handleInstanceId, System.Int32 xCoord, System.Int32 yCoord, System.Double pickEps);
/// <summary>
/// The box is given by its minimum and maximum integer corners rather than a point and a size.
/// </summary>
System.Collections.Generic.IList<System.Int32> PickBox(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.View view, Autodesk.Revit.DB.ExternalDataType data, Autodesk.Revit.DB.ElementId handleInstanceId, System.Int32 xCoordMin, System.Int32 yCoordMin, System.Int32 xCoordMax, System.Int32 yCoordMax);
System.Boolean OverrideGraphicsColor(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.View view, Autodesk.Revit.DB.ExternalDataType data, Autodesk.Revit.DB.ElementId handleInstanceId, System.Collections.Generic.IList<System.Int32> objectIds, Autodesk.Revit.DB.Color color);
System.Collections.Generic.IList<Autodesk.Revit.DB.ExternalDataPropertyInfo> GetAllParameters(Autodesk.Revit.DB.ExternalDataType data);
/// <summary>
/// Takes the same instance and objectIds as OverrideGraphicsColor, but no color argument.
/// </summary>
System.Boolean ResetGraphicsColorOverride(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.View view, Autodesk.Revit.DB.ExternalDataType data, Autodesk.Revit.DB.ElementId handleInstanceId, System.Collections.Generic.IList<System.Int32> objectIds);
System.Boolean Selected(System.Boolean selected, Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.ExternalDataType data, Autodesk.Revit.DB.ElementId handleInstanceId, System.Collections.Generic.IList<System.Int32> objectIds);
System.Boolean Preselected(System.Boolean preselected, Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.View view, Autodesk.Revit.DB.ExternalDataType data, Autodesk.Revit.DB.ElementId handleInstanceId, System.Int32 objectId);
System.Collections.Generic.IList<Autodesk.Revit.DB.ExternalDataPropertyInfo> GetObjectParameters(Autodesk.Revit.DB.ExternalDataType data, System.Int32 objectKey);
/// <summary>
/// A parameter is identified by two strings, a category and an internal name, within the object
/// given by objectKey. The value comes back as a string.
/// </summary>
System.String GetParameterValue(Autodesk.Revit.DB.ExternalDataType data, System.Int32 objectKey, System.String paramCategory, System.String paramInternalName);
System.String GetExternalObjectId(Autodesk.Revit.DB.ExternalDataType data, System.Int32 objectKey);
System.String GetExternalObjectOriginalId(Autodesk.Revit.DB.ExternalDataType data, System.Int32 objectKey);
/// <summary>
/// Maps the reverse way from GetExternalObjectId, turning a string id back into an Int32 key.
/// </summary>
System.Int32 GetObjectKey(Autodesk.Revit.DB.ExternalDataType data, System.String externalObjectId);
void UpdateOnDocumentOpened(Autodesk.Revit.DB.Document doc);
Autodesk.Revit.DB.ExternalDataType CreateExternalDataTypeFromSourceId(Autodesk.Revit.DB.Document doc, System.String sourceId);
System.String GetObjectCategory(Autodesk.Revit.DB.ExternalDataType data, System.Int32 objectKey);
System.String GetTopicId();
/// <summary>
/// Returns a Boolean alongside the out point. C# requires adjustedPoint to be assigned before any
/// normal return, so it is always set.
/// </summary>
System.Boolean AdjustLocalPointForMirroring(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.View view, Autodesk.Revit.DB.ElementId handleInstanceId, Autodesk.Revit.DB.XYZ inPoint, out Autodesk.Revit.DB.XYZ adjustedPoint);
}
}
