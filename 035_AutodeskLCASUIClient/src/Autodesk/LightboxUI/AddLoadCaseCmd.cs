/*
 * Binds a Revit command so that, when it is invoked, it runs the LCAS client Command against the
 * active document. The base class supplies the binding, and these two overrides decide whether the
 * command is available and what it does.
 */
using System.Windows.Controls;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.LCASUIClient;
using static System.Windows.Forms.AxHost;

namespace Autodesk.LightboxUI
{
    class AddLoadCaseCmd : LBCmdBinding
    {
        internal AddLoadCaseCmd(
          UIControlledApplication application, string cmdId)
            : base(application, cmdId)
        {

        }
        protected override void CanExecuteImpl(
          object sender, CanExecuteEventArgs args)
        {
            // The command is enabled in every context, including when no document is open.
            args.CanExecute = true;
        }

        protected override void ExecuteImpl(
          object sender, ExecutedEventArgs args)
        {
            UIApplication uiApplication = sender as UIApplication;
            Autodesk.LCASUIClient.Command command = new Autodesk.LCASUIClient.Command();
            // If the sender is not a UIApplication or no document is active, the null-conditional
            // chain passes null as the document.
            command.ExecuteFromRibbon(uiApplication?.ActiveUIDocument?.Document);
        }

    }

}
