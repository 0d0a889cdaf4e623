// Stand-in for the host's API: the base of the arguments of the host's events.
using System;

namespace Autodesk.Revit.DB.Events
{
    public class RevitAPIEventArgs : EventArgs
    {
        public bool Cancellable { get; protected set; }
        public bool IsCancelled() => Cancelled;
        public void Cancel() => Cancelled = Cancellable;

        private bool Cancelled { get; set; }
    }
}
