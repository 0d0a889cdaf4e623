// Stand-in for the maker's InfoCenter: the handler of a click on a notification balloon's link.
namespace Autodesk.Private.InfoCenter
{
    public delegate void BalloonFunctionClickedEventHandler(object sender, BalloonFunctionClickedEventArgs e);
}
