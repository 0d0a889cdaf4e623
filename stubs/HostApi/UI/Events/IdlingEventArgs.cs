// Stand-in for the host's API: raised when the host is idle, between the user's actions.
namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : Autodesk.Revit.DB.Events.RevitAPIEventArgs
    {
        /// <summary>Asks the host to raise Idling again at once, while the add-in has work pending.</summary>
        public void SetRaiseWithoutDelay() => RaiseWithoutDelay = true;

        /// <summary>Stand-in plumbing: whether a handler asked to be raised again at once.</summary>
        public bool RaiseWithoutDelay { get; private set; }
    }
}
