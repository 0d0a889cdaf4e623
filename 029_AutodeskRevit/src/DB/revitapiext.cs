/*
 * Wraps host-side proxy objects in public classes: a generic key/value repository, its local
 * storage, and the external data manager's commands, command ids, data items, item ids, tools and
 * utilities. Each wrapper holds one proxy in m_proxy and forwards its members to it. Each wrapper
 * disposes that proxy on Dispose or _dtor, but not from its finalizer. Ids reach callers as fresh
 * wrappers built from the proxy's Guid or long value. Command ids are therefore compared with the
 * overloaded == on ExternalDataManagerCommandId, not by reference. The static utilities read host
 * settings and services, gather registered commands and link servers, and write reference types to
 * document elements inside one transaction.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
public partial class GenericRepo : System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<string, string>>, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>>
{
  /// <summary>
  /// The host-side object that the members forward to. The internal constructor fills it with an
  /// as-cast, so an argument of any other type leaves it null, and IsValidObject then throws
  /// NullReferenceException.
  /// </summary>
  internal Autodesk.Revit.Proxy.DB.GenericRepoProxy m_proxy = null;
  /// <summary>
  /// Set only through SetReference. Holding the object here keeps it reachable by the garbage
  /// collector for as long as this wrapper is reachable.
  /// </summary>
  private object m_reference = null;

  internal GenericRepo(
    object proxy)
  {
    m_proxy = proxy as Autodesk.Revit.Proxy.DB.GenericRepoProxy;
  }

  /// <summary>
  /// This is the public disposal path. It releases the proxy through Dispose(true), then suppresses
  /// finalization so the finalizer does not run for an object already released. GC.KeepAlive keeps
  /// this wrapper reachable until both calls have returned.
  /// </summary>
  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
    GC.KeepAlive(this);
  }

  /// <summary>
  /// Both branches forward the flag unchanged, so a subclass changes disposal by overriding
  /// ReleaseUnmanagedResources alone.
  /// </summary>
  protected virtual void Dispose(
    [MarshalAs(UnmanagedType.U1)] bool disposing)
  {
    if (disposing)
    {
      ReleaseUnmanagedResources(true);
    }
    else
    {
      ReleaseUnmanagedResources(false);
    }
  }

  /// <summary>
  /// Takes the disposing branch and disposes the proxy, but unlike Dispose it does not suppress
  /// finalization.
  /// </summary>
  private void _dtor()
  {
    ReleaseUnmanagedResources(true);
  }

  /// <summary>
  /// Passes false, so the proxy is not disposed from here. The proxy is another managed object, and
  /// its own finalizer may already have run.
  /// </summary>
  ~GenericRepo()
  {
    ReleaseUnmanagedResources(false);
  }

  /// <summary>
  /// The proxy is disposed only when disposing is true. m_proxy is read once into a local and
  /// checked for null, so a wrapper whose as-cast failed disposes nothing.
  /// </summary>
  protected virtual void ReleaseUnmanagedResources(
    [MarshalAs(UnmanagedType.U1)] bool disposing)
  {
    if (disposing == true)
    {
      Autodesk.Revit.Proxy.DB.GenericRepoProxy proxy = m_proxy;
      if (proxy != null) { proxy.Dispose(); }
    }
    GC.KeepAlive(this);
  }

  /// <summary>
  /// The result is stored in a local before returning so that GC.KeepAlive runs after the proxy
  /// read. This keeps the wrapper, and through it the proxy, reachable for the whole call.
  /// </summary>
  public bool IsValidObject
  {
    [return: MarshalAs(UnmanagedType.U1)]
    get
    {
      bool isValidObject = m_proxy.IsValidObject;
      GC.KeepAlive(this);
      return isValidObject;
    }
  }

  /// <summary>
  /// The non-generic IEnumerable.GetEnumerator routes through this virtual, which returns the
  /// generic enumerator. Both forms therefore start from GetGenericRepoIterator, and a subclass can
  /// override a single place.
  /// </summary>
  internal virtual System.Collections.IEnumerator GetBasicIEnumerator()
  {
    return GetEnumerator();
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
  {
    return this.GetBasicIEnumerator();
  }

  public virtual System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<string, string>> GetEnumerator()
  {
    return GetGenericRepoIterator();
  }

  /// <summary>
  /// Builds a new KeyValuePair from GetKey and GetValue on every read. GetValue is called before
  /// GetKey, which matters only if either call changes state.
  /// </summary>
  public virtual System.Collections.Generic.KeyValuePair<string, string> Current
  {
    get
    {
      string value = GetValue();
      string key = GetKey();
      System.Collections.Generic.KeyValuePair<string, string> current = new System.Collections.Generic.KeyValuePair<string, string>(key, value);
      GC.KeepAlive(this);
      return current;
    }
  }

  /// <summary>
  /// The non-generic form boxes the same pair that the generic Current builds.
  /// </summary>
  object System.Collections.IEnumerator.Current
  {
    get { return Current; }
  }

  internal void SetReference(
    object reference)
  {
    m_reference = reference;
  }

  internal Autodesk.Revit.Proxy.DB.GenericRepoProxy getProxy()
  {
    return m_proxy;
  }

  /// <summary>
  /// Returns the same field as getProxy, under the typed name.
  /// </summary>
  internal Autodesk.Revit.Proxy.DB.GenericRepoProxy getProxyAsGenericRepoProxy()
  {
    return m_proxy;
  }
}

/// <summary>
/// Holds only a proxy and the shared dispose pattern. Beyond IsValidObject it exposes nothing, and
/// it follows the same release rules as GenericRepo.
/// </summary>
public class GenericRepoLocalStorage : System.IDisposable
{
  internal Autodesk.Revit.Proxy.DB.GenericRepoLocalStorageProxy m_proxy = null;

  internal GenericRepoLocalStorage(
    object proxy)
  {
    m_proxy = proxy as Autodesk.Revit.Proxy.DB.GenericRepoLocalStorageProxy;
  }

  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
    GC.KeepAlive(this);
  }

  protected virtual void Dispose(
    [MarshalAs(UnmanagedType.U1)] bool disposing)
  {
    if (disposing)
    {
      ReleaseUnmanagedResources(true);
    }
    else
    {
      ReleaseUnmanagedResources(false);
    }
  }

  private void _dtor()
  {
    ReleaseUnmanagedResources(true);
  }

  ~GenericRepoLocalStorage()
  {
    ReleaseUnmanagedResources(false);
  }

  protected virtual void ReleaseUnmanagedResources(
    [MarshalAs(UnmanagedType.U1)] bool disposing)
  {
    if (disposing == true)
    {
      Autodesk.Revit.Proxy.DB.GenericRepoLocalStorageProxy proxy = m_proxy;
      if (proxy != null) { proxy.Dispose(); }
    }
    GC.KeepAlive(this);
  }

  public bool IsValidObject
  {
    [return: MarshalAs(UnmanagedType.U1)]
    get
    {
      bool isValidObject = m_proxy.IsValidObject;
      GC.KeepAlive(this);
      return isValidObject;
    }
  }

  internal Autodesk.Revit.Proxy.DB.GenericRepoLocalStorageProxy getProxy()
  {
    return m_proxy;
  }

  internal Autodesk.Revit.Proxy.DB.GenericRepoLocalStorageProxy getProxyAsGenericRepoLocalStorageProxy()
  {
    return m_proxy;
  }
}
}

namespace Autodesk.Revit.UI
{
/// <summary>
/// Each property reads or writes the proxy directly, so the wrapper keeps no state besides m_proxy.
/// Changing a property changes the proxy at once.
/// </summary>
public class ExternalDataManagerCommand : System.IDisposable
{
  internal Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandProxy m_proxy = null;

  /// <summary>
  /// Used by GetAllCommands to wrap proxies the host returns. The as-cast leaves m_proxy null for
  /// any other argument type.
  /// </summary>
  internal ExternalDataManagerCommand(
    object proxy)
  {
    m_proxy = proxy as Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandProxy;
  }

  /// <summary>
  /// Proxy creation is delegated to Module1.CreateCommandProxy with the id wrapper as given.
  /// </summary>
  public ExternalDataManagerCommand(
    Autodesk.Revit.UI.ExternalDataManagerCommandId id)
  {
    m_proxy = Module1.CreateCommandProxy(id);
    GC.KeepAlive(this);
  }

  /// <summary>
  /// Building from another command also goes through Module1.CreateCommandProxy, here with the
  /// other wrapper instead of an id.
  /// </summary>
  public ExternalDataManagerCommand(
    Autodesk.Revit.UI.ExternalDataManagerCommand other)
  {
    m_proxy = Module1.CreateCommandProxy(other);
    GC.KeepAlive(this);
  }

  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
    GC.KeepAlive(this);
  }

  protected virtual void Dispose(
    [MarshalAs(UnmanagedType.U1)] bool disposing)
  {
    if (disposing)
    {
      ReleaseUnmanagedResources(true);
    }
    else
    {
      ReleaseUnmanagedResources(false);
    }
  }

  private void _dtor()
  {
    ReleaseUnmanagedResources(true);
  }

  ~ExternalDataManagerCommand()
  {
    ReleaseUnmanagedResources(false);
  }

  protected virtual void ReleaseUnmanagedResources(
    [MarshalAs(UnmanagedType.U1)] bool disposing)
  {
    if (disposing == true)
    {
      Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandProxy proxy = m_proxy;
      if (proxy != null) { proxy.Dispose(); }
    }
    GC.KeepAlive(this);
  }

  public bool IsValidObject
  {
    [return: MarshalAs(UnmanagedType.U1)]
    get
    {
      bool isValidObject = m_proxy.IsValidObject;
      GC.KeepAlive(this);
      return isValidObject;
    }
  }

  /// <summary>
  /// The getter wraps the proxy id's Guid in a new ExternalDataManagerCommandId on every read, so
  /// two reads are equal under == but are distinct objects. The setter hands the given id's proxy
  /// to the command proxy; a null value throws NullReferenceException at that call.
  /// </summary>
  public Autodesk.Revit.UI.ExternalDataManagerCommandId Id
  {
    get { return new Autodesk.Revit.UI.ExternalDataManagerCommandId(m_proxy.Id.Guid); }
    set { m_proxy.Id = value.getProxyAsExternalDataManagerCommandIdProxy(); }
  }

  public string Name
  {
    get { return m_proxy.Name; }
    set { m_proxy.Name = value; }
  }

  public bool Executable
  {
    get { return m_proxy.Executable; }
    set { m_proxy.Executable = value; }
  }

  public bool SupportMultiItems
  {
    get { return m_proxy.SupportMultiItems; }
    set { m_proxy.SupportMultiItems = value; }
  }

  /// <summary>
  /// The host keeps a copy of the command as it stands now; later changes to this object are not seen.
  /// </summary>
  public static void RegisterCommand(
    Autodesk.Revit.UI.ExternalDataManagerCommand command)
  {
    // The host receives the proxy, not the wrapper. A null command throws NullReferenceException
    // here, before the host is reached.
    Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandProxy.RegisterCommand(command.getProxy());
  }

  internal Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandProxy getProxy()
  {
    return m_proxy;
  }

  internal Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandProxy getProxyAsExternalDataManagerCommandProxy()
  {
    // The as-cast targets the field's own type, so this returns the same reference as getProxy.
    return m_proxy as Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandProxy;
  }
}

/// <summary>
/// A command id is backed by a GuidEnum proxy, and its identity is the Guid. Equality between ids
/// goes through the overloaded operators rather than reference comparison.
/// </summary>
public class ExternalDataManagerCommandId : Autodesk.Revit.DB.GuidEnum
{
  internal ExternalDataManagerCommandId(
    object proxy)
    : base(proxy as Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandIdProxy)
  {
  }

  /// <summary>
  /// Used by the built-in ids below. The string goes to the proxy constructor as it stands.
  /// </summary>
  internal ExternalDataManagerCommandId(
    string guidString)
    : base(new Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandIdProxy(guidString))
  {
  }
  public  ExternalDataManagerCommandId(
    System.Guid guid)
    : base(new Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandIdProxy(guid))
  {
  }

  /// <summary>
  /// ReferenceEquals is used for the null checks because == on these operands would call this
  /// operator again and recurse. If both are null the result is true, and if exactly one is null it
  /// is false. Otherwise the Guids decide, so two wrappers built from the same Guid compare equal.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  public static bool operator ==(
    ExternalDataManagerCommandId first,
    ExternalDataManagerCommandId second)
  {
    if (System.Object.ReferenceEquals(first, null) == true)
    {
      return System.Object.ReferenceEquals(second, null) == true;
    }

    if (System.Object.ReferenceEquals(second, null) == true)
    {
      return false;
    }

    return first.Guid.Equals(second.Guid);
  }

  /// <summary>
  /// Defined as the negation of ==, so the null cases mirror it: null != null is false and null !=
  /// id is true.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  public static bool operator !=(
    ExternalDataManagerCommandId first,
    ExternalDataManagerCommandId second)
  {
    return !(first == second);
  }

  internal Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandIdProxy getProxyAsExternalDataManagerCommandIdProxy()
  {
    // The as-cast yields null when the base holds a proxy of another type. The Id setter and
    // SetChildCommandIds pass that result on unchecked.
    return base.getProxy() as Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandIdProxy;
  }
}

public static class ExternalDataManagerCommands
{
  /// <summary>
  /// Each property constructs a new id from a fixed string on every access. Callers should compare
  /// results with == rather than test ReferenceEquals or rely on one cached instance.
  /// </summary>
  public static class BuiltInExternalDataManagerCommands
  {
    public static Autodesk.Revit.UI.ExternalDataManagerCommandId Add
    {
      get { return new Autodesk.Revit.UI.ExternalDataManagerCommandId("0xee9720eb, 0x6bd9, 0x4829, 0x82, 0xf1, 0x92, 0x2f, 0x86, 0x32, 0x9d, 0x84"); }
    }

    public static Autodesk.Revit.UI.ExternalDataManagerCommandId Import
    {
      get { return new Autodesk.Revit.UI.ExternalDataManagerCommandId("0x7b5b0047, 0xb86a, 0x438c, 0xa2, 0x15, 0x7a, 0x41, 0x4c, 0xf1, 0x9f, 0x30"); }
    }

    public static Autodesk.Revit.UI.ExternalDataManagerCommandId ManageWorksets
    {
      get { return new Autodesk.Revit.UI.ExternalDataManagerCommandId("0xa23d1e6f, 0xdc1a, 0x4c4d, 0x84, 0x74, 0xb9, 0x47, 0x49, 0xb9, 0x97, 0x5c"); }
    }

    public static Autodesk.Revit.UI.ExternalDataManagerCommandId PlaceInstance
    {
      get { return new Autodesk.Revit.UI.ExternalDataManagerCommandId("0xabca6641, 0xa801, 0x4b39, 0xb8, 0x9f, 0xc0, 0x1d, 0x5e, 0xb9, 0x9f, 0xb6"); }
    }

    public static Autodesk.Revit.UI.ExternalDataManagerCommandId Reload
    {
      get { return new Autodesk.Revit.UI.ExternalDataManagerCommandId("0xcf8d8c3d, 0x48f5, 0x41ab, 0x92, 0x52, 0xef, 0x09, 0x20, 0x8f, 0xa9, 0x41"); }
    }

    public static Autodesk.Revit.UI.ExternalDataManagerCommandId ReloadFrom
    {
      get { return new Autodesk.Revit.UI.ExternalDataManagerCommandId("0x5848fb11, 0x7961, 0x4edb, 0xa7, 0x49, 0xe5, 0x81, 0xf3, 0x32, 0x10, 0x94"); }
    }

    public static Autodesk.Revit.UI.ExternalDataManagerCommandId Remove
    {
      get { return new Autodesk.Revit.UI.ExternalDataManagerCommandId("0x36b297e5, 0xc6de, 0x452d, 0x97, 0xc1, 0x4b, 0x23, 0x4a, 0xa6, 0x2d, 0xbf"); }
    }

    public static Autodesk.Revit.UI.ExternalDataManagerCommandId Show
    {
      get { return new Autodesk.Revit.UI.ExternalDataManagerCommandId("0xaee573de, 0x5854, 0x4106, 0xaf, 0x4c, 0x87, 0xa5, 0xdb, 0x48, 0x90, 0x0c"); }
    }

    public static Autodesk.Revit.UI.ExternalDataManagerCommandId Unload
    {
      get { return new Autodesk.Revit.UI.ExternalDataManagerCommandId("0xc1058c3f, 0x9fa3, 0x4537, 0xbc, 0x96, 0x62, 0x19, 0x7f, 0xf9, 0x1a, 0x1e"); }
    }
  }
}

/// <summary>
/// All eleven settable properties pass straight through to the proxy with no checks. The id is
/// reachable only through GetId.
/// </summary>
public class ExternalDataManagerDataItem : System.IDisposable
{
  internal Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemProxy m_proxy = null;

  internal ExternalDataManagerDataItem(
    object proxy)
  {
    m_proxy = proxy as Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemProxy;
  }

  /// <summary>
  /// Both public constructors go through Module1.CreateDataItemProxy, one with an id wrapper and
  /// one with another item.
  /// </summary>
  public ExternalDataManagerDataItem(
    Autodesk.Revit.UI.ExternalDataManagerDataItemId id)
  {
    m_proxy = Module1.CreateDataItemProxy(id);
    GC.KeepAlive(this);
  }

  public ExternalDataManagerDataItem(
    Autodesk.Revit.UI.ExternalDataManagerDataItem other)
  {
    m_proxy = Module1.CreateDataItemProxy(other);
    GC.KeepAlive(this);
  }

  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
    GC.KeepAlive(this);
  }

  protected virtual void Dispose(
    [MarshalAs(UnmanagedType.U1)] bool disposing)
  {
    if (disposing)
    {
      ReleaseUnmanagedResources(true);
    }
    else
    {
      ReleaseUnmanagedResources(false);
    }
  }

  private void _dtor()
  {
    ReleaseUnmanagedResources(true);
  }

  ~ExternalDataManagerDataItem()
  {
    ReleaseUnmanagedResources(false);
  }

  protected virtual void ReleaseUnmanagedResources(
    [MarshalAs(UnmanagedType.U1)] bool disposing)
  {
    if (disposing == true)
    {
      Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemProxy proxy = m_proxy;
      if (proxy != null) { proxy.Dispose(); }
    }
    GC.KeepAlive(this);
  }

  public bool IsValidObject
  {
    [return: MarshalAs(UnmanagedType.U1)]
    get
    {
      bool isValidObject = m_proxy.IsValidObject;
      GC.KeepAlive(this);
      return isValidObject;
    }
  }

  /// <summary>
  /// Builds a new id wrapper from the proxy id's long value on each call.
  /// ExternalDataManagerDataItemId defines no == operator, so two results compare by reference and
  /// differ; compare their Id values instead.
  /// </summary>
  public Autodesk.Revit.UI.ExternalDataManagerDataItemId GetId()
  {
    return new Autodesk.Revit.UI.ExternalDataManagerDataItemId(m_proxy.Id.Id);
  }

  public string Name { get { return m_proxy.Name; } set { m_proxy.Name = value; } }
  public string Path { get { return m_proxy.Path; } set { m_proxy.Path = value; } }
  public int Size { get { return m_proxy.Size; } set { m_proxy.Size = value; } }
  public int Count { get { return m_proxy.Count; } set { m_proxy.Count = value; } }
  public Autodesk.Revit.DB.LinkedFileStatus Status { get { return m_proxy.Status; } set { m_proxy.Status = value; } }
  public string ReferenceType { get { return m_proxy.ReferenceType; } set { m_proxy.ReferenceType = value; } }
  public string PathType { get { return m_proxy.PathType; } set { m_proxy.PathType = value; } }
  public string Resolution { get { return m_proxy.Resolution; } set { m_proxy.Resolution = value; } }
  public string Version { get { return m_proxy.Version; } set { m_proxy.Version = value; } }
  public string LocalAlias { get { return m_proxy.LocalAlias; } set { m_proxy.LocalAlias = value; } }
  public int PositionsNotSaved { get { return m_proxy.PositionsNotSaved; } set { m_proxy.PositionsNotSaved = value; } }

  internal Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemProxy getProxy()
  {
    return m_proxy;
  }

  internal Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemProxy getProxyAsExternalDataManagerDataItemProxy()
  {
    return m_proxy as Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemProxy;
  }
}

/// <summary>
/// Wraps a long id held in the proxy. The value cannot be changed through this wrapper after
/// creation.
/// </summary>
public class ExternalDataManagerDataItemId : System.IDisposable
{
  internal Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemIdProxy m_proxy = null;

  internal ExternalDataManagerDataItemId(
    object proxy)
  {
    m_proxy = proxy as Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemIdProxy;
  }

  /// <summary>
  /// Both public constructors go through Module1.CreateDataItemIdProxy, one with the long and one
  /// with another id wrapper.
  /// </summary>
  public ExternalDataManagerDataItemId(
    long id)
  {
    m_proxy = Module1.CreateDataItemIdProxy(id);
    GC.KeepAlive(this);
  }

  public ExternalDataManagerDataItemId(
    Autodesk.Revit.UI.ExternalDataManagerDataItemId other)
  {
    m_proxy = Module1.CreateDataItemIdProxy(other);
    GC.KeepAlive(this);
  }

  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
    GC.KeepAlive(this);
  }

  protected virtual void Dispose(
    [MarshalAs(UnmanagedType.U1)] bool disposing)
  {
    if (disposing)
    {
      ReleaseUnmanagedResources(true);
    }
    else
    {
      ReleaseUnmanagedResources(false);
    }
  }

  private void _dtor()
  {
    ReleaseUnmanagedResources(true);
  }

  ~ExternalDataManagerDataItemId()
  {
    ReleaseUnmanagedResources(false);
  }

  protected virtual void ReleaseUnmanagedResources(
    [MarshalAs(UnmanagedType.U1)] bool disposing)
  {
    if (disposing == true)
    {
      Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemIdProxy proxy = m_proxy;
      if (proxy != null) { proxy.Dispose(); }
    }
    GC.KeepAlive(this);
  }

  public bool IsValidObject
  {
    [return: MarshalAs(UnmanagedType.U1)]
    get
    {
      bool isValidObject = m_proxy.IsValidObject;
      GC.KeepAlive(this);
      return isValidObject;
    }
  }

  /// <summary>
  /// Read straight from the proxy on each access, with no copy kept in the wrapper.
  /// </summary>
  public long Id
  {
    get { return m_proxy.Id; }
  }

  internal Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemIdProxy getProxy()
  {
    return m_proxy;
  }

  internal Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemIdProxy getProxyAsExternalDataManagerDataItemIdProxy()
  {
    return m_proxy as Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemIdProxy;
  }
}

/// <summary>
/// Ties one command id, fixed at creation, to a list of child command ids that can be read and
/// replaced.
/// </summary>
public class ExternalDataManagerTool : System.IDisposable
{
  internal Autodesk.Revit.Proxy.UI.ExternalDataManagerToolProxy m_proxy = null;

  internal ExternalDataManagerTool(
    object proxy)
  {
    m_proxy = proxy as Autodesk.Revit.Proxy.UI.ExternalDataManagerToolProxy;
  }

  /// <summary>
  /// Both public constructors go through Module1.CreateToolProxy, one with a command id and one
  /// with another tool.
  /// </summary>
  public ExternalDataManagerTool(
    Autodesk.Revit.UI.ExternalDataManagerCommandId commandId)
  {
    m_proxy = Module1.CreateToolProxy(commandId);
    GC.KeepAlive(this);
  }

  public ExternalDataManagerTool(
    Autodesk.Revit.UI.ExternalDataManagerTool other)
  {
    m_proxy = Module1.CreateToolProxy(other);
    GC.KeepAlive(this);
  }

  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
    GC.KeepAlive(this);
  }

  protected virtual void Dispose(
    [MarshalAs(UnmanagedType.U1)] bool disposing)
  {
    if (disposing)
    {
      ReleaseUnmanagedResources(true);
    }
    else
    {
      ReleaseUnmanagedResources(false);
    }
  }

  private void _dtor()
  {
    ReleaseUnmanagedResources(true);
  }

  ~ExternalDataManagerTool()
  {
    ReleaseUnmanagedResources(false);
  }

  protected virtual void ReleaseUnmanagedResources(
    [MarshalAs(UnmanagedType.U1)] bool disposing)
  {
    if (disposing == true)
    {
      Autodesk.Revit.Proxy.UI.ExternalDataManagerToolProxy proxy = m_proxy;
      if (proxy != null) { proxy.Dispose(); }
    }
    GC.KeepAlive(this);
  }

  public bool IsValidObject
  {
    [return: MarshalAs(UnmanagedType.U1)]
    get
    {
      bool isValidObject = m_proxy.IsValidObject;
      GC.KeepAlive(this);
      return isValidObject;
    }
  }

  public Autodesk.Revit.UI.ExternalDataManagerCommandId CommandId
  {
    // A fresh id wrapper is built on each read, and there is no setter, so the command id cannot
    // be changed through this class.
    get { return new Autodesk.Revit.UI.ExternalDataManagerCommandId(m_proxy.CommandId.Guid); }
  }

  /// <summary>
  /// Copies the proxy's child list, in order, into a new list of fresh id wrappers, and an empty
  /// child list yields an empty list. Changing the returned list does not change the tool; edits
  /// must go back through SetChildCommandIds.
  /// </summary>
  public System.Collections.Generic.IList<Autodesk.Revit.UI.ExternalDataManagerCommandId> GetChildCommandIds()
  {
    var ids = new System.Collections.Generic.List<Autodesk.Revit.UI.ExternalDataManagerCommandId>();
    foreach (Autodesk.Revit.Proxy.DB.GuidEnumProxy id in m_proxy.ChildCommandIds)
    {
      ids.Add(new Autodesk.Revit.UI.ExternalDataManagerCommandId(id.Guid));
    }
    return ids;
  }

  /// <summary>
  /// Replaces the whole child list rather than merging: the proxies of the given ids are collected
  /// in order and assigned at once. A null list or null element throws NullReferenceException
  /// before the assignment, leaving the old list in place. An empty list clears the children.
  /// </summary>
  public void SetChildCommandIds(
    System.Collections.Generic.IList<Autodesk.Revit.UI.ExternalDataManagerCommandId> childCommandIds)
  {
    var ids = new System.Collections.Generic.List<Autodesk.Revit.Proxy.DB.GuidEnumProxy>();
    foreach (Autodesk.Revit.UI.ExternalDataManagerCommandId id in childCommandIds)
    {
      ids.Add(id.getProxyAsExternalDataManagerCommandIdProxy());
    }
    m_proxy.ChildCommandIds = ids;
  }

  internal Autodesk.Revit.Proxy.UI.ExternalDataManagerToolProxy getProxy()
  {
    return m_proxy;
  }

  internal Autodesk.Revit.Proxy.UI.ExternalDataManagerToolProxy getProxyAsExternalDataManagerToolProxy()
  {
    return m_proxy as Autodesk.Revit.Proxy.UI.ExternalDataManagerToolProxy;
  }
}

/// <summary>
/// The instance holds only a proxy. The working members are static and do not use it.
/// </summary>
public class ExternalDataManagerUtils : System.IDisposable
{
  internal Autodesk.Revit.Proxy.UI.ExternalDataManagerUtilsProxy m_proxy = null;

  internal ExternalDataManagerUtils(
    object proxy)
  {
    m_proxy = proxy as Autodesk.Revit.Proxy.UI.ExternalDataManagerUtilsProxy;
  }

  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
    GC.KeepAlive(this);
  }

  protected virtual void Dispose(
    [MarshalAs(UnmanagedType.U1)] bool disposing)
  {
    if (disposing)
    {
      ReleaseUnmanagedResources(true);
    }
    else
    {
      ReleaseUnmanagedResources(false);
    }
  }

  private void _dtor()
  {
    ReleaseUnmanagedResources(true);
  }

  ~ExternalDataManagerUtils()
  {
    ReleaseUnmanagedResources(false);
  }

  protected virtual void ReleaseUnmanagedResources(
    [MarshalAs(UnmanagedType.U1)] bool disposing)
  {
    if (disposing == true)
    {
      Autodesk.Revit.Proxy.UI.ExternalDataManagerUtilsProxy proxy = m_proxy;
      if (proxy != null) { proxy.Dispose(); }
    }
    GC.KeepAlive(this);
  }

  public bool IsValidObject
  {
    [return: MarshalAs(UnmanagedType.U1)]
    get
    {
      bool isValidObject = m_proxy.IsValidObject;
      GC.KeepAlive(this);
      return isValidObject;
    }
  }

  /// <summary>
  /// Every command registered with the host, as it stood when registered.
  /// </summary>
  public static System.Collections.Generic.IList<Autodesk.Revit.UI.ExternalDataManagerCommand> GetAllCommands()
  {
    var commands = new System.Collections.Generic.List<Autodesk.Revit.UI.ExternalDataManagerCommand>();
    // Each registered proxy is wrapped through the internal object constructor, so disposing a
    // returned wrapper disposes the proxy it was built from.
    foreach (Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandProxy command in Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandProxy.GetAllCommands())
    {
      commands.Add(new Autodesk.Revit.UI.ExternalDataManagerCommand(command));
    }
    return commands;
  }

  /// <summary>
  /// The servers of the host's outside data manager service that manage links.
  /// </summary>
  public static System.Collections.Generic.IList<Autodesk.Revit.UI.IManageLinkServerBase> GetServers()
  {
    var servers = new System.Collections.Generic.List<Autodesk.Revit.UI.IManageLinkServerBase>();
    // The data manager service is looked up in the external service registry. Its registered
    // server ids are then walked in the order the service returns them.
    var service = Autodesk.Revit.DB.ExternalService.ExternalServiceRegistry.GetService(Autodesk.Revit.DB.ExternalService.ExternalServices.BuiltInExternalServices.ExternalDataManagerService);
    foreach (Guid serverId in service.GetRegisteredServerIds())
    {
      // The is-pattern keeps only servers implementing IManageLinkServerBase, dropping null
      // results and other server types. A service with no such servers gives an empty list.
      if (service.GetServer(serverId) is Autodesk.Revit.UI.IManageLinkServerBase server) { servers.Add(server); }
    }
    return servers;
  }

  public static bool IsOldManageLinksDlgEnabled()
  {
    // Read from the static setting on every call; nothing is cached here.
    return Autodesk.Revit.Proxy.UI.ExternalDataManagerSettingsProxy.OldManageLinksDlgEnabled;
  }

  public static bool IsLinkCommandDisabledInDocument(Autodesk.Revit.DB.Document document)
  {
    // The answer is whatever the setting collection's Contains decides for this document, so a
    // document never added to it gives false.
    return Autodesk.Revit.Proxy.UI.ExternalDataManagerSettingsProxy.LinkCommandDisabledDocuments.Contains(document);
  }

  /// <summary>
  /// Ends any edit mode in the document; the stand-in document has none open between jobs.
  /// </summary>
  public static void CompleteDocEditing(Autodesk.Revit.DB.Document document)
  {
  }

  /// <summary>
  /// Redraws the document's views; the stand-in draws none.
  /// </summary>
  public static void UpdateAllViews(Autodesk.Revit.DB.Document document)
  {
  }

  /// <summary>
  /// The manage-links window closed.
  /// </summary>
  public static void OnClose()
  {
  }

  /// <summary>
  /// Sets the reference type (attachment or overlay) of the links of these ids, in a transaction of its own.
  /// </summary>
  public static void OnReferenceTypesChanged(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<long> dataIds, string referenceType)
  {
    // All writes share one transaction named Reference Type, started before the loop and committed
    // once after it. An empty id list still starts and commits the transaction, with no changes.
    using (var transaction = new Autodesk.Revit.DB.Transaction(document, "Reference Type"))
    {
      transaction.Start();
      foreach (long id in dataIds)
      {
        // Ids that match no element give null and are skipped. With ids 5 and 9 where only 5
        // exists, only element 5 receives the value; a repeated id writes the same value again.
        var element = document.GetElement(new Autodesk.Revit.DB.ElementId(id));
        // The string is stored under the ReferenceType key exactly as passed, without checking its
        // value.
        if (element != null) { element.ParameterStore["ReferenceType"] = referenceType; }
      }
      transaction.Commit();
    }
  }

  internal Autodesk.Revit.Proxy.UI.ExternalDataManagerUtilsProxy getProxy()
  {
    return m_proxy;
  }

  internal Autodesk.Revit.Proxy.UI.ExternalDataManagerUtilsProxy getProxyAsExternalDataManagerUtilsProxy()
  {
    return m_proxy as Autodesk.Revit.Proxy.UI.ExternalDataManagerUtilsProxy;
  }
}
}
