using Autodesk.Revit.DB.ExternalService;

namespace Autodesk.Revit.DB
{
// A class used to create managed wrappers of type IExternalDataTypeServerManagedWrapper.
internal class IExternalDataTypeServerInterfaceWrapperCreator : global::InterfaceManagedWrapperCreator
{
 /// <summary>
 /// Set once by create(). The instance also stays reachable through the registry.
 /// </summary>
 private static IExternalDataTypeServerInterfaceWrapperCreator s_managedWrapperCreator;

public static void create()
{
s_managedWrapperCreator = new IExternalDataTypeServerInterfaceWrapperCreator();
// The object created in the constructor is added to the static collection MapOfManagedWrapperCreators so a result we don't need to keep a backpointer here.
}

/// <summary>
/// Returns null for objects that are not IExternalDataTypeServer, so the caller can try other
/// creators.
/// </summary>
public override global::ProxyInterfaceBase createManagedWrapper(System.Object interfaceObject)
{
IExternalDataTypeServer derivedType_interfaceObject = interfaceObject as IExternalDataTypeServer;
if (derivedType_interfaceObject != null)
{
return new Autodesk.Revit.DB.IExternalDataTypeServerManagedWrapper(derivedType_interfaceObject);
}
return null;
}


/// <summary>
/// The constructor registers this creator under the interface type, so constructing it once is
/// enough to make it available.
/// </summary>
private IExternalDataTypeServerInterfaceWrapperCreator()
{
global::MapOfManagedWrapperCreators.add(typeof(IExternalDataTypeServer), this);
}
}
}
