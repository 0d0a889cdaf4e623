// Stand-in for the host's API: a push button that runs an add-in's command.
namespace Autodesk.Revit.UI
{
    public class PushButton : RibbonButton
    {
        internal PushButton(ButtonData data) : base(data)
        {
            if (data is PushButtonData push)
            {
                AssemblyName = push.AssemblyName;
                ClassName = push.ClassName;
                AvailabilityClassName = push.AvailabilityClassName;
            }
        }

        public string AssemblyName { get; }
        public string ClassName { get; }
        public string AvailabilityClassName { get; set; }
    }
}
