// Stand-in for the host's API: raised after the user switched the host's theme.
namespace Autodesk.Revit.UI.Events
{
    public class ThemeChangedEventArgs : Autodesk.Revit.DB.Events.RevitAPIEventArgs
    {
        public Autodesk.Revit.UI.ThemeType ThemeChangedType { get; set; } = Autodesk.Revit.UI.ThemeType.CurrentTheme;
    }
}
