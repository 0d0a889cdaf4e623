using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using PnIDModeler;
using PnIDModeler.Models;
using PnIDModeler.ViewModels;

namespace RevitModelingHost
{
    /// <summary>
    /// The P&amp;ID Modeler command (ID_MEP_PNID_MODELER): after a sign-in, an entitled user's document opens its linked
    /// project in the pane, or the pane offers to choose one; without the entitlement the pane shows its welcome page,
    /// which says so.
    /// </summary>
    public static class PnIDInterop
    {
        private static DockableWindowUtils s_dockableMainWindow;

        public static DockableWindowUtils DockableMainWindow => s_dockableMainWindow ?? (s_dockableMainWindow = new DockableWindowUtils());

        public static void CanPnIdModelerCommandExecute(object sender, CanExecuteEventArgs e)
        {
            Document doc = e.ActiveDocument;
            e.CanExecute = doc != null && !doc.IsFamilyDocument && !doc.IsLinked;
        }

        public static void PnIdModelerCommandExecute(object sender, ExecutedEventArgs e)
        {
            UIApplication uiApplication = sender as UIApplication;
            if (uiApplication == null || e.ActiveDocument == null)
                return;
            GlobalInfo.s_UIApplication = uiApplication;
            if (GlobalInfo.loginSever() != Result.Succeeded)
                return;
            Document doc = e.ActiveDocument;
            ClientApp.HostApp.ResetEntitlement();
            if (ClientApp.HostApp.HasEntitlement())
            {
                PnIdModelerContext.createPnIDModelerContext(doc.GetHashCode());
                GlobalInfo.openAssociatedPnIdProject(doc, true);
            }
            else
            {
                ClientApp.HostApp.PnidJournalComment("PnIdModelerCommandExecute", "no entitlement");
                ShowWelcomePage();
            }
            DockableWindowUtils.ShowDockableWindow(uiApplication);
        }

        /// <summary>The pane's welcome page, which tells the user about the entitlement.</summary>
        private static void ShowWelcomePage()
        {
            ClientApp.ModelerViewModel = new ESWViewModel();
            ClientApp.ModelerViewModel.SetCurrentPageByIndex(2);
            DockableMainWindow.DockableMainPage.DataContext = ClientApp.ModelerViewModel;
        }
    }
}
