// Stand-in for the maker's InfoCenter: a click on a notification balloon's link, with the balloon's id.
using System;

namespace Autodesk.Private.InfoCenter
{
    public class BalloonFunctionClickedEventArgs : EventArgs
    {
        public BalloonFunctionClickedEventArgs(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }
}
