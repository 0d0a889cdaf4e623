/*
 * Plain holder for a template's hash string, binary data and id.
 */
using System;
namespace Autodesk.SteelConnectionsDB
{
  internal class CustomTemplateInfo
  {
    public string _hash = string.Empty;

    public byte[] _binaryData;

    public Guid   _uid = System.Guid.Empty;
  }


}
