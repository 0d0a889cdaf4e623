// Stand-in for the host CAD program: its own ribbon buttons that add-ins look for (by command id) as they start.
using Autodesk.Windows;
using UIFramework;

namespace Host
{
    public static class HostRibbon
    {
        /// <summary>The host's buttons that add-ins search for: the family load from the cloud content library.</summary>
        public static readonly string[] ButtonIds = { "ID_FAMILY_LOAD_CLOUD" };

        /// <summary>A new host's ribbon: its own buttons, enabled, each with the UI framework's record in its tag.</summary>
        public static void Reset()
        {
            ComponentManager.Ribbon.Items.Clear();
            foreach (var id in ButtonIds)
            {
                ComponentManager.Ribbon.Items.Add(new RibbonButton { Id = id, Tag = new ControlHelperExtension() });
            }
        }
    }
}
