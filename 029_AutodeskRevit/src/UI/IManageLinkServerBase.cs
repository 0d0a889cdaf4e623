/*
 * Extends the data manager contract with notifications when the path type of one item or of
 * several items changes.
 */
namespace Autodesk.Revit.UI
{
public interface IManageLinkServerBase : Autodesk.Revit.UI.IExternalDataManagerServer
{
void OnPathTypeChanged(Autodesk.Revit.DB.Document pDocument, Autodesk.Revit.UI.ExternalDataManagerDataItemId dataId, System.String newPathType);
void OnPathTypesChanged(Autodesk.Revit.DB.Document pDocument, System.Collections.Generic.IList<Autodesk.Revit.UI.ExternalDataManagerDataItemId> dataIds, System.String newPathType);
}
}
