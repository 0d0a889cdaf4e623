/*
 * Revit external application that registers the numbering-options and partition command handlers
 * at startup, but only when the debug flag EnableParametricNumberingSystem is set; otherwise
 * startup succeeds with nothing registered. Shutdown unregisters both handlers whether or not they
 * were registered, and both methods report success.
 */
using Autodesk.NumberingUI.RevitCommandHandlers;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;

namespace Autodesk.NumberingUI
{
  public class NumberingUIApp : IExternalApplication
  {
    private global::NumberingUI.RevitCommandHandlers.RevitCommandHandler m_numberingOptionsCmdHandler = new NumberingOptionsCommandHandler();

    private global::NumberingUI.RevitCommandHandlers.RevitCommandHandler m_numberingPartitionCmdHandler = new PartitionCommandHandler();

    public Result OnStartup(UIControlledApplication uiApp)
    {
      if(!Application.IsDebugModeSet("EnableParametricNumberingSystem"))
        return Result.Succeeded;

      m_numberingOptionsCmdHandler.Register(uiApp);
      m_numberingPartitionCmdHandler.Register(uiApp);

      return Result.Succeeded;
    }

    public Result OnShutdown(UIControlledApplication uiApp)
    {
      m_numberingOptionsCmdHandler.Unregister(uiApp);
      m_numberingPartitionCmdHandler.Unregister(uiApp);

      return Result.Succeeded;
    }
  }
}
