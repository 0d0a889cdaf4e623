// Stand-in for the host's API: a modeless editor the host lets work on the model when it grants access.
namespace Autodesk.Revit.DB.Structure
{
    public interface IModelessUI
    {
        /// <summary>Called when the host grants the access the editor asked for.</summary>
        void AccessGranted();

        void SelectionChanged();

        void CloseDialog();
    }
}
