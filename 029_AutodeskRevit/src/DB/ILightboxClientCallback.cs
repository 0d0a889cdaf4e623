/*
 * Declares callbacks for linking local elements into association groups, querying their local or
 * external counterparts, checking temporary graphics overrides, and applying a string of requested
 * changes to one element.
 */
namespace Autodesk.Revit.DB
{
public interface ILightboxClientCallback
{
System.Boolean HasTemporaryGraphicsOverrides(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.ElementId idElem);
/// <summary>
/// Both groups are sets, so duplicate ids within a group collapse. The Boolean result reports the
/// outcome to the caller.
/// </summary>
System.Boolean AddAssociationBetweenLocalElements(Autodesk.Revit.DB.Document doc, System.Collections.Generic.ISet<Autodesk.Revit.DB.ElementId> firstGroup, System.Collections.Generic.ISet<Autodesk.Revit.DB.ElementId> secondGroup);
System.Boolean RemoveAssociationsForLocalElement(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.ElementId id);
System.Collections.Generic.ISet<Autodesk.Revit.DB.ElementId> GetLocalCounterParts(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.ElementId id);
System.Collections.Generic.ISet<Autodesk.Revit.DB.ElementId> GetExternalCounterParts(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.ElementId id);
void ExecuteChangesRequestForElement(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.ElementId id, System.String changes);
}
}
