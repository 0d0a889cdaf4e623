using Autodesk.Revit;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.Proxy.C4R;

namespace Autodesk.Revit.C4R
{
  /// <summary>
  /// Reuses the base proxy field; the derived proxy type is only recovered by the cast below.
  /// </summary>
  public class GetBimHubsResponse : BimResponse
  {
    internal GetBimHubsResponse(object proxy) : base(proxy)
    {
    }

    internal GetBimHubsResponseProxy getProxyAsGetBimHubsResponseProxy()
    {
      // Returns null when the stored proxy is a plain BimResponseProxy and not the derived type.
      return this.m_proxy as GetBimHubsResponseProxy;
    }
  } // end of class GetBimHubsResponse . END OF THE API OBJECT MODEL
} // end of Revit namespace 
