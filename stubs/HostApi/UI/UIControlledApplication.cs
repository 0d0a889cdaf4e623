// Stand-in for the host's API: the user interface as add-ins see it while they start.
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.UI
{
    public class UIControlledApplication
    {
        private readonly UIApplication m_uiApplication;

        public UIControlledApplication(UIApplication uiApplication)
        {
            m_uiApplication = uiApplication;
            ControlledApplication = new ControlledApplication(uiApplication.Application);
        }

        public ControlledApplication ControlledApplication { get; }

        /// <summary>The id of the add-in whose OnStartup runs: the host sets it from the add-in's manifest.</summary>
        public Autodesk.Revit.DB.AddInId ActiveAddInId { get; set; }

        /// <summary>The host's main window: the stand-in has none.</summary>
        public System.IntPtr MainWindowHandle => System.IntPtr.Zero;

        /// <summary>The host's running user interface, which the host's own add-ins reach from here.</summary>
        public UIApplication getUIApplication() => m_uiApplication;

        public AddInCommandBinding CreateAddInCommandBinding(RevitCommandId revitCommandId) => m_uiApplication.CreateAddInCommandBinding(revitCommandId);

        public void RemoveAddInCommandBinding(RevitCommandId revitCommandId) => m_uiApplication.RemoveAddInCommandBinding(revitCommandId);
    }
}
