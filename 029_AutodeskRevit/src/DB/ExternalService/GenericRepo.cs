/*
 * Declares two repository contracts: an external server that undoes or redoes by Guid within a
 * document, and a helper that merges central data and receives save-to-central notifications.
 */
namespace Autodesk.Revit.DB.ExternalService
{
public interface IGenericRepoHelperServer : Autodesk.Revit.DB.ExternalService.IExternalServer
{
void Undo(Autodesk.Revit.DB.Document doc, System.Guid id);
void Redo(Autodesk.Revit.DB.Document doc, System.Guid id);
}
}
namespace Autodesk.Revit.DB
{
public interface IGenericRepoHelper
{
void MergeIntoSelf(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.GenericRepoLocalStorage centralData, System.Collections.Generic.ISet<Autodesk.Revit.DB.ElementId> toDeleteFromOther);
/// <summary>
/// These three hooks take only the document, so any state carried from prepare to success or
/// failure must live in the implementer or the document.
/// </summary>
void PrepareForSaveToCentral(Autodesk.Revit.DB.Document doc);
void SaveToCentralSucceeded(Autodesk.Revit.DB.Document doc);
void SaveToCentralFailed(Autodesk.Revit.DB.Document doc);
}
}
