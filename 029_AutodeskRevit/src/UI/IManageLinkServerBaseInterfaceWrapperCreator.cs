/*
 * Builds managed wrappers for IManageLinkServerBase objects. create() makes the instance kept in
 * the static field, and the constructor registers that instance in MapOfManagedWrapperCreators
 * under the interface type, so create() must run before lookups can find it.
 */
namespace Autodesk.Revit.UI
{
  class IManageLinkServerBaseInterfaceWrapperCreator :InterfaceManagedWrapperCreator
  {
    private static IManageLinkServerBaseInterfaceWrapperCreator s_managedWrapperCreator;


    #region InterfaceManagedWrapperCreator implementation

    public static void create()
    {
      s_managedWrapperCreator = new IManageLinkServerBaseInterfaceWrapperCreator();
    }

    #endregion

    #region MapOfManagedWrapperCreators implementation

    public virtual Autodesk.Revit.UI.ProxyInterfaceBase createManagedWrapper(object interfaceObject)
    {
      Autodesk.Revit.UI.IManageLinkServerBase objIManageLinkServerBase = interfaceObject as Autodesk.Revit.UI.IManageLinkServerBase;
      // An object that does not implement IManageLinkServerBase gets null instead of an exception.
      if (objIManageLinkServerBase != null)
        return new Autodesk.Revit.UI.IManageLinkServerBaseManagedWrapper(objIManageLinkServerBase);
      return null;
    }

    #endregion

    #region Constructor, Destructor, and Finalizer

    private IManageLinkServerBaseInterfaceWrapperCreator()
    {
      MapOfManagedWrapperCreators.add(typeof(Autodesk.Revit.UI.IManageLinkServerBase), this);
    }

    #endregion
  }

}
