using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
  /// <summary>
  /// The host's coordination-model client: temporary graphics overrides and highlighted references of a
  /// document, redraw requests, and the changes requests an add-in reports executed.
  /// </summary>
  public class LightboxClientManager
  {
    private static LightboxClientManager s_instance;
    internal Autodesk.Revit.Proxy.DB.LightboxClientManagerProxy m_proxy;
    internal LightboxClientManager(object proxy)
    {
      m_proxy = proxy as Autodesk.Revit.Proxy.DB.LightboxClientManagerProxy;
    }
    public static LightboxClientManager GetInstance()
    {
      if (s_instance == null)
      {
        s_instance = new LightboxClientManager(Autodesk.Revit.Proxy.DB.LightboxClientManagerProxy.GetInstance());
      }
      return s_instance;
    }
    /// <summary>
    /// A copy of the elements drawn with temporary overrides in the document.
    /// </summary>
    public ISet<ElementId> GetTemporaryGraphicsOverrides(Document document)
    {
      return m_proxy.GetTemporaryGraphicsOverrides(document);
    }
    public bool HasAnyTemporaryGraphicsOverrides(Document document)
    {
      return m_proxy.GetTemporaryGraphicsOverrides(document).Count > 0;
    }
    public void AddTemporaryGraphicsOverrides(Document document, ISet<ElementId> elementIds)
    {
      m_proxy.AddTemporaryGraphicsOverrides(document, elementIds);
    }
    public void RemoveTemporaryGraphicsOverrides(Document document, ISet<ElementId> elementIds)
    {
      m_proxy.RemoveTemporaryGraphicsOverrides(document, elementIds);
    }
    public void HighlightReferences(Document document, IList<Reference> references)
    {
      m_proxy.HighlightReferences(document, references);
    }
    public void RequestGraphicalUpdateForElements(Document document, ISet<ElementId> elementIds)
    {
      m_proxy.RequestGraphicalUpdateForElements(document, elementIds);
    }
    public void ChangesRequestForElementExecuted(Document document, ElementId elementId, string request)
    {
      m_proxy.ChangesRequestForElementExecuted(document, elementId, request);
    }
  }
}
