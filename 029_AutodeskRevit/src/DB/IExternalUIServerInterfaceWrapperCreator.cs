using Autodesk.Revit.DB.ExternalService;

namespace Autodesk.Revit.DB
{
// A class used to create managed wrappers of type IExternalUIServerManagedWrapper.
internal class IExternalUIServerInterfaceWrapperCreator : global::InterfaceManagedWrapperCreator
{
 /// <summary>
 /// Assigned by create(). The registry also keeps the instance alive.
 /// </summary>
 private static IExternalUIServerInterfaceWrapperCreator s_managedWrapperCreator;

public static void create()
{
s_managedWrapperCreator = new IExternalUIServerInterfaceWrapperCreator();
// The object created in the constructor is added to the static collection MapOfManagedWrapperCreators so a result we don't need to keep a backpointer here.
}

/// <summary>
/// Returns null for objects that are not IExternalUIServer.
/// </summary>
public override global::ProxyInterfaceBase createManagedWrapper(System.Object interfaceObject)
{
IExternalUIServer derivedType_interfaceObject = interfaceObject as IExternalUIServer;
if (derivedType_interfaceObject != null)
{
return new Autodesk.Revit.DB.IExternalUIServerManagedWrapper(derivedType_interfaceObject);
}
return null;
}


/// <summary>
/// Registration with MapOfManagedWrapperCreators happens here, during construction.
/// </summary>
private IExternalUIServerInterfaceWrapperCreator()
{
global::MapOfManagedWrapperCreators.add(typeof(IExternalUIServer), this);
}
}
}
