/*
 * Supplies the dockable pane's content: each setup call hands Revit a new ContentDeliveryFrame,
 * and the pane is registered only in the ContentServiceON debug mode.
 */
using System.Windows;
using Autodesk.Revit.UI;
using ContentDeliveryUI;
using IContentDeliveryPane = Autodesk.Revit.UI.IDockablePaneProvider;

namespace ContentDelivery
{
    class PaneProvider : IContentDeliveryPane 
    {
        public void SetupDockablePane( DockablePaneProviderData data )
        {
            // Vigorously not following the MVVM pattern here
            data.FrameworkElement = new ContentDeliveryFrame();
        }
    }
}
