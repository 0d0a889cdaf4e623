/*
 * Lists the HTTP status codes that a BimResponse can be constructed with.
 */
using Autodesk.Revit;
using Autodesk.Revit.Proxy.C4R;

namespace Autodesk.Revit.C4R
{
  public enum BimResponseCode
  {
  OK = 200,
  BadRequest = 400,
  Unauthorized = 401,
  Forbidden = 403,
  }
}
