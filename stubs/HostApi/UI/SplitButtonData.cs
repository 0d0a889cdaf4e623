// Stand-in for the host's API: what an add-in gives to create a split button, a drop-down of push buttons.
namespace Autodesk.Revit.UI
{
    public class SplitButtonData : ButtonData
    {
        public SplitButtonData(string name, string text) : base(name, text) { }
    }
}
