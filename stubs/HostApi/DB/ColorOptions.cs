// Stand-in for the host's API: the user's colour settings; the drawing area's background is white, selected elements blue, pre-selected ones light blue and alerts orange, unless set.
namespace Autodesk.Revit.DB
{
    public class ColorOptions
    {
        private static readonly ColorOptions s_options = new ColorOptions();

        public static ColorOptions GetColorOptions() => s_options;

        public Color BackgroundColor { get; set; } = new Color(255, 255, 255);
        public Color SelectionColor { get; set; } = new Color(0, 59, 189);
        public Color PreselectionColor { get; set; } = new Color(0, 112, 255);
        public Color AlertColor { get; set; } = new Color(255, 128, 0);
    }
}
