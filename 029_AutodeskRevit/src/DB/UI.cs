/*
 * Declares two UI-facing server contracts. The first opens a data-management window for a document
 * and a server Guid under a native parent window. The second supplies a data manager with its
 * title, listed items, add commands and content tools, runs commands on the selected item ids,
 * reports whether each command is enabled, and gives previews.
 */
namespace Autodesk.Revit.DB
{
public interface IExternalUIServer : Autodesk.Revit.DB.ExternalService.IExternalServer
{
/// <summary>
/// hWnd is a raw native window handle passed as an IntPtr.
/// </summary>
void ShowExternalDataManagementWindow(Autodesk.Revit.DB.Document doc, System.Guid serverId, System.IntPtr hWnd);
}
}
namespace Autodesk.Revit.UI
{
public interface IExternalDataManagerServer : Autodesk.Revit.DB.ExternalService.IExternalServer
{
System.String GetTitle();
System.Collections.Generic.IList<Autodesk.Revit.UI.ExternalDataManagerDataItem> GetData(Autodesk.Revit.DB.Document document);
System.Collections.Generic.IList<Autodesk.Revit.UI.ExternalDataManagerCommandId> GetCommandsForAdd();
void OnCommand(Autodesk.Revit.DB.Document document, Autodesk.Revit.UI.ExternalDataManagerCommandId commandId, System.Collections.Generic.IList<Autodesk.Revit.UI.ExternalDataManagerDataItemId> dataIds);
/// <summary>
/// Takes the same arguments as OnCommand, so the enabled state can be checked for exactly the ids a
/// command would act on.
/// </summary>
System.Boolean IsCommandEnabled(Autodesk.Revit.DB.Document document, Autodesk.Revit.UI.ExternalDataManagerCommandId commandId, System.Collections.Generic.IList<Autodesk.Revit.UI.ExternalDataManagerDataItemId> dataIds);
System.IntPtr GetPreviewImage(Autodesk.Revit.DB.Document document, Autodesk.Revit.UI.ExternalDataManagerDataItemId dataId);
/// <summary>
/// Gives a file-path alternative to the IntPtr image handle returned by GetPreviewImage.
/// </summary>
System.String GetPreviewImageFile(Autodesk.Revit.DB.Document document, Autodesk.Revit.UI.ExternalDataManagerDataItemId dataId);
System.Collections.Generic.IList<Autodesk.Revit.UI.ExternalDataManagerTool> GetContentTools(Autodesk.Revit.DB.Document document);
System.Boolean IsEnabledInFamilyDocuments();
}
}
