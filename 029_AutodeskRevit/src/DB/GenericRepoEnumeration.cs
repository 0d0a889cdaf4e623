// The other part of GenericRepo: the store walks itself, one pair at a time, through its proxy.
using System;
using System.Runtime.InteropServices;

namespace Autodesk.Revit.DB
{
public partial class GenericRepo
{
  internal System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<string, string>> GetGenericRepoIterator()
  {
    m_proxy.Reset();
    return this;
  }

  public string GetKey()
  {
    string key = m_proxy.GetKey();
    GC.KeepAlive(this);
    return key;
  }

  public string GetValue()
  {
    string value = m_proxy.GetValue();
    GC.KeepAlive(this);
    return value;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public virtual bool MoveNext()
  {
    bool moved = m_proxy.MoveNext();
    GC.KeepAlive(this);
    return moved;
  }

  public virtual void Reset()
  {
    m_proxy.Reset();
    GC.KeepAlive(this);
  }
}
}
