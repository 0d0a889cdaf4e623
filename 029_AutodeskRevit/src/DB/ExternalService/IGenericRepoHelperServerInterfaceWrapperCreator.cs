using Autodesk.Revit.DB.ExternalService;

namespace Autodesk.Revit.DB.ExternalService
{
// A class used to create managed wrappers of type IGenericRepoHelperServerManagedWrapper.
internal class IGenericRepoHelperServerInterfaceWrapperCreator : global::InterfaceManagedWrapperCreator
{
 /// <summary>
 /// Set once by create(). The registry keeps the instance alive as well.
 /// </summary>
 private static IGenericRepoHelperServerInterfaceWrapperCreator s_managedWrapperCreator;

public static void create()
{
s_managedWrapperCreator = new IGenericRepoHelperServerInterfaceWrapperCreator();
// The object created in the constructor is added to the static collection MapOfManagedWrapperCreators so a result we don't need to keep a backpointer here.
}

/// <summary>
/// Returns null for objects that are not IGenericRepoHelperServer.
/// </summary>
public override global::ProxyInterfaceBase createManagedWrapper(System.Object interfaceObject)
{
IGenericRepoHelperServer derivedType_interfaceObject = interfaceObject as IGenericRepoHelperServer;
if (derivedType_interfaceObject != null)
{
return new Autodesk.Revit.DB.ExternalService.IGenericRepoHelperServerManagedWrapper(derivedType_interfaceObject);
}
return null;
}


/// <summary>
/// Construction registers the creator under typeof(IGenericRepoHelperServer).
/// </summary>
private IGenericRepoHelperServerInterfaceWrapperCreator()
{
global::MapOfManagedWrapperCreators.add(typeof(IGenericRepoHelperServer), this);
}
}
}
