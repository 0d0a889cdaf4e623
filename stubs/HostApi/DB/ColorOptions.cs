// Stand-in for the host's API: the user's colour settings; the drawing area's background is white unless set.
namespace Autodesk.Revit.DB
{
    public class ColorOptions
    {
        private static readonly ColorOptions s_options = new ColorOptions();

        public static ColorOptions GetColorOptions() => s_options;

        public Color BackgroundColor { get; set; } = new Color(255, 255, 255);
    }
}
