namespace Autodesk.Revit.DocumentExtensions
{
  /// <summary>
  /// A service that works on documents and is resolved for a document.
  /// </summary>
  public interface IDocumentService
  {
  }
}
